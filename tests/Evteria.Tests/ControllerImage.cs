// Test helper: builds image files for the controller stand-in (stubs/PlcSimulator) in the byte layouts 005 reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Evteria.RemoteOperator;
using Op = Evteria.RemoteOperator.Utils.en_OperandTypes;
using T = Evteria.RemoteOperator.Utils.en_ObjectsType;
using static Evteria.Tests.ControllerImage;

namespace Evteria.Tests
{
    /// <summary>
    /// The screen codes a controller answers to command 0x15 (the presenter's en_ScreenStatus).
    /// </summary>
    internal enum ScreenStatus
    {
        Info = 1, DosScreen, VirtualKeypad, AccessToFlash, Calibration, HMIDisplay, DayOfWeek, DayOfMonth, Month,
        VirtualAlphanumericKeypad, AlarmGroupList, AlarmsList, AlarmDetails, AlarmsHistory, SdBrowserMain
    }

    /// <summary>
    /// A controller image for the stand-in: the version lines, the screen status, the RAM the
    /// presenter reads (pointers table, strings, DLUs, pages, elements), the fonts and images in
    /// flash with their CRCs, the operands and the replies of the keypads, alarm screens and the
    /// text screen. Build it, Save it, start a Simulator on the file; Save again after a change and
    /// the stand-in answers from the new file.
    /// </summary>
    internal sealed class ControllerImage
    {
        public const byte Red = 0, Green = 1, Yellow = 3, White = 6, Black = 7, Grey = 0x65;
        // DLU GUIDs (pages take 1..10, elements 16 on); RAM, trend samples and flash addresses.
        const int FontsInfoDlu = 11, AlarmsDlu = 12, IndexDlu = 13, TrendsDlu = 14, KeyboardsDlu = 15, FirstElement = 16;
        const int Ram = 0x1000, Samples = 0x8000, FontsTable = 0x80000, ImagesTable = 0x84000;

        static readonly string[] s_Captions =
        {
            "RESET", "DETAILS", "ALARM GROUPS", "ID", "RES", "COUNT", "GROUP", "REFRESH", "BACK", "NEXT", "ACTIVE ALARMS", "ID",
            "ALARM", "TIME ON", "DETAILS", "ACK", "GROUP", "DATE", "ACTIVE", "PRIORITY", "ALARM", "GROUP", "ID", "COUNT", "ACK",
            "ESC", "YES", "NO", "LOW", "MEDIUM", "HIGH", "CRITICAL", "ALARM HISTORY", "RISE TIME", "DURATION", "FALL TIME",
            "ACK TIME", "RESET TIME"
        };

        readonly string m_Model;
        readonly int m_Width, m_Fonts, m_MachineFont1;
        readonly SortedDictionary<int, Element[]> m_Pages = new SortedDictionary<int, Element[]>();
        readonly SortedDictionary<int, (string Text, int Font)> m_Strings = new SortedDictionary<int, (string, int)>();
        readonly List<string> m_Replies = new List<string>();
        ScreenStatus m_Status = ScreenStatus.HMIDisplay;
        int m_Page = 1;
        (int Samples, int FillIndex, int Minimum, int Maximum, bool StopRunOperand) m_Trend = (10, 10, 0, 100, false);
        bool m_Alarms;

        /// <summary>
        /// A controller of this model (its display width must be the model's) with this many fonts
        /// in flash (at least 2 where screens use font 1) and one 16x16 image; its own font 1 is
        /// machineFont1 high (font 0 is 12).
        /// </summary>
        public ControllerImage(string model = "V570-57-T40 / V290-19-T40", int displayWidth = 320, int fonts = 2, int machineFont1 = 16)
        {
            m_Model = model;
            m_Width = displayWidth;
            m_Fonts = fonts;
            m_MachineFont1 = machineFont1;
        }

        /// <summary>CRC of the image in flash, the reference image elements draw.</summary>
        public static int ImageCrc => Utils.CalcCrc(ImagePixels());

        /// <summary>The CRCs command 0x18 answers: a cache is matched while they stay the same.</summary>
        public int FontsCrc => Utils.CalcCrc(Enumerable.Range(0, m_Fonts).SelectMany(FontData).ToArray());
        public int ImagesCrc => Utils.CalcCrc(ImageHeader());

        /// <summary>The screen the controller reports; page is the DLU GUID of the page shown.</summary>
        public ControllerImage Screen(ScreenStatus status, int page = 1)
        {
            m_Status = status;
            m_Page = page;
            return this;
        }

        /// <summary>
        /// The trend's state (command 29): samples in its buffer, the fill index, curve 1's limits
        /// and whether it has a stop/run operand (its curves then come from the history).
        /// </summary>
        public ControllerImage TrendState(int samples, int fillIndex, int minimum = 0, int maximum = 100, bool stopRunOperand = false)
        {
            m_Trend = (samples, fillIndex, minimum, maximum, stopRunOperand);
            return this;
        }

