// Stand-in for the controller communication library: the bytes on the wire, shared with the controller stand-in (stubs/PlcSimulator).
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

namespace Evteria.ComDriver
{
    /// <summary>
    /// What a frame asks for (requests) or answers with (replies).
    /// </summary>
    internal enum FrameKind : byte
    {
        /// <summary>Request: the version lines, in the order of Frame.VersionFields.</summary>
        Version = 1,
        /// <summary>Request: Count bytes of (Command, SubCommand) from Address, Payload sent along; Count 0 = what the controller has.</summary>
        Binary = 2,
        /// <summary>Request: Count operands of type Command (OperandTypes) from Address, answered as int32 values.</summary>
        Operands = 3,
        /// <summary>Request: an operator command string (ASCII payload), answered with an empty reply.</summary>
        String = 4,
        /// <summary>Reply: the payload is the answer.</summary>
        Reply = 0x80,
        /// <summary>Reply: the payload is a UTF-8 error message.</summary>
        Error = 0x81
    }

    /// <summary>
    /// One request or reply: kind (1 byte); command, sub-command, address, count and payload
    /// length (int32, little-endian, 4 bytes each); then the payload.
    /// </summary>
    internal sealed class Frame
    {
        private const int HeaderSize = 21;

        /// <summary>The lines of a version reply, in order.</summary>
        public static readonly string[] VersionFields = { "model", "hw", "os", "build", "boot", "binlib", "factoryboot", "buffer" };

        public FrameKind Kind { get; set; }
        public int Command { get; set; }
        public int SubCommand { get; set; }
        public int Address { get; set; }
        public int Count { get; set; }
        public byte[] Payload { get; set; } = Array.Empty<byte>();

        public static Frame Reply(byte[] payload) => new Frame { Kind = FrameKind.Reply, Payload = payload };

        public static Frame Error(string message) => new Frame { Kind = FrameKind.Error, Payload = Encoding.UTF8.GetBytes(message) };

        public void WriteTo(Stream stream)
        {
            var bytes = new byte[HeaderSize + Payload.Length];
            bytes[0] = (byte)Kind;
            int[] fields = { Command, SubCommand, Address, Count, Payload.Length };
            for (int i = 0; i < fields.Length; i++)
            {
                BinaryPrimitives.WriteInt32LittleEndian(bytes.AsSpan(1 + 4 * i), fields[i]);
            }
            Payload.CopyTo(bytes, HeaderSize);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Reads one frame; null when the stream ends before a frame starts.
        /// </summary>
        public static Frame ReadFrom(Stream stream)
        {
            var head = new byte[HeaderSize];
            int got = stream.ReadAtLeast(head, HeaderSize, throwOnEndOfStream: false);
            if (got == 0)
            {
                return null;
            }
            if (got < HeaderSize)
            {
                throw new EndOfStreamException("The connection closed in the middle of a frame.");
            }
            Func<int, int> field = i => BinaryPrimitives.ReadInt32LittleEndian(head.AsSpan(1 + 4 * i));
            var frame = new Frame { Kind = (FrameKind)head[0], Command = field(0), SubCommand = field(1), Address = field(2), Count = field(3) };
            frame.Payload = new byte[field(4)];
            stream.ReadExactly(frame.Payload);
            return frame;
        }
    }
}
