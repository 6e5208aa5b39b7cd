using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Evteria.ComDriver;
using Evteria.RemoteOperator;
using Xunit;

namespace Evteria.Tests
{
    public class RemoteOperatorTests
    {
        /// <summary>
        /// A PLC as the driver hands it over after connecting; its Version has no setter, so the
        /// test sets the property's backing field.
        /// </summary>
        static PLC plcOfModel(string model)
        {
            var plc = new PLC();
            typeof(PLC).GetField("<Version>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(plc, new PlcVersion { OPLCModel = model, OSVersion = "3.12", OSBuildNum = "7", PlcBuffer = 512 });
            return plc;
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

            foreach (var family in families)
            {
                var presenter = PresenterFactory.getPresenter(plcOfModel(family.Key));
                Assert.Equal(family.Value, (presenter.RemotePLC.DisplayWidth, presenter.RemotePLC.DisplayHeight));
            }

            // A controller in its boot OS shows the text screen, so its family knows where it is.
            Assert.True(PresenterFactory.getPresenter(plcOfModel("V350-35-BOOT")).RemotePLC.DosScreen.Length > 0);
        }

        [Fact]
        public void UnknownModelIsRefused()
        {
            var error = Assert.Throws<RemoteDisplayException>(() => PresenterFactory.getPresenter(plcOfModel("V999-99-X")));
            Assert.Equal(eRemotePlcException.UnsupportedPlcModel, error.ErrorCode);
        }

        [Fact]
        public void NumbersAreShownInTheWidthOfTheirOperand()
        {
            Assert.Equal("8000", Utils.ConvertNumericToHex(short.MinValue, Utils.en_OperandTypes.MemoryInt));
            Assert.Equal("FFFFFFFF", Utils.ConvertNumericToHex(uint.MaxValue, Utils.en_OperandTypes.DW));
            Assert.Equal("1" + new string('0', 15), Utils.ConvertNumericToBinary(short.MinValue, Utils.en_OperandTypes.SystemInt));
            Assert.Equal("1" + new string('0', 31), Utils.ConvertNumericToBinary(int.MinValue, Utils.en_OperandTypes.MemoryLong));
            Assert.Equal("-1.5", Utils.ConvertNumericToFloat(unchecked((int)0xBFC00000)));
            Assert.Equal(1000, Utils.GetLinearizedValue(int.MaxValue, int.MinValue, int.MaxValue, -1000, 1000));
            Assert.Equal(100, Utils.GetLinearizedValueUnsigned(uint.MaxValue, 0, uint.MaxValue, 0, 100));
        }

        [Fact]
        public void TextStructGivesEachLineItsPlaceAndText()
        {
            var data = new List<byte> { 2, 7, 2, 0 };
            data.AddRange(BitConverter.GetBytes(20 * 320 + 10));
            data.Add(2);
            data.AddRange(Encoding.ASCII.GetBytes("On"));
            data.AddRange(BitConverter.GetBytes(40 * 320 + 5));
            data.Add(6);
            data.AddRange(Encoding.ASCII.GetBytes("Pump\0\0"));

            int font = 0, color = -1;
            Utils.GetTextStructParameters(data.ToArray(), ref font, ref color, out int[] x, out int[] y, out string[] lines, 320);

            Assert.Equal((2, 7), (font, color));
            Assert.Equal(new[] { 10, 5 }, x);
            Assert.Equal(new[] { 20, 40 }, y);
            Assert.Equal(new[] { "On", "Pump" }, lines);
        }
    }
}