        /// <summary>A page (number 1..10) with its elements, drawn in this order.</summary>
        public ControllerImage Page(int number, params Element[] elements)
        {
            m_Pages[number] = elements;
            return this;
        }

        /// <summary>A stored string (the ones stored texts and the alarm screens show).</summary>
        public ControllerImage StoredText(int id, string text, int font = 0)
        {
            m_Strings[id] = (text, font);
            return this;
        }

        /// <summary>The numeric keypad (command 0x17) for the variable name in this font, with the input so far.</summary>
        public ControllerImage Keypad(string name, string input, int font = 0)
        {
            return Reply("Numeric keypad (0x17): [0] 0x64, [1] format, [2] font, [3] name length, name, [+1] cursor, input length, input", 0x17, 0,
                new Buf(8 + name.Length + input.Length).U8(0, 0x64, 0, font, name.Length).Text(4, name).U8(5 + name.Length, input.Length, input.Length).Text(7 + name.Length, input));
        }

        /// <summary>The alphanumeric keypad (command 0x1F) for the variable name, with the input so far.</summary>
        public ControllerImage AlphanumericKeypad(string name, string input)
        {
            int at = 4 + input.Length;
            return Reply("Alphanumeric keypad (0x1F): [0] 0x64, [1] keyboard, [2] type, [3] input length, input, cursor, format, name font, name length, name", 0x1F, 0,
                new Buf(at + 4 + name.Length).U8(0, 0x64, 0, 0, input.Length).Text(4, input).U8(at, input.Length, 0, 0, name.Length).Text(at + 4, name));
        }

        /// <summary>
        /// The data of the four alarm screens (commands 0x19-0x1C, each a 4-byte header and its
        /// records): group PUMPS with alarm HIGH LEVEL, its details and one history entry (on at
        /// 14:30:15, off at 15:00:10, acknowledged and reset at 00:00:10 the next day); the
        /// screens' captions in the alarms DLU.
        /// </summary>
        public ControllerImage Alarms()
        {
            m_Alarms = true;
            for (int i = 0; i < s_Captions.Length; i++)
                StoredText(20 + i, s_Captions[i], 1);
            StoredText(60, "PUMPS").StoredText(61, "HIGH LEVEL").StoredText(62, "CHECK THE PUMP");
            byte[] time = { 0x15, 0x30, 0x14, 0x03, 0x13, 0x12, 0x26, 0 }, off = { 0x10, 0x00, 0x15, 0x03, 0x13, 0x12, 0x26, 0 },
                nextDay = { 0x10, 0x00, 0x00, 0x04, 0x14, 0x12, 0x26, 0 };
            Reply("Alarm group list (0x19): header [11, items, buttons], then id, critical, reset, -, count, name string", 0x19, 0,
                new Buf(12).U8(0, 11, 1, 0x3F).U8(4, 1, 1, 1).U16(8, 1, 60));
            Reply("Alarm list (0x1A): header [12, items, buttons], then id, name string, group, priority, ack, colours, active, time on (BCD s m h dow D M Y)", 0x1A, 0,
                new Buf(22).U8(0, 12, 1, 0x3F).U16(4, 1, 61).U8(8, 1, 2, 0, Black, White, 1).Raw(14, time));
            Reply("Alarm details (0x1B): header [13, 1, buttons], then id, name, group name, info, count, group, priority, active, bitmap, time", 0x1B, 0,
                new Buf(26).U8(0, 13, 1, 0x3F).U16(4, 1, 61, 60, 62, 1).U8(14, 1, 2, 1, 0).Raw(18, time));
            return Reply("Alarm history (0x1C): header [14, items, buttons], then id, name, group name, group, priority, times on, off, ack, reset", 0x1C, 0,
                new Buf(44).U8(0, 14, 1, 0x3F).U16(4, 1, 61, 60).U8(10, 1, 2).Raw(12, time).Raw(20, off).Raw(28, nextDay).Raw(36, nextDay));
        }

        /// <summary>The text screen of a BOOT model (command 0x01 sub 4 at 0: 8 lines of 40 characters).</summary>
        public ControllerImage TextScreen(params string[] lines)
        {
            return Reply("Text screen of the boot OS (0x01 sub 4): 8 lines of 40 characters", 0x01, 4,
                new Buf(320).Text(0, string.Concat(Enumerable.Range(0, 8).Select(i => (i < lines.Length ? lines[i] : "").PadRight(40)))));
        }

        /// <summary>
        /// Writes the file; its write time always moves on, so the stand-in reads it again.
        /// </summary>
        public ControllerImage Save(string path)
        {
            DateTime before = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
            File.WriteAllText(path, ToString());
            if (File.GetLastWriteTimeUtc(path) <= before)
                File.SetLastWriteTimeUtc(path, before.AddMilliseconds(1));
            return this;
        }

