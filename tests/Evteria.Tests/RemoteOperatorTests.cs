/*
 * Tests the remote display code against a Simulator from PlcSimulator. connect writes a temporary
 * image file of model, OS, build and buffer lines plus any extra lines. It then starts the
 * simulator with port 0 and returns a PLC from PLCFactory over TCP on loopback. PresenterFactory
 * picks the display size from the model, while the Utils and DrawingUtils checks need no
 * controller. Every simulator started is kept in _controllers and disposed when xUnit disposes the
 * class instance after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Evteria.ComDriver;
using PlcSimulator;
using Communication;
using Evteria.RemoteOperator;
using Evteria.RemoteOperator.DT;
using OpenTK.Graphics.ES11;
using Xunit;

namespace Evteria.Tests
{
    public class RemoteOperatorTests : IDisposable
    {
        readonly List<Simulator> _controllers = new List<Simulator>();

        public void Dispose()
        {
            _controllers.ForEach(c => c.Dispose());
        }

        /// <summary>
        /// Connects, as the app does, to a controller stand-in holding the model and these lines.
        /// </summary>
        PLC connect(string model, params string[] lines)
        {
            string image = Path.GetTempFileName();
            File.WriteAllLines(image, new[] { "model " + model, "os 3.12", "build 7", "buffer 64" }.Concat(lines));
            // The port actually used is read back from controller.Port.
            var controller = new Simulator(image, 0);
            _controllers.Add(controller);
            return PLCFactory.GetPLC(new Ethernet("127.0.0.1", controller.Port, EthProtocol.TCP, 1, 3000), 0, "plc");
        }

        [Fact]
        public void EachFamilyGetsItsDisplaySize()
        {
            var families = new Dictionary<string, (int Width, int Height)>
            {
                { "V570-57-T40 / V290-19-T40", (320, 240) },
                { "CLR BOOT", (320, 240) },
                { "V560-56-T25B", (320, 240) },
                { "V350-35-BOOT", (320, 240) },
                { "V350-35-TA24", (320, 240) },
                { "V1040 BOOT", (800, 600) },
                { "V430-J-RH2", (480, 272) },
                { "SM35-J-R20", (320, 240) },
                { "SM43-J-T20", (480, 272) },
                { "V1210", (800, 600) },
                { "SM70-J-T20", (800, 480) },
                { "V700-T20BJ", (800, 480) }
            };

            // Each model is connected to in turn, and its presenter must report the listed size;
            // for example, the V1040 boot model gives 800 by 600.
            foreach (var family in families)
            {
                var presenter = PresenterFactory.getPresenter(connect(family.Key));
                Assert.Equal(family.Value, (presenter.RemotePLC.DisplayWidth, presenter.RemotePLC.DisplayHeight));
            }

            // A controller in its boot OS shows the text screen, so its family knows where it is.
            Assert.True(PresenterFactory.getPresenter(connect("V350-35-BOOT")).RemotePLC.DosScreen.Length > 0);
        }

        [Fact]
        public void UnknownModelIsRefused()
        {
            // A model PresenterFactory does not know throws RemoteDisplayException carrying
            // UnsupportedPlcModel instead of giving a presenter.
            var error = Assert.Throws<RemoteDisplayException>(() => PresenterFactory.getPresenter(connect("V999-99-X")));
            Assert.Equal(eRemotePlcException.UnsupportedPlcModel, error.ErrorCode);
        }

        [Fact]
        public void NumbersAreShownInTheWidthOfTheirOperand()
        {
            // short.MinValue is 0x8000 in 16 bits, so a memory integer shows four hex digits
            // rather than eight sign-extended ones. In binary, a system integer gives a 1 and
            // fifteen zeros, and a memory long gives 32 digits.
            Assert.Equal("8000", Utils.ConvertNumericToHex(short.MinValue, Utils.en_OperandTypes.MemoryInt));
            Assert.Equal("FFFFFFFF", Utils.ConvertNumericToHex(uint.MaxValue, Utils.en_OperandTypes.DW));
            Assert.Equal("1" + new string('0', 15), Utils.ConvertNumericToBinary(short.MinValue, Utils.en_OperandTypes.SystemInt));
            Assert.Equal("1" + new string('0', 31), Utils.ConvertNumericToBinary(int.MinValue, Utils.en_OperandTypes.MemoryLong));
            // The int's bits are read as a single-precision float.
            Assert.Equal("-1.5", Utils.ConvertNumericToFloat(unchecked((int)0xBFC00000)));
            // The top of each input range maps to the top of its output range (1000 and 100) with
            // no overflow, even at int.MaxValue and uint.MaxValue.
            Assert.Equal(1000, Utils.GetLinearizedValue(int.MaxValue, int.MinValue, int.MaxValue, -1000, 1000));
            Assert.Equal(100, Utils.GetLinearizedValueUnsigned(uint.MaxValue, 0, uint.MaxValue, 0, 100));
        }

        [Fact]
        public void TextStructGivesEachLineItsPlaceAndText()
        {
            // The asserts expect font 2 and colour 7 from the leading bytes. Each line then holds
            // a four-byte position, a length byte and that many ASCII characters.
            var data = new List<byte> { 2, 7, 2, 0 };
            // A position is y times the width 320 plus x, so 20*320+10 must come back as x 10 and
            // y 20.
            data.AddRange(BitConverter.GetBytes(20 * 320 + 10));
            data.Add(2);
            data.AddRange(Encoding.ASCII.GetBytes("On"));
            data.AddRange(BitConverter.GetBytes(40 * 320 + 5));
            data.Add(6);
            // The trailing NULs in this six-byte line must be dropped from the text.
            data.AddRange(Encoding.ASCII.GetBytes("Pump\0\0"));

            int font = 0, color = -1;
            Utils.GetTextStructParameters(data.ToArray(), ref font, ref color, out int[] x, out int[] y, out string[] lines, 320);

            Assert.Equal((2, 7), (font, color));
            Assert.Equal(new[] { 10, 5 }, x);
            Assert.Equal(new[] { 20, 40 }, y);
            Assert.Equal(new[] { "On", "Pump" }, lines);
        }
    
        [Fact]
        public void OperandStructReadsItsOperandsFromTheController()
        {
            PLC plc = connect("V1040", "operand ML 100 2147483647 -2147483648");
            var operandStruct = new byte[8];
            // Byte 0 carries the operand type, and bytes 4 to 7 carry address 100 in
            // BitConverter's byte order. Two values are then read from that address.
            operandStruct[0] = (byte)Utils.en_OperandTypes.MemoryLong;
            BitConverter.GetBytes(100).CopyTo(operandStruct, 4);

            OperandRequest read = Utils.GetOperandStructValue(operandStruct, 2, plc);

            Assert.Equal(100, read.OperandAddress);
            Assert.Equal(new[] { int.MaxValue, int.MinValue }, read.Values.Select(Convert.ToInt32));
        }

        [Fact]
        public void FlatColoursFindTheirClosestPivotAndEllipsesKeepTheirPenAndFill()
        {
            DrawingUtils.CreateColorTable();
            // After CreateColorTable, flat colours 0, 1 and 2 must map to 0x60, 0x61 and 0x62.
            Assert.Equal(new[] { 0x60, 0x61, 0x62 }, new[] { 0, 1, 2 }.Select(DrawingUtils.ConvertFlatColorToClosestGradientColor));

            var drawn = new List<(All, float)>();
            // The drawing delegate is swapped for one that records each primitive type and pen
            // width. The finally block restores the old delegate, so the swap does not outlive
            // this test.
            var before = Drawer.Delegator;
            Drawer.Delegator = new Delegator { DrawGLMatrixDel = (points, color, type, pen) => drawn.Add((type, pen)) };
            try
            {
                DrawingUtils.DrawEllipse(0, 0, 20, 10, Xamarin.Forms.Color.Red, 3);
                DrawingUtils.DrawSolidCircle(0, 0, 10, 0);
            }
            finally
            {
                Drawer.Delegator = before;
            }
            Assert.Equal(new[] { (All.LineLoop, 3f), (All.TriangleFan, 1f) }, drawn);
        }

        [Fact]
        public void TheDrawingLoopRunsAgainAfterAStop()
        {
            ConnectData.Plc = connect("V1040");
            // Clearing the status first means any non-null value below came from a pass of the
            // restarted loop.
            ConnectData.ConnectionStatus = null;
            // Stopping and then running checks that the same singleton loop can start again after
            // a stop.
            PLCDrawer.Instance.Stop();
            PLCDrawer.Instance.Run();
            try
            {
                // Each pass sets the status, "Connected" or what went wrong.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => ConnectData.ConnectionStatus != null, 20000));
            }
            finally
            {
                // The shared drawer and ConnectData are stopped and cleared, so this controller is
                // not carried into other tests.
                PLCDrawer.Instance.Stop();
                ConnectData.Plc = null;
            }
        }

        [Fact]
        public void BatchLargerThanOneBufferFillsEveryRequest()
        {
            // 300 bytes where byte i is i*3 truncated to a byte, loaded into the simulator as a
            // block at 0x2000.
            byte[] memory = Enumerable.Range(0, 300).Select(i => (byte)(i * 3)).ToArray();
            PLC plc = connect("V1040", "block 0x01 0 0x2000 " + string.Join(" ", memory.Select(b => b.ToString("X2"))));
            // Out-of-order requests whose total, and the 150-byte one alone, exceed the 64-byte
            // buffer set by connect.
            var requests = new List<Utils.MultiReadStruct>
            {
                new Utils.MultiReadStruct { Address = 0x2100, Length = 40 },
                new Utils.MultiReadStruct { Address = 0x2000, Length = 10 },
                new Utils.MultiReadStruct { Address = 0x2050, Length = 150 }
            };

            // Each entry's ResultBuffer is filled in place; for example, the entry at 0x2050 must
            // equal memory bytes 0x50 to 0xE5.
            Utils.MultiMemoryRead(ref requests, plc.Version.PlcBuffer, plc);

            foreach (var request in requests)
                Assert.Equal(memory.Skip(request.Address - 0x2000).Take(request.Length), request.ResultBuffer);
        }
    }
}
