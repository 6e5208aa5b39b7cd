using System;
using System.Collections.Generic;
using System.Linq;
using Evteria.ComDriver;
using Evteria.ComDriver.Messages.DataRequest;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator
{
    /// <summary>
    /// Reads of the controller's memory. Memory is read with BinaryRequest command 0x01 and
    /// sub-command 0 (the RAM that holds the pointers table, the DLUs, the elements' live data, the
    /// trend buffers and the stored strings); Address is a byte address and ElementsCount a byte
    /// count, and the reply is those bytes.
    /// </summary>
    public static partial class Utils
    {
        const int READ_MEMORY = 0x01;
        const int RAM = 0x00;

        /// <summary>
        /// Reads a whole DLU (page, fonts info 11, index 13, alarms, trends, keyboards, elements)
        /// found through GetDluAddressAndLengthByGuid, in reads of at most Version.PlcBuffer
        /// bytes. A DLU of length 0 gives an empty array.
        /// </summary>
        internal static byte[] GetDluDataByGuid(int guid, PLC plc)
        {
            int address, length;
            GetDluAddressAndLengthByGuid(guid, plc, out address, out length);
            return readMemory(address, length, plc);
        }

        /// <summary>
        /// Looks a DLU up in the pointers table. Command 0x10 sub-command 0x0C answers the table's
        /// address P as the int32 at reply offset 0. The table is 8 bytes of header ([2] version,
        /// at least 4; [4-7] address of the string table, see ReadStorageStringParamsFromPlc),
        /// then one 8-byte entry per GUID from 0 up: entry g at P + 8 + 8 * g holds the DLU's
        /// int32 address and int32 length in bytes (0: no such DLU).
        /// </summary>
        internal static void GetDluAddressAndLengthByGuid(int guid, PLC plc, out int address, out int length)
        {
            byte[] entry = readMemory(getPointersTableAddress(plc) + 8 + 8 * guid, 8, plc);
            address = BitConverter.ToInt32(entry, 0);
            length = BitConverter.ToInt32(entry, 4);
        }

        /// <summary>
        /// Reads a stored (localised) string. The string table's address S is the int32 at
        /// offset 4 of the pointers table (see GetDluAddressAndLengthByGuid); entry id at
        /// S + 8 * id holds [0-3] the text's address, [4-5] its length in bytes, [6] the font
        /// index to draw it with, [7] unused. The text is one byte per character, cut at the first
        /// NUL. A negative id gives "" and font 0 without a read.
        /// </summary>
        internal static void ReadStorageStringParamsFromPlc(int id, out string text, out int fontIndex, PLC plc)
        {
            text = "";
            fontIndex = 0;
            if (id < 0)
                return;

            byte[] header = readMemory(getPointersTableAddress(plc), 8, plc);
            byte[] entry = readMemory(BitConverter.ToInt32(header, 4) + 8 * id, 8, plc);
            fontIndex = entry[6];
            text = GetTextFromByteArray(readMemory(BitConverter.ToInt32(entry, 0), BitConverter.ToUInt16(entry, 4), plc));
        }

        /// <summary>
        /// Fills every request's ResultBuffer with its Length bytes at its Address. The requests
        /// are sorted by address and read as few spans of at most plcBufferSize bytes as cover them
        /// (a span also reads the gaps between its requests; a request longer than that is split),
        /// all spans sent in one ReadWrite call.
        /// </summary>
        internal static void MultiMemoryRead(ref List<MultiReadStruct> requests, int plcBufferSize, PLC plc)
        {
            int max = plcBufferSize > 0 ? plcBufferSize : int.MaxValue;
            var pieces = new List<Tuple<MultiReadStruct, int, int>>();  // request, offset in it, length
            foreach (MultiReadStruct request in requests)
            {
                request.ResultBuffer = new byte[request.Length];
                for (int offset = 0; offset < request.Length; offset += max)
                    pieces.Add(Tuple.Create(request, offset, Math.Min(max, request.Length - offset)));
            }

            var spans = new List<KeyValuePair<BinaryRequest, List<Tuple<MultiReadStruct, int, int>>>>();
            foreach (var piece in pieces.OrderBy(p => p.Item1.Address + p.Item2))
            {
                int start = piece.Item1.Address + piece.Item2;
                BinaryRequest span = spans.Count > 0 ? spans[spans.Count - 1].Key : null;
                if (span == null || start + piece.Item3 - span.Address > max)
                {
                    span = new BinaryRequest { CommandCode = READ_MEMORY, SubCommand = RAM, Address = start };
                    spans.Add(new KeyValuePair<BinaryRequest, List<Tuple<MultiReadStruct, int, int>>>(span, new List<Tuple<MultiReadStruct, int, int>>()));
                }
                span.ElementsCount = Math.Max(span.ElementsCount, start + piece.Item3 - span.Address);
                spans[spans.Count - 1].Value.Add(piece);
            }
            if (spans.Count == 0)
                return;

            ReadWriteRequest[] batch = spans.Select(s => (ReadWriteRequest)s.Key).ToArray();
            plc.ReadWrite(ref batch);
            foreach (var span in spans)
            {
                foreach (var piece in span.Value)
                    Buffer.BlockCopy(span.Key.IncomingBuffer, piece.Item1.Address + piece.Item2 - span.Key.Address, piece.Item1.ResultBuffer, piece.Item2, piece.Item3);
            }
        }

        internal static OperandRequest GetOperandStructValue(byte[] operandStruct, PLC plc)
        {
            return GetOperandStructValue(operandStruct, 1, plc);
        }

        /// <summary>
        /// Reads count operands named by an 8-byte operand struct: [0] type (en_OperandTypes),
        /// [1-3] unused, [4-7] int32 operand address. Type Constant holds the number itself at
        /// [4-7] and type 0 (no operand) stands for 0; Values then holds that number count times.
        /// Operands are read with ReadOperands: MemoryInt MI, SystemInt SI, FastInt XI, MemoryLong
        /// ML, SystemLong SL, FastLong XL, MemoryFloat MF, DW DW, SystemDW SDW, FastDW XDW.
        /// </summary>
        internal static OperandRequest GetOperandStructValue(byte[] operandStruct, int count, PLC plc)
        {
            var result = new OperandRequest
            {
                OperandType = (en_OperandTypes)operandStruct[0],
                OperandAddress = BitConverter.ToInt32(operandStruct, 4)
            };
            if (result.OperandType == en_OperandTypes.Constant || operandStruct[0] == 0)
            {
                int number = result.OperandType == en_OperandTypes.Constant ? result.OperandAddress : 0;
                result.Values = Enumerable.Repeat((object)number, count).ToArray();
                result.OperandAddress = 0;
                return result;
            }

            var request = new ReadOperands
            {
                OperandType = toComDriverOperand(result.OperandType),
                StartAddress = result.OperandAddress,
                NumberOfOperands = count
            };
            ReadWriteRequest[] requests = { request };
            plc.ReadWrite(ref requests);
            result.Values = request.ResponseValues;
            return result;
        }

        /// <summary>
        /// Parses a fixed-text struct: [0] font index, [1] text colour index, [2] line count N,
        /// [3] unused, then N lines back to back, each [0-3] int32 display address
        /// (y * displayWidth + x), [4] text length L, [5..] L bytes of text, one byte per
        /// character.
        /// </summary>
        internal static void GetTextStructParameters(byte[] textStruct, ref int fontIndex, ref int textColorIndex, out int[] x, out int[] y, out string[] lines, int displayWidth)
        {
            fontIndex = textStruct[0];
            textColorIndex = textStruct[1];
            int count = textStruct[2];
            x = new int[count];
            y = new int[count];
            lines = new string[count];

            int at = 4;
            for (int i = 0; i < count; i++)
            {
                DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(textStruct, at), out x[i], out y[i], displayWidth);
                int length = textStruct[at + 4];
                byte[] text = new byte[length];
                Array.Copy(textStruct, at + 5, text, 0, length);
                lines[i] = GetTextFromByteArray(text);
                at += 5 + length;
            }
        }

        /// <summary>
        /// Parses a stored-text struct and reads its string (ReadStorageStringParamsFromPlc):
        /// [0] text colour index, [1] alignment (en_TextAlignment 0-8, any other value None;
        /// controllers below OS 200200 have no alignment and give None), [2-3] int16 string ID
        /// (direct: the ID; indirect: unused, the ID is valueOrId), [4-5] unused, [6-9] int32
        /// display address of the text. fontIndex becomes the string's own font index; the arrays
        /// hold one entry.
        /// </summary>
        internal static void GetStorageTextStructParameters(byte[] textStruct, ref int fontIndex, ref int textColorIndex, out int[] x, out int[] y, out string[] lines,
            out FontDrawer.en_TextAlignment alignment, bool indirect, int valueOrId, int displayWidth, int plcOsVersion, PLC plc)
        {
            textColorIndex = textStruct[0];
            alignment = FontDrawer.en_TextAlignment.None;
            if (plcOsVersion >= 200200 && textStruct[1] <= (int)FontDrawer.en_TextAlignment.RightBottom)
                alignment = (FontDrawer.en_TextAlignment)textStruct[1];

            x = new int[1];
            y = new int[1];
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(textStruct, 6), out x[0], out y[0], displayWidth);

            string text;
            ReadStorageStringParamsFromPlc(indirect ? valueOrId : BitConverter.ToInt16(textStruct, 2), out text, out fontIndex, plc);
            lines = new[] { text };
        }

        private static OperandTypes toComDriverOperand(en_OperandTypes operandType)
        {
            switch (operandType)
            {
                case en_OperandTypes.MemoryInt: return OperandTypes.MI;
                case en_OperandTypes.SystemInt: return OperandTypes.SI;
                case en_OperandTypes.FastInt: return OperandTypes.XI;
                case en_OperandTypes.MemoryLong: return OperandTypes.ML;
                case en_OperandTypes.SystemLong: return OperandTypes.SL;
                case en_OperandTypes.FastLong: return OperandTypes.XL;
                case en_OperandTypes.MemoryFloat: return OperandTypes.MF;
                case en_OperandTypes.DW: return OperandTypes.DW;
                case en_OperandTypes.SystemDW: return OperandTypes.SDW;
                case en_OperandTypes.FastDW: return OperandTypes.XDW;
                default: throw new RemoteDisplayException("Unknown operand type " + (int)operandType, eRemotePlcException.UnexpectedError);
            }
        }

        private static int getPointersTableAddress(PLC plc)
        {
            var request = new BinaryRequest { CommandCode = 0x10, SubCommand = 0x0C };
            ReadWriteRequest[] requests = { request };
            plc.ReadWrite(ref requests);
            return BitConverter.ToInt32(request.IncomingBuffer, 0);
        }

        /// <summary>
        /// Reads length bytes of RAM at address in reads of at most Version.PlcBuffer bytes, all
        /// sent in one ReadWrite call.
        /// </summary>
        private static byte[] readMemory(int address, int length, PLC plc)
        {
            byte[] result = new byte[length];
            int chunk = plc.Version.PlcBuffer > 0 ? plc.Version.PlcBuffer : Math.Max(length, 1);
            var reads = new List<BinaryRequest>();
            for (int offset = 0; offset < length; offset += chunk)
                reads.Add(new BinaryRequest { CommandCode = READ_MEMORY, SubCommand = RAM, Address = address + offset, ElementsCount = Math.Min(chunk, length - offset) });
            if (reads.Count == 0)
                return result;

            ReadWriteRequest[] batch = reads.ToArray();
            plc.ReadWrite(ref batch);
            for (int i = 0; i < reads.Count; i++)
                Array.Copy(reads[i].IncomingBuffer, 0, result, i * chunk, reads[i].ElementsCount);
            return result;
        }
    }
}