        /// <summary>The image file's text.</summary>
        public override string ToString()
        {
            var text = new StringBuilder();
            void line(string comment, string entry)
            {
                if (comment != null)
                    text.AppendLine("# " + comment);
                text.AppendLine(entry);
            }
            void block(string comment, int command, int sub, int address, byte[] bytes) => line(comment, $"block 0x{command:X2} {sub} 0x{address:X} {Hex(bytes)}");

            line("Controller image for the controller stand-in (format at the top of stubs/PlcSimulator/Program.cs), made by tests/Evteria.Tests/ControllerImage.cs.", "model " + m_Model);
            foreach (string version in new[] { "hw A1", "os 3.12", "build 7", "boot 1.4", "binlib 2.1", "factoryboot 1.0", "buffer 1000" })
                line(null, version);
            block("Screen status (0x15): [1] status, [2-3] page, the DLU GUID of the page shown.", 0x15, 0, 0, new Buf(4).U8(1, (int)m_Status).U16(2, m_Page));
            block("Where the pointers table is (0x10/0x0C, RAM), the fonts table (0x10/4, flash), the images table (0x10/7, flash).", 0x10, 0x0C, 0, new Buf(4).I32(0, Ram));
            block(null, 0x10, 4, 0, new Buf(4).I32(0, FontsTable));
            block(null, 0x10, 7, 0, new Buf(4).I32(0, ImagesTable));
            block("CRCs of the fonts (0x18/0) and images (0x18/1) in flash, int32 at [6].", 0x18, 0, 0, new Buf(10).I32(6, FontsCrc));
            block(null, 0x18, 1, 0, new Buf(10).I32(6, ImagesCrc));
            block("Blind mode on (0x0B/2) and off (0x13/0), around the cache download.", 0x0B, 2, 0, new byte[1]);
            block(null, 0x13, 0, 0, new byte[1]);
            block("Trend buffers (0x1E): [2-5] buffer address, [6-9] history address.", 0x1E, 0, 0, new Buf(10).I32(2, Samples, Samples));
            block("A trend's state (29): [2] click, [3] stop operand, [4] run, [5] bits, [6-7] samples, [8-9] fill index, [10-13] time, [14+4c] curve min, max.", 29, 0, 0,
                new Buf(18).U8(3, m_Trend.StopRunOperand ? 1 : 0, 1).U16(6, m_Trend.Samples, m_Trend.FillIndex).I32(10, unchecked((int)3976214400u)).U16(14, m_Trend.Minimum, m_Trend.Maximum));
            block("The trend's samples (RAM).", 0x01, 0, Samples, new Buf(20).U16(0, 10, 30, 50, 40, 60, 80, 70, 90, 60, 50));
            writeRam(block);
            writeFlash(block);
            line("Clock (MI 30-34: seconds, HHMM, day of week, MMDD, year) and the OS confirmation flags (MI 49).", "operand MI 30 12 1530 3 1213 2026");
            line(null, "operand MI 49 0");
            foreach (string operand in m_Pages.Values.SelectMany(p => p).SelectMany(e => e.Operands).Distinct())
                line("Operands an element reads.", operand);
            m_Replies.ForEach(reply => text.AppendLine(reply));
            return text.ToString();
        }

