// API skeleton of the controller library stand-in (issue 3 fills in the bodies).
using System;
using Communication.Models;
using Evteria.ComDriver.Messages.DataRequest;

namespace Evteria.ComDriver
{
    public enum EthProtocol
    {
        TCP = 0,
        UDP = 1
    }

    /// <summary>
    /// Operand kinds a ReadOperands request can name.
    /// </summary>
    public enum OperandTypes
    {
        MB, SB, MI, SI, ML, SL, MF, DW, SDW, XB, XI, XL, XDW, Input, Output, TimerCurrent, TimerPreset, CounterCurrent, CounterPreset
    }

    public class ComDriveExceptions : Exception
    {
        public ComDriveExceptions(string message) : base(message) { }
    }

    public class PlcVersion
    {
        public string OPLCModel { get; set; }
        public string HWVersion { get; set; }
        public string OSVersion { get; set; }
        public string OSBuildNum { get; set; }
        public string Boot { get; set; }
        public string BinLib { get; set; }
        public string FactoryBoot { get; set; }
        public int PlcBuffer { get; set; }
    }

    public class Ethernet
    {
        public Ethernet(string ip, int port, EthProtocol protocol, int retries, int timeOut) { throw new NotImplementedException(); }
        public static PlcVersion CheckConnectionAndVersion(string ip, int port, string plcName, int networkId) { throw new NotImplementedException(); }
        public static PlcVersion CheckConnectionAndVersion(string ip, int port, string plcName, int networkId, out ComDriveExceptions lastException) { throw new NotImplementedException(); }
    }

    public static class PLCFactory
    {
        public static Ethernet GetChannel(string ip, int port) { throw new NotImplementedException(); }
        public static PLC GetPLC(Ethernet channel, int networkId, string plcName) { throw new NotImplementedException(); }
    }

    public class PLC
    {
        public PlcVersion Version { get; }
        public PlcModel PlcDBItem { get; set; }
        public void ReadWrite(ref ReadWriteRequest[] values) { throw new NotImplementedException(); }
        public void SendString(string text) { throw new NotImplementedException(); }
        public void Disconnect() { throw new NotImplementedException(); }
    }

    public class RequestProgress
    {
        public enum en_NotificationType { Initializing, Running, EndingSuccess }
        public int Minimum { get; set; }
        public int Maximum { get; set; }
        public int Value { get; set; }
        public string Text { get; set; }
        public en_NotificationType NotificationType { get; set; }
    }

    public delegate void ProgressStatusChangedDelegate(RequestProgress progress);
}

namespace Evteria.ComDriver.Messages.DataRequest
{
    public abstract class ReadWriteRequest
    {
    }

    /// <summary>
    /// A raw command: the reply payload lands in IncomingBuffer.
    /// </summary>
    public class BinaryRequest : ReadWriteRequest
    {
        public int CommandCode { get; set; }
        public int SubCommand { get; set; }
        public int Address { get; set; }
        public int ElementsCount { get; set; }
        public int ChunkSizeAlignment { get; set; }
        public int FlashBankSize { get; set; }
        public byte[] OutgoingBuffer { get; set; }
        public byte[] IncomingBuffer { get; set; }
    }

    /// <summary>
    /// Reads NumberOfOperands operands of one type from StartAddress into ResponseValues.
    /// </summary>
    public class ReadOperands : ReadWriteRequest
    {
        public int NumberOfOperands { get; set; }
        public Evteria.ComDriver.OperandTypes OperandType { get; set; }
        public int StartAddress { get; set; }
        public object[] ResponseValues { get; set; }
    }
}
