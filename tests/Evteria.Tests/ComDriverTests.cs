using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Evteria.ComDriver;
using Evteria.ComDriver.Messages.DataRequest;
using PlcSimulator;
using Xunit;

namespace Evteria.Tests
{
    /// <summary>
    /// The controller library against the controller stand-in on a free 127.0.0.1 port.
    /// </summary>
    public class ComDriverTests : IDisposable
    {
        private readonly string _image = Path.GetTempFileName();
        private readonly Simulator _simulator;
        /// <summary>
        /// The test flash is 600 bytes, where byte i holds i * 7 cut to 8 bits. Byte 50, for
        /// example, is 350 - 256 = 94.
        /// </summary>
        private readonly byte[] _flash = Enumerable.Range(0, 600).Select(i => (byte)(i * 7)).ToArray();

        public ComDriverTests()
        {
            File.WriteAllLines(_image, new[]
            {
                "model V350-35-TA24",
                "hw B", "os 3.12", "build 7", "boot 1.4", "binlib 2.1", "factoryboot 1.0",
                "buffer 101",
                "bank 256",
                "block 0x01 1 100 " + Hex(_flash.Take(300)),
                "block 0x01 1 400 " + Hex(_flash.Skip(300)),
                "operand MI 30 12 1530 3",
            });
            _simulator = new Simulator(_image, 0);
        }

        public void Dispose()
        {
            _simulator.Dispose();
            File.Delete(_image);
        }

        [Fact]
        public void ProbeReadsTheVersionAndFindsNothingWhereNothingListens()
        {
            PlcVersion version = Ethernet.CheckConnectionAndVersion("127.0.0.1", _simulator.Port, "plc", 1);

            Assert.Equal("V350-35-TA24", version.OPLCModel);
            Assert.Equal("3.12", version.OSVersion);
            // The buffer size comes from the image's buffer line.
            Assert.Equal(101, version.PlcBuffer);

            // A listener started on port 0 and stopped again leaves a port where nothing listens.
            var unused = new TcpListener(IPAddress.Loopback, 0);
            unused.Start();
            int deadPort = ((IPEndPoint)unused.LocalEndpoint).Port;
            unused.Stop();
            Assert.Null(Ethernet.CheckConnectionAndVersion("127.0.0.1", deadPort, "plc", 1, out ComDriveExceptions reason));
            Assert.NotNull(reason);
        }

        [Fact]
        public void LargeFlashReadComesBackWholeAcrossABank()
        {
            PLC plc = Connect();
            var read = new BinaryRequest { CommandCode = 0x01, SubCommand = 1, Address = 150, ElementsCount = 500, ChunkSizeAlignment = 2, FlashBankSize = 256 };
            ReadWriteRequest[] requests = { read };

            plc.ReadWrite(ref requests);

            Assert.Equal(_flash.Skip(50).Take(500), read.IncomingBuffer);
        }

        [Fact]
        public void OperandReadReturnsTheImageValuesAndZeroBeyond()
        {
            PLC plc = Connect();
            var read = new ReadOperands { OperandType = OperandTypes.MI, StartAddress = 30, NumberOfOperands = 4 };
            ReadWriteRequest[] requests = { read };

            plc.ReadWrite(ref requests);

            Assert.Equal(new object[] { 12, 1530, 3, 0 }, read.ResponseValues);
        }

        [Fact]
        public void SentKeyReachesTheController()
        {
            Connect().SendString("KB3A");

            Assert.Equal(new[] { "KB3A" }, _simulator.Received);
        }

        [Fact]
        public void ReadOfDataTheControllerLacksRaisesComDriveExceptions()
        {
            PLC plc = Connect();
            ReadWriteRequest[] requests = { new BinaryRequest { CommandCode = 0x15 } };

            var ex = Assert.Throws<ComDriveExceptions>(() => plc.ReadWrite(ref requests));
            Assert.Contains("0x15", ex.Message);
        }

        private PLC Connect()
        {
            return PLCFactory.GetPLC(new Ethernet("127.0.0.1", _simulator.Port, EthProtocol.TCP, 3, 3000), 1, "plc");
        }

        /// <summary>
        /// This writes two-digit uppercase hex words separated by spaces, the form the image's
        /// block lines parse, without any count*byte runs.
        /// </summary>
        private static string Hex(System.Collections.Generic.IEnumerable<byte> bytes)
        {
            return string.Join(" ", bytes.Select(b => b.ToString("X2")));
        }
    }
}