        /// <summary>
        /// RAM (0x01 sub 0), one run from 0x1000: the pointers table, the string table and texts,
        /// the DLUs. Every reference is by GUID through the pointers table.
        /// </summary>
        void writeRam(Action<string, int, int, int, byte[]> block)
        {
            var dlus = new List<(int Guid, string Comment, byte[] Bytes)>
            {
                (FontsInfoDlu, "DLU 11, the controller's own fonts: 'F' 'I', [3] count, 60-byte LOGFONT records (height, ..., [23] charset, [28] face)",
                    new Buf(124).Text(0, "FI").U8(3, 2).I32(4, -12).Text(32, "Arial").I32(64, -m_MachineFont1).Text(92, "Arial").B),
                (IndexDlu, "DLU 13: [8] alarms DLU, [12] trends DLU, [16] keyboards DLU", new Buf(20).I32(8, AlarmsDlu, TrendsDlu, KeyboardsDlu).B),
                (AlarmsDlu, "DLU 12, alarms: 38 int16 caption string IDs (-1: none), [76] date format 6 (DD/MM/YY)",
                    new Buf(77).U16(0, Enumerable.Range(0, 38).Select(i => m_Alarms ? 20 + i : 0xFFFF).ToArray()).U8(76, 6).B),
                (TrendsDlu, "DLU 14, trends: [3] count, [4+2i] trend i+1's offset; trend: interval, samples, stop flag, [14] curves, curve buffer addresses from 18",
                    new Buf(52).U8(3, 1).U16(4, 20).I32(20, 10).U16(24, 10).U8(34, 1).I32(38, Samples).B),
                (KeyboardsDlu, "DLU 15, keyboards: [4] keyboard 0's offset, [8] font; keyboard: [2] elements, image CRC at 4 of each type's block",
                    new Buf(32).U8(4, 12).U8(14, 1).I32(18, ImageCrc).B)
            };
            int guid = FirstElement;
            var elements = new Dictionary<int, Element>();
            foreach (var page in m_Pages)
            {
                dlus.Add((page.Key, $"DLU {page.Key}, page {page.Key}: [4] back colour, [5-12] focus, disable, marking colours, [15] 0 flat, [32-33] elements, [34..] their GUIDs",
                    new Buf(34 + 2 * page.Value.Length).U8(4, White, Black, White, 0, Black, Grey, 0, White, Black).U16(32, page.Value.Length)
                        .U16(34, Enumerable.Range(guid, page.Value.Length).ToArray()).B));
                foreach (Element element in page.Value)
                {
                    elements[guid] = element;
                    dlus.Add((guid++, (guid == FirstElement + 1 ? "Elements: table [2] type, [40-47] size and place, [48] colour, [54] operand type, [58-61] its value; data from 90.\n# " : "")
                        + $"DLU {guid - 1}: {element.Type} at ({element.X},{element.Y}) {element.Width}x{element.Height}", element.Bytes(m_Width)));
                }
            }

            int stringTable = Ram + 8 + 8 * (dlus.Max(d => d.Guid) + 1);
            int texts = stringTable + 8 * (m_Strings.Keys.DefaultIfEmpty(-1).Max() + 1);
            var strings = new Buf(texts - stringTable);
            int at = texts;
            foreach (var s in m_Strings)
            {
                strings.I32(8 * s.Key, at).U16(8 * s.Key + 4, s.Value.Text.Length).U8(8 * s.Key + 6, s.Value.Font);
                at += s.Value.Text.Length;
            }
            var pointers = new Buf(stringTable - Ram).U8(2, 4).I32(4, stringTable);
            foreach (var dlu in dlus)
            {
                pointers.I32(8 + 8 * dlu.Guid, at, dlu.Bytes.Length);
                at += dlu.Bytes.Length;
            }

            block("RAM (0x01 sub 0) from 0x1000, one run. Pointers table: [2] version 4, [4-7] string table; at 8 + 8 * GUID each DLU's address and length.", 0x01, 0, Ram, pointers);
            if (m_Strings.Count > 0)
            {
                block("String table: at 8 * ID the text's address, [4-5] length, [6] font.", 0x01, 0, stringTable, strings);
                block("Strings: " + string.Join(", ", m_Strings.Select(s => $"{s.Key} {s.Value.Text}")), 0x01, 0, texts,
                    Encoding.ASCII.GetBytes(string.Concat(m_Strings.Values.Select(s => s.Text))));
            }
            at = texts + m_Strings.Values.Sum(s => s.Text.Length);
            foreach (var dlu in dlus)
            {
                if (elements.TryGetValue(dlu.Guid, out Element e) && e.Operand != 0)
                {
                    // The value on a line of its own, to be changed in the file.
                    block(dlu.Comment, 0x01, 0, at, dlu.Bytes.Take(58).ToArray());
                    block($"Its linked operand's value ({e.Operand}, int32 little endian): {e.Value}", 0x01, 0, at + 58, dlu.Bytes.Skip(58).Take(4).ToArray());
                    block(null, 0x01, 0, at + 62, dlu.Bytes.Skip(62).ToArray());
                }
                else
                    block(dlu.Comment, 0x01, 0, at, dlu.Bytes);
                at += dlu.Bytes.Length;
            }
        }

        /// <summary>
        /// Flash (0x01 sub 1): the fonts table, the font headers and data, the images table and
        /// the image's data.
        /// </summary>
        void writeFlash(Action<string, int, int, int, byte[]> block)
        {
            var table = new Buf(384).U8(24, m_Fonts);
            var headers = new Buf(2048 * m_Fonts);
            int start = FontsTable + 2048 * (m_Fonts + 1);
            var data = new List<byte>();
            for (int f = 0; f < m_Fonts; f++)
            {
                table.I32(256 + 4 * f, Utils.CalcCrc(FontData(f)));
                headers.U16(2048 * f + 2, FontHeight(f)).I32(2048 * f + 4, start + data.Count);
                foreach (char c in s_Glyphs.Keys)
                    headers.I32(2048 * f + 8 * c - 4, start + data.Count + s_Glyphs.Keys.TakeWhile(k => k != c).Count() * 2 * FontHeight(f))
                        .U16(2048 * f + 8 * c, FontHeight(f), 4);
                data.AddRange(FontData(f));
            }
            block("Flash (0x01 sub 1). Fonts table: [24] count, at 256 + 4i the CRC of font i's data.", 0x01, 1, FontsTable, table);
            block("Font headers, 2048 bytes each: [2-3] height, [4-7] the font's address; char c at 8c - 4: glyph address, size in words, width.", 0x01, 1, FontsTable + 2048, headers);
            block("Font data: 4-pixel wide glyphs of " + new string(s_Glyphs.Keys.Where(c => c > ' ').ToArray()) + " (space and char 1 blank), rows as 16-bit words.", 0x01, 1, start, data.ToArray());
            byte[] packed = new Buf(8).U16(0, 128, 0xF800, 128, 0x001F);
            block("Images table: 'I' 'T', [4-7] CRC, [8-11] checksum of the table, [12-15] count; 24-byte headers: CRC, address, "
                + "bytes, words, width, height, [20] 1 run-length, [21] 16 bits a pixel.", 0x01, 1, ImagesTable, ImageHeader());
            block("The image: 16x16, red over blue, as runs of (count, pixel).", 0x01, 1, ImagesTable + 40, packed);
        }

