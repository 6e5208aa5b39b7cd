// Stand-in for the controller communication library: the types and members the app calls, over the framing in Frame.cs.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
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

    /// <summary>
    /// A failed exchange with the controller: no answer, a dropped connection or an error reply.
    /// </summary>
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

    /// <summary>
    /// The TCP channel to the controller at one address. It connects on first use and, when an
    /// exchange fails, reconnects and tries again, up to the given number of tries.
    /// </summary>
    public class Ethernet
    {
        /// <summary>Timeout of the one-shot probe, so a dead address does not hold the caller long.</summary>
        private const int ProbeTimeOut = 3000;

        private readonly string m_Ip;
        private readonly int m_Port;
        private readonly int m_Retries;
        private readonly int m_TimeOut;
        private readonly object m_Lock = new object();
        private TcpClient m_Client;
        private NetworkStream m_Stream;

        /// <summary>
        /// The protocol is always TCP here; timeOut is in milliseconds, per connect and per reply.
        /// </summary>
        public Ethernet(string ip, int port, EthProtocol protocol, int retries, int timeOut)
        {
            m_Ip = ip;
            m_Port = port;
            m_Retries = Math.Max(1, retries);
            m_TimeOut = timeOut;
        }

        public static PlcVersion CheckConnectionAndVersion(string ip, int port, string plcName, int networkId)
        {
            return CheckConnectionAndVersion(ip, port, plcName, networkId, out _);
        }

        /// <summary>
        /// Connects once, reads the version and closes; null (and the reason in lastException) when
        /// nothing answers.
        /// </summary>
        public static PlcVersion CheckConnectionAndVersion(string ip, int port, string plcName, int networkId, out ComDriveExceptions lastException)
        {
            lastException = null;
            var channel = new Ethernet(ip, port, EthProtocol.TCP, 1, ProbeTimeOut);
            try
            {
                return channel.ReadVersion();
            }
            catch (ComDriveExceptions ex)
            {
                lastException = ex;
            }
            catch (Exception ex)
            {
                lastException = new ComDriveExceptions(ex.Message);
            }
            finally
            {
                channel.Close();
            }
            return null;
        }

        internal PlcVersion ReadVersion()
        {
            string[] lines = Encoding.UTF8.GetString(Exchange(new Frame { Kind = FrameKind.Version }).Payload).Split('\n');
            if (lines.Length < Frame.VersionFields.Length)
            {
                throw new ComDriveExceptions("The controller's version reply is incomplete.");
            }
            int.TryParse(lines[7], out int buffer);
            return new PlcVersion
            {
                OPLCModel = lines[0], HWVersion = lines[1], OSVersion = lines[2], OSBuildNum = lines[3],
                Boot = lines[4], BinLib = lines[5], FactoryBoot = lines[6], PlcBuffer = buffer
            };
        }

        /// <summary>
        /// Sends one request and returns the reply; an error reply or a lost controller raises
        /// ComDriveExceptions.
        /// </summary>
        internal Frame Exchange(Frame request)
        {
            lock (m_Lock)
            {
                Exception last = null;
                for (int attempt = 0; attempt < m_Retries; attempt++)
                {
                    Frame reply;
                    try
                    {
                        if (m_Stream == null)
                        {
                            Open();
                        }
                        request.WriteTo(m_Stream);
                        reply = Frame.ReadFrom(m_Stream) ?? throw new IOException("The controller closed the connection.");
                    }
                    catch (Exception ex)
                    {
                        last = ex;
                        Close();
                        continue;
                    }
                    if (reply.Kind == FrameKind.Error)
                    {
                        throw new ComDriveExceptions(Encoding.UTF8.GetString(reply.Payload));
                    }
                    return reply;
                }
                throw new ComDriveExceptions($"No answer from {m_Ip}:{m_Port} ({last.Message})");
            }
        }

        private void Open()
        {
            var client = new TcpClient { NoDelay = true };
            try
            {
                using (var timeout = new CancellationTokenSource(m_TimeOut))
                {
                    client.ConnectAsync(m_Ip, m_Port, timeout.Token).AsTask().GetAwaiter().GetResult();
                }
            }
            catch (OperationCanceledException)
            {
                client.Dispose();
                throw new TimeoutException($"no connection within {m_TimeOut} ms");
            }
            catch
            {
                client.Dispose();
                throw;
            }
            m_Client = client;
            m_Stream = client.GetStream();
            m_Stream.ReadTimeout = m_TimeOut;
            m_Stream.WriteTimeout = m_TimeOut;
        }

        internal void Close()
        {
            lock (m_Lock)
            {
                m_Stream?.Dispose();
                m_Client?.Dispose();
                m_Stream = null;
                m_Client = null;
            }
        }
    }

    public static class PLCFactory
    {
        /// <summary>
        /// This library keeps no channels, so the caller always builds its own: returns null.
        /// </summary>
        public static Ethernet GetChannel(string ip, int port)
        {
            return null;
        }

        /// <summary>
        /// The controller behind the channel, with its version read; throws ComDriveExceptions when
        /// it does not answer.
        /// </summary>
        public static PLC GetPLC(Ethernet channel, int networkId, string plcName)
        {
            return new PLC(channel);
        }
    }

    /// <summary>
    /// A session with one controller.
    /// </summary>
    public class PLC
    {
        private Ethernet m_Channel;

        internal PLC(Ethernet channel)
        {
            m_Channel = channel;
            Version = channel.ReadVersion();
        }

        /// <summary>The version read when the session opened.</summary>
        public PlcVersion Version { get; }
        public PlcModel PlcDBItem { get; set; }

        private Ethernet Channel => m_Channel ?? throw new ComDriveExceptions("Not connected to a controller.");

        /// <summary>
        /// Fills each request in place: a BinaryRequest's IncomingBuffer, a ReadOperands' ResponseValues.
        /// </summary>
        public void ReadWrite(ref ReadWriteRequest[] values)
        {
            foreach (ReadWriteRequest request in values)
            {
                if (request is BinaryRequest binary)
                {
                    Fill(binary);
                }
                else if (request is ReadOperands operands)
                {
                    Fill(operands);
                }
            }
        }

        /// <summary>Sends an operator command (touch "TP…", key "KB…").</summary>
        public void SendString(string text)
        {
            Channel.Exchange(new Frame { Kind = FrameKind.String, Payload = Encoding.ASCII.GetBytes(text) });
        }

        public void Disconnect()
        {
            Ethernet channel = m_Channel;
            m_Channel = null;
            channel?.Close();
        }

        /// <summary>
        /// A read of ElementsCount bytes goes in chunks that fit the controller's buffer, are a
        /// multiple of ChunkSizeAlignment and stay inside one flash bank; the parts are joined.
        /// </summary>
        private void Fill(BinaryRequest request)
        {
            if (request.ElementsCount <= 0)
            {
                request.IncomingBuffer = Send(request, request.Address, 0);
                return;
            }
            var result = new byte[request.ElementsCount];
            int done = 0;
            while (done < result.Length)
            {
                int address = request.Address + done;
                int size = NextChunk(address, result.Length - done, request.ChunkSizeAlignment, request.FlashBankSize);
                byte[] part = Send(request, address, size);
                if (part.Length != size)
                {
                    throw new ComDriveExceptions($"Command 0x{request.CommandCode:X2} at 0x{address:X}: {part.Length} bytes came back for {size}.");
                }
                Buffer.BlockCopy(part, 0, result, done, size);
                done += size;
            }
            request.IncomingBuffer = result;
        }

        private int NextChunk(int address, int remaining, int alignment, int bankSize)
        {
            int size = Version.PlcBuffer > 0 ? Math.Min(remaining, Version.PlcBuffer) : remaining;
            if (bankSize > 0)
            {
                size = Math.Min(size, bankSize - address % bankSize);
            }
            if (alignment > 1 && size < remaining && size >= alignment)
            {
                size -= size % alignment;
            }
            return size;
        }

        private byte[] Send(BinaryRequest request, int address, int count)
        {
            return Channel.Exchange(new Frame
            {
                Kind = FrameKind.Binary, Command = request.CommandCode, SubCommand = request.SubCommand,
                Address = address, Count = count, Payload = request.OutgoingBuffer ?? Array.Empty<byte>()
            }).Payload;
        }

        private void Fill(ReadOperands request)
        {
            byte[] reply = Channel.Exchange(new Frame
            {
                Kind = FrameKind.Operands, Command = (int)request.OperandType, Address = request.StartAddress, Count = request.NumberOfOperands
            }).Payload;
            if (reply.Length != 4 * request.NumberOfOperands)
            {
                throw new ComDriveExceptions($"{request.OperandType} {request.StartAddress}: {reply.Length / 4} values came back for {request.NumberOfOperands}.");
            }
            var values = new object[request.NumberOfOperands];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = BinaryPrimitives.ReadInt32LittleEndian(reply.AsSpan(4 * i));
            }
            request.ResponseValues = values;
        }
    }

    /// <summary>
    /// Progress of a long read, handed to a ProgressStatusChangedDelegate.
    /// </summary>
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