        ControllerImage Reply(string comment, int command, int sub, byte[] bytes)
        {
            m_Replies.Add($"# {comment}\nblock 0x{command:X2} {sub} 0 {Hex(bytes)}");
            return this;
        }

        static byte[] ImagePixels() => new Buf(512).U16(0, Enumerable.Repeat(0xF800, 128).Concat(Enumerable.Repeat(0x001F, 128)).ToArray());

        /// <summary>The images table with its one header; the checksum sums both as int16 words.</summary>
        static byte[] ImageHeader()
        {
            var table = new Buf(40).Text(0, "IT").I32(12, 1).I32(16, ImageCrc, ImagesTable + 40, 8, 256).U16(32, 16, 16).U8(36, 1, 16);
            table.I32(4, Utils.CalcCrc(table.B.Skip(16).ToArray()));
            int sum = 0;
            for (int i = 0; i < 40; i += 2)
                sum += BitConverter.ToInt16(table.B, i);
            return table.I32(8, sum & 0xFFFFFF);
        }

        static int FontHeight(int font) => 6 + 2 * font;

        /// <summary>Font f's glyphs in the order of their codes, the 3x5 pattern one row down.</summary>
        static byte[] FontData(int font)
        {
            var data = new List<byte>();
            foreach (string rows in s_Glyphs.Values)
                for (int row = 0; row < FontHeight(font); row++)
                    data.AddRange(new[] { row >= 1 && row <= 5 ? (byte)(Convert.ToByte(rows.Substring(3 * row - 3, 3), 2) << 5) : (byte)0, (byte)0 });
            return data.ToArray();
        }

        static string Hex(byte[] bytes)
        {
            var words = new List<string>();
            for (int i = 0; i < bytes.Length;)
            {
                int run = 1;
                while (i + run < bytes.Length && bytes[i + run] == bytes[i])
                    run++;
                words.Add(run >= 4 ? $"{bytes[i]:X2}*{run}" : string.Join(" ", Enumerable.Repeat(bytes[i].ToString("X2"), run)));
                i += run;
            }
            return string.Join(" ", words);
        }

        /// <summary>The glyphs every font holds, 5 rows of 3 pixels; other characters draw as '*'.</summary>
        static readonly SortedDictionary<char, string> s_Glyphs = new SortedDictionary<char, string>
        {
            { '\u0001', "000000000000000" }, { ' ', "000000000000000" }, { '*', "000101010101000" }, { '-', "000000111000000" },
            { '.', "000000000000010" }, { '/', "001001010100100" }, { '0', "111101101101111" }, { '1', "010110010010111" },
            { '2', "111001111100111" }, { '3', "111001111001111" }, { '4', "101101111001001" }, { '5', "111100111001111" },
            { '6', "111100111101111" }, { '7', "111001010010010" }, { '8', "111101111101111" }, { '9', "111101111001111" },
            { ':', "000010000010000" }, { 'A', "010101111101101" }, { 'B', "110101110101110" }, { 'C', "011100100100011" },
            { 'D', "110101101101110" }, { 'E', "111100110100111" }, { 'F', "111100110100100" }, { 'G', "011100101101011" },
            { 'H', "101101111101101" }, { 'I', "111010010010111" }, { 'J', "001001001101010" }, { 'K', "101101110101101" },
            { 'L', "100100100100111" }, { 'M', "101111111101101" }, { 'N', "110101101101101" }, { 'O', "010101101101010" },
            { 'P', "110101110100100" }, { 'Q', "010101101110011" }, { 'R', "110101110101101" }, { 'S', "011100010001110" },
            { 'T', "111010010010010" }, { 'U', "101101101101111" }, { 'V', "101101101101010" }, { 'W', "101101111111101" },
            { 'X', "101101010101101" }, { 'Y', "101101010010010" }, { 'Z', "111001010100111" }
        };
    }

    /// <summary>
    /// One element of a page: its 90-byte table ([2] type, [40-43] width and height, [44-47]
    /// display address y * width + x, [48] back colour, [54] the linked operand's type, [58-61]
    /// that operand's value, which the controller keeps current) and its type's data after it.
    /// </summary>
    internal sealed class Element
    {
        public T Type;
        public int X, Y, Width = 80, Height = 20;
        public byte BackColor = White;
        public Op Operand;
        /// <summary>The linked operand's value: set it and Save the image again to change it.</summary>
        public int Value;
        /// <summary>Operand lines ("operand MI 60 ...") the element reads.</summary>
        public readonly List<string> Operands = new List<string>();
        Func<int, byte[]> m_Data;

        internal byte[] Bytes(int displayWidth)
        {
            byte[] data = m_Data(displayWidth);
            var table = new Buf(90 + data.Length).U8(2, (int)Type).U16(40, Width, Height).I32(44, Y * displayWidth + X).U8(48, BackColor)
                .U8(54, (int)Operand).I32(58, Value).Raw(90, data);
            return table;
        }

        /// <summary>A static text of one line.</summary>
        public static Element Text(int x, int y, string text, int font = 0)
        {
            return new Element { Type = T.Text, X = x, Y = y, Width = 6 * text.Length + 4, m_Data = w => Cat(new Buf(4).U8(2, 1), FixedText(w, font, x + 2, y + 2, text)) };
        }

        /// <summary>A numeric showing the linked operand's value in this many digits.</summary>
        public static Element Numeric(int x, int y, Op operand, int value, int digits = 5)
        {
            return new Element { Type = T.Numeric, X = x, Y = y, Operand = operand, Value = value, m_Data = w => NumericData(w, x, y, digits) };
        }

        /// <summary>A rectangle outline of four lines.</summary>
        public static Element Rectangle(int x, int y, int width, int height, int color = Black, int thickness = 1)
        {
            return new Element
            {
                Type = T.Rectangle, X = x, Y = y, Width = width, Height = height,
                m_Data = w => new Buf(36).U8(2, color, thickness).U16(4, width, 0).I32(8, y * w + x).U16(12, width, 0).I32(16, (y + height) * w + x)
                    .U16(20, 0, height).I32(24, y * w + x).U16(28, 0, height).I32(32, y * w + x + width)
            };
        }

        /// <summary>
        /// A well-formed element of the type (any of the 39 PageEntity draws), its data laid out as
        /// its entity class in 005's Entities/ColorVisionEntities reads it, with a value it shows.
        /// </summary>
        public static Element Of(T type, int x = 10, int y = 10)
        {
            var e = new Element { Type = type, X = x, Y = y, Operand = Op.MemoryInt, Value = 1234 };
            Func<int, int, int, int> at = (w, dx, dy) => (y + dy) * w + x + dx;
            Func<int, byte[]> image = w => new Buf(14).I32(0, at(w, 2, 2)).U8(7, 0xFF).I32(10, ImageCrc);
            Func<int, Buf> value = w => new Buf(20).U8(4, Black).I32(6, at(w, 2, 2));
            switch (type)
            {
                case T.Text:
                case T.NoAction_Text:
                    e.m_Data = w => Cat(new Buf(4).U8(2, 1), FixedText(w, 0, x + 2, y + 2, "TEXT"));
                    break;
                case T.Numeric:
                case T.NoAction_Numeric:
                    e.m_Data = w => NumericData(w, x, y, 5);
                    break;
                case T.NumericRange:
                case T.NoAction_NumRange:
                    e.m_Data = w => new Buf(113).Raw(0, NumericData(w, x, y, 5)).U16(67, 1).Raw(89, Constant(0)).Raw(97, Constant(9999)).U8(105, Black, 0, Yellow);
                    break;
                case T.Ascii:
                case T.NoAction_Ascii:
                    e.Operands.Add($"operand MI 60 {'P' + 256 * 'U'} {'M' + 256 * 'P'}");
                    e.m_Data = w => value(w).U8(10, 4).Raw(12, OperandStruct(Op.MemoryInt, 60));
                    break;
                case T.BarGraph:
                    e.m_Data = w => new Buf(22).U8(4, Green).Raw(6, Constant(0)).Raw(14, Constant(9999));
                    break;
                case T.Timer:
                case T.NoAction_Timer:
                    e.Value = 0x1530;
                    e.m_Data = w => value(w);
                    break;
                case T.RTClock:
                case T.NoAction_RTC:
                    e.m_Data = w => value(w).U8(10, 1);
                    break;
                case T.UTCTime:
                case T.NoAction_UTC:
                    e.Operand = Op.DW;
                    e.Value = unchecked((int)3976214400u);  // 1 Jan 2026, in seconds from 1900
                    e.m_Data = w => value(w).U8(10, 6, 1);
                    break;
                case T.TaskCounter:
                case T.NoAction_Counter:
                    e.m_Data = w => value(w).U8(10, 5);
                    break;
                case T.Stopwatch:
                case T.NoAction_StopW:
                    e.Value = 123456;
                    e.m_Data = w => value(w).U8(10, 6);
                    break;
                case T.LEDGraph:
                    e.m_Data = w => new Buf(52).U8(2, 1).I32(4, 0, 9999, at(w, 2, 2)).U16(16, 40, 10).U8(20, Black, 0, 2)
                        .I32(24, 0, at(w, 3, 3)).U16(32, 18, 8).U8(36, Grey, Green)
                        .I32(38, 5000, at(w, 22, 3)).U16(46, 18, 8).U8(50, Grey, Green);
                    break;
                case T.Image:
                    e.m_Data = w => new Buf(16).Raw(2, image(w));
                    break;
                case T.BinaryImage:
                    e.Value = 1;
                    e.m_Data = w => new Buf(30).Raw(2, image(w)).Raw(16, image(w));
                    break;
                case T.ListOfImagesByPointer:
                    e.Value = 1;
                    e.m_Data = w => new Buf(32).U16(2, 2).Raw(4, image(w)).Raw(18, image(w));
                    break;
                case T.ListOfImagesByRange:
                    e.m_Data = w => new Buf(34).U16(2, 1).Raw(4, Constant(0)).Raw(12, Constant(9999)).Raw(20, image(w));
                    break;
                case T.TankGraph:
                    e.m_Data = w => new Buf(48).Raw(2, image(w)).U16(16, 10, 16).I32(20, at(w, 20, 2)).U8(30, Green).Raw(32, Constant(0)).Raw(40, Constant(9999));
                    break;
                case T.ThermometerGraph:
                    e.Height = 40;
                    e.m_Data = w => new Buf(58).Raw(2, image(w)).U16(16, 6, 30).I32(20, at(w, 30, 4)).U8(28, Red).Raw(30, Constant(0)).Raw(38, Constant(100))
                        .U8(46, 0, Black, 2).I32(50, at(w, 40, 2), at(w, 40, 30));
                    break;
                case T.SDMemoryBrowser:
                    e.m_Data = w => { byte[] text = FixedText(w, 0, x + 2, y + 2, "SD"); return new Buf(20 + text.Length).U8(3, 20 + text.Length).U8(18, 1).Raw(20, text); };
                    break;
                case T.Meter:
                    e.Height = 40;
                    e.m_Data = w => MeterData(w, x, y, image(w));
                    break;
                case T.ListOfMeters:
                    e.Value = 0;
                    e.Height = 40;
                    e.m_Data = w => new Buf(48).U16(2, 1, 42).Raw(6, Constant(5000)).Raw(14, MeterData(w, x, y, image(w)).Skip(2).ToArray());
                    break;
                case T.Trend:
                    e.Width = 140;
                    e.Height = 80;
                    e.m_Data = w => new Buf(276).U8(22, 1, 1).I32(24, at(w, 30, 60)).U16(28, 100, 40, 0, 5, 4).U8(38, Black).U8(48, Grey)
                        .I32(54, at(w, 30, 64)).U8(104, Black).I32(108, at(w, 2, 2))
                        .U16(118, 16, 16).I32(122, at(w, 2, 20)).U8(126, 0x64).I32(136, at(w, 6, 24))
                        .U16(144, 16, 16).I32(148, at(w, 2, 40)).U8(152, 0x64).I32(162, at(w, 6, 44))
                        .I32(174, at(w, 30, 66)).I32(186, at(w, 100, 66)).U8(194, 6, 10).I32(200, at(w, 2, 56)).I32(212, at(w, 2, 20))
                        .U8(220, 1).U8(222, 1).U8(232, Red).Text(256, "FLOW");
                    break;
                case T.PasswordString:
                    e.m_Data = w => Extended(new Buf(33).U8(10, 4).U8(15, 0, 0, Black).I32(19, at(w, 2, 2)).U8(25, 4).U8(28, 1).Text(29, "****"), "PIN", 4);
                    break;
                case T.Line:
                    e.m_Data = w => new Buf(12).U8(2, Black, 2).U16(4, 60, 10).I32(8, at(w, 0, 0));
                    break;
                case T.Rectangle:
                    return Rectangle(x, y, 60, 20);
                case T.Ellipse:
                case T.RoundRect:
                    e.m_Data = w => new Buf(12).U8(2, Black).U16(4, 60, 20).I32(8, at(w, 0, 0));
                    break;
                case T.Button:
                    e.m_Data = w => { byte[] text = FixedText(w, 0, x + 4, y + 4, "START"); return new Buf(20 + text.Length).U8(2, 1).Raw(4, image(w)).U8(18, 1).Raw(20, text); };
                    break;
                case T.BinaryText:
                    e.Value = 1;
                    e.m_Data = w => Records(w, x, y, true, "OFF", "ON");
                    break;
                case T.ListOfText:
                    e.Value = 1;
                    e.m_Data = w => Records(w, x, y, false, "STOP", "RUN", "FAULT");
                    break;
                case T.RangeOfText:
                    e.m_Data = w => Cat(new Buf(24).U8(2, 1).U16(4, 1).Raw(6, Constant(0)).Raw(14, Constant(9999)).U16(22, 2), Record(w, x, y, "NORMAL"));
                    break;
                default:
                    throw new ArgumentException("No element of type " + type);
            }
            // The NoAction_ variants (and a stopwatch with a text header) carry an extended header.
            if (type >= T.NoAction_Numeric && type <= T.NoAction_Counter && type != T.NoAction_Text)
            {
                Func<int, byte[]> data = e.m_Data;
                e.m_Data = w => Extended(data(w), "SET", type == T.NoAction_Ascii ? 4 : 14);
            }
            return e;
        }

        /// <summary>This element with its data (after the table) changed from an offset on: a variant of its type.</summary>
        public Element Set(int at, params int[] bytes)
        {
            Func<int, byte[]> data = m_Data;
            m_Data = w => data(w).Select((b, i) => i >= at && i < at + bytes.Length ? (byte)bytes[i - at] : b).ToArray();
            return this;
        }

        /// <summary>A fixed-text struct of one line: font, colour, 1 line, -, display address, length, text.</summary>
        static byte[] FixedText(int w, int font, int x, int y, string text)
        {
            return new Buf(9 + text.Length).U8(0, font, Black, 1).I32(4, y * w + x).U8(8, text.Length).Text(9, text);
        }

        /// <summary>An 8-byte operand struct: [0] type, [4-7] address (or the number of a Constant).</summary>
        static byte[] OperandStruct(Op type, int address) => new Buf(8).U8(0, (int)type).I32(4, address);

        static byte[] Constant(int number) => OperandStruct(Op.Constant, number);

        /// <summary>
        /// A numeric's data: [2] font, [4] colour, [6-9] text address, [10] 0 no scaling, [12]
        /// digits, [13] decimals, [14] flags, [16] 0 decimal, [66] no unit text.
        /// </summary>
        static byte[] NumericData(int w, int x, int y, int digits)
        {
            return new Buf(67).U8(4, Black).I32(6, (y + 2) * w + x + 2).U8(12, digits);
        }

        /// <summary>A meter's data: [2-15] the dial image, pointer colour, radius, width, clockwise, centre, angles 0 to 270, range.</summary>
        static byte[] MeterData(int w, int x, int y, byte[] image)
        {
            return new Buf(36).Raw(2, image).U8(16, Black, 16, 2, 1).U16(20, x + 20, y + 20, 0, 270).I32(28, 0, 9999);
        }

        /// <summary>
        /// A text record: 8 bytes of style, [8] back colour, 3 more bytes, a fixed-text struct.
        /// </summary>
        static byte[] Record(int w, int x, int y, string text) => Cat(new Buf(12).U8(8, White), FixedText(w, 0, x + 2, y + 2, text));

        /// <summary>
        /// Texts chosen by the value: [2] 1 fixed text, then (binary text) two offsets from 4, or
        /// (list of text) a count at 4 and offsets from 6; each offset counts from its own place
        /// to its record.
        /// </summary>
        static byte[] Records(int w, int x, int y, bool binary, params string[] texts)
        {
            int first = binary ? 4 : 6;
            var head = new Buf(first + 2 * texts.Length).U8(2, 1).U16(4, texts.Length);
            var records = new List<byte>();
            for (int i = 0; i < texts.Length; i++)
            {
                head.U16(first + 2 * i, head.B.Length + records.Count - first - 2 * i);
                records.AddRange(Record(w, x, y, texts[i]));
            }
            return Cat(head, records.ToArray());
        }

        static byte[] Cat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();

        /// <summary>
        /// The extended header the NoAction_ variants put after data byte 1: [3] title length,
        /// then 12 (or, for strings, no) bytes and the title; the rest of the data follows.
        /// </summary>
        static byte[] Extended(byte[] data, string title, int header)
        {
            return data.Take(2).Concat(new Buf(header).U8(1, title.Length).B).Concat(Encoding.ASCII.GetBytes(title)).Concat(data.Skip(2)).ToArray();
        }
    }

    /// <summary>A fixed-size little-endian byte buffer written at offsets.</summary>
    internal sealed class Buf
    {
        public readonly byte[] B;

        public Buf(int length)
        {
            B = new byte[length];
        }

        public static implicit operator byte[](Buf buf) => buf.B;

        public Buf U8(int at, params int[] values)
        {
            for (int i = 0; i < values.Length; i++)
                B[at + i] = (byte)values[i];
            return this;
        }

        public Buf U16(int at, params int[] values)
        {
            for (int i = 0; i < values.Length; i++)
                BitConverter.GetBytes((ushort)values[i]).CopyTo(B, at + 2 * i);
            return this;
        }

        public Buf I32(int at, params int[] values)
        {
            for (int i = 0; i < values.Length; i++)
                BitConverter.GetBytes(values[i]).CopyTo(B, at + 4 * i);
            return this;
        }

        public Buf Raw(int at, byte[] bytes)
        {
            bytes.CopyTo(B, at);
            return this;
        }

        public Buf Text(int at, string text) => Raw(at, text.Select(c => (byte)c).ToArray());
    }
}
