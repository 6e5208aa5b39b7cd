/*
 * Draws and measures text in either bitmap fonts loaded through DAL, keyed by the font index as a
 * string, or device fonts described by a table parsed from FontsInfoDlu. DrawText is the entry
 * point: an alignment other than None goes to drawTextWithAlignment, which splits the text into
 * lines, places each line and calls DrawText again with None. Without alignment, usesMachineFont
 * decides between drawTextUsingMachineFonts and bitmap glyphs cached under keys from
 * getFontCharCrc. UseMachineFonts stays true only if a valid table is already in FontsInfoDlu when
 * it is set; assigning a table afterwards does not turn it on.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Portable.Text;
using Evteria.RemoteOperator.Fonts;
using OpenTK.Graphics.OpenGL;
using Xamarin.Forms;

#endregion

namespace Evteria.RemoteOperator.Fonts
{
    partial class FontDrawer
    {
        /// <summary>
        /// With None, left/top is the start point and a keypad cursor is allowed. With any other
        /// value, left/top is the anchor that the value names: MiddleCenter centres the text block
        /// on that point, and RightBottom ends the block there.
        /// </summary>
        public enum en_TextAlignment { None = -1, LeftUp = 0, LeftCenter = 1, LeftBottom = 2, MiddleUp = 3, MiddleCenter = 4, MiddleBottom = 5, RightUp = 6, RightCenter = 7, RightBottom = 8 }
        /// <summary>
        /// One device-font record of FONT_STRUCT_LENGTH bytes: five 32-bit values at offsets 0 to
        /// 19, eight single bytes at 20 to 27, and a 32-byte face name at 28.
        /// </summary>
        struct LogFont
        {
            public int Height;
            public int Width;
            public int Escapement;
            public int Orientation;
            public int Weight;
            public byte Italic;
            public byte Underline;
            public byte StrikeOut;
            public byte Charset;
            public byte OutPrecision;
            public byte ClipPrecision;
            public byte Quality;
            public byte PitchAndFamily;
            public byte[] FaceName;
        }

        const int FONT_STRUCT_LENGTH = 60;

        /// <summary>
        /// Bitmap fonts keyed by the decimal index string; every lookup that misses falls back to
        /// key "0", so that entry must exist.
        /// </summary>
        SortedDictionary<string, Font> m_FontsList;
        bool m_UseMachineFonts;
        /// <summary>
        /// Raw device-font table: 'F' and 'I' in bytes 0 and 1, the font count in byte 3, then one
        /// record per font from byte 4.
        /// </summary>
        byte[] _fontsInfoDlu;
        Dictionary<int, char> _fontCharCrcList = new Dictionary<int, char>();
        /// <summary>
        /// Parsed device fonts keyed by record position 0 to count-1; set to null whenever
        /// UseMachineFonts is turned off.
        /// </summary>
        SortedDictionary<int, LogFont> m_MachineFonts;

        /// <summary>
        /// Only bitmap fonts are loaded here; device fonts stay off until a table and
        /// UseMachineFonts are both set.
        /// </summary>
        public FontDrawer(DAL dal, int plcId)
        {
            m_FontsList = new SortedDictionary<string, Font>();
            dal.FillListWithFontsFromConnection(ref m_FontsList, plcId);
        }

        public byte[] FontsInfoDlu
        { 
            get 
            {
                return _fontsInfoDlu; 
            }
            // A non-null table is reparsed even while UseMachineFonts is false, but that does not
            // turn device fonts on. An invalid table turns them off, which also replaces the
            // stored table with an empty array.
            set 
            {
                _fontsInfoDlu = value;
                if (_fontsInfoDlu != null)
                {
                    recontructFontsFromFontsInfoDlu();
                }
            }
        }

        public bool UseMachineFonts
        {
            get
            {
                return m_UseMachineFonts;
            }
            // Turning the flag on reparses the current table, and the flag turns straight back off
            // if the table is missing or invalid, as when it is set before FontsInfoDlu. Turning
            // it off discards both the table and the parsed fonts.
            set
            {
                m_UseMachineFonts = value;

                if (m_UseMachineFonts)
                {
                    recontructFontsFromFontsInfoDlu();
                }
                else
                {
                    _fontsInfoDlu = new byte[0];
                    m_MachineFonts = null;
                }
            }
        }

        /// <summary>
        /// Maps each byte to the character with the same code, so 0x41 gives 'A' and 0xE9 gives
        /// 'é'; no code page is applied.
        /// </summary>
        public static string GetStringFromBytes(byte[] textBytes)
        {
            var sb = new StringBuilder();

            for (int i = 0; i < textBytes.Length; i++)
            { 
                sb.Append((char)textBytes[i]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Draws from left/top with no alignment, one character at a time. keypadCursorIndex marks
        /// a character drawn with back and text colours swapped. When no drawn character matched
        /// it, a cursor glyph (char 1) is drawn after the text. A value of -1, or isTransparent,
        /// shows no cursor.
        /// </summary>
        public void DrawText(int left, int top, string text, int fontIndex, int textColorIndex, int backColorIndex, en_TextAlignment textAlignment, int keypadCursorIndex, bool isTransparent)
        {
            if (textAlignment != en_TextAlignment.None)
            {
                drawTextWithAlignment(left, top, text, fontIndex, textColorIndex, backColorIndex, textAlignment, isTransparent);
                return;
            }

            int row = top;
            int col = left;
            bool isCursorDrawn = false;
            // Colour indexes are resolved once; the cursor swap below changes these locals only
            // for its own character.
            Color backColor = DrawingUtils.GetRgbFromColorTable(backColorIndex);
            Color textColor = DrawingUtils.GetRgbFromColorTable(textColorIndex);

            // This test runs after the alignment branch, so aligned text reaches it through the
            // second DrawText call.
            if (usesMachineFont(fontIndex))
            {
                drawTextUsingMachineFonts(left, top, text, fontIndex, textColorIndex, backColorIndex, keypadCursorIndex, isTransparent);
                return;
            }

            Font font;
            try
            {
                // A missing key throws and a null entry is checked next; both cases fall back to
                // font "0".
                font = m_FontsList[fontIndex.ToString()];
            }
            catch
            {
                font = m_FontsList["0"];
            }

            if (font == null)
                font = m_FontsList["0"];

            for (int iTextIndex = 0; iTextIndex < text.Length; iTextIndex++)
            {
                char textChar = text[iTextIndex];
                // '\n' moves down one font height without returning to the left edge, and '\r'
                // returns to the left edge without moving down, so a new line needs both.
                if (textChar == '\n')
                {
                    row += font.FontHeight;
                    continue;
                }
                if (textChar == '\r')
                {
                    col = left;
                    continue;
                }

                var charProperties = font.GetCharProperties(textChar);

                // These saved copies let the cursor colour swap be undone after its character.
                Color firstColor = backColor;
                Color secondColor = textColor;

                // get char image
                if (isTransparent)
                {
                    if (backColor == textColor)
                    {
                        backColor = Color.FromRgb(1 - textColor.R, 1 - textColor.G, 1 - textColor.B);
                    }

                    // The cache key includes the colours, so the same character drawn transparent
                    // and drawn opaque gets separate entries. The first DrawImage call draws by
                    // key alone. When it returns false, the 1-bit glyph is expanded to 32-bit
                    // colour and passed together with the key.
                    int charCrc = getFontCharCrc(font.CRC, (byte)textChar, font.FontHeight, charProperties.CharWidth, Color.Transparent, textColor);
                    if (!Drawer.DrawImage(col, row, charProperties.CharWidth, font.FontHeight, charCrc))
                    {
                        var charImage = DrawingUtils.Convert1BppTo32Bpp(charProperties.CharImageBytes, charProperties.CharWidth, font.FontHeight, Color.Transparent, textColor);
                        Drawer.DrawImage(col, row, charProperties.CharWidth, font.FontHeight, charCrc, charImage);
                    }
                }
                else
                {
                    if (iTextIndex == keypadCursorIndex)
                    {
                        backColor = secondColor;
                        textColor = firstColor;
                        isCursorDrawn = true;
                    }

                    int charCrc = getFontCharCrc(font.CRC, (byte)textChar, font.FontHeight, charProperties.CharWidth, backColor, textColor);
                    if (!Drawer.DrawImage(col, row, charProperties.CharWidth, font.FontHeight, charCrc))
                    {
                        var charImage = DrawingUtils.Convert1BppTo32Bpp(charProperties.CharImageBytes, charProperties.CharWidth, font.FontHeight, backColor, textColor);
                        Drawer.DrawImage(col, row, charProperties.CharWidth, font.FontHeight, charCrc, charImage);
                    }
                }

                if (iTextIndex == keypadCursorIndex)
                {
                    backColor = firstColor;
                    textColor = secondColor;
                }

                // The column advances by each glyph's own width.
                col += charProperties.CharWidth;
            }

            // Trailing cursor: text "12" with keypadCursorIndex 2 draws glyph char 1 right after
            // the '2', at the current row and column.
            if ((keypadCursorIndex > -1) && !isTransparent && !isCursorDrawn)
            {
                var charProperties = font.GetCharProperties((char)1);
                // The image is char 1 with back and text colours swapped, and so is its cache key.
                int charCrc = getFontCharCrc(font.CRC, 1, font.FontHeight, charProperties.CharWidth, textColor, backColor);

                if (!Drawer.DrawImage(col, row, charProperties.CharWidth, font.FontHeight, charCrc))
                {
                    var charImage = DrawingUtils.Convert1BppTo32Bpp(charProperties.CharImageBytes, charProperties.CharWidth, font.FontHeight, textColor, backColor);
                    Drawer.DrawImage(col, row, charProperties.CharWidth, font.FontHeight, charCrc, charImage);
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// Device fonts are used only for indexes beyond the bitmap font list; 255 keeps the
        /// bitmap path unless there are no bitmap fonts (no cache). Drawing and measuring share
        /// this test, so text is measured in the font it is drawn with.
        /// </summary>
        private bool usesMachineFont(int fontIndex)
        {
            // Example with UseMachineFonts on and 5 bitmap fonts: index 3 uses bitmap font "3",
            // and index 7 uses device font 7. Index 255 stays on the bitmap path, where it falls
            // back to font "0".
            return UseMachineFonts && (m_FontsList.Count <= fontIndex) && (fontIndex != 255 || m_FontsList.Count == 0);
        }

        /// <summary>
        /// Builds a 15-byte buffer: the font CRC's 4 bytes, then the character, height and width
        /// each cut to their low 8 bits (a height of 300 is stored as 44), then RGBA of the back
        /// and fore colours scaled from 0..1 to 0..255. The glyph cache key is Utils.crc32 of that
        /// buffer.
        /// </summary>
        private int getFontCharCrc(int fontCrc, byte charVal, int heigth, int width, Color backColor, Color foreColor)
        {
            var iToCalcCrcFrom = new List<byte>(BitConverter.GetBytes(fontCrc));
            iToCalcCrcFrom.Add(charVal);
            iToCalcCrcFrom.Add((byte)heigth);
            iToCalcCrcFrom.Add((byte)width);
            iToCalcCrcFrom.Add((byte)(backColor.R * 255));
            iToCalcCrcFrom.Add((byte)(backColor.G * 255));
            iToCalcCrcFrom.Add((byte)(backColor.B * 255));
            iToCalcCrcFrom.Add((byte)(backColor.A * 255));
            iToCalcCrcFrom.Add((byte)(foreColor.R * 255));
            iToCalcCrcFrom.Add((byte)(foreColor.G * 255));
            iToCalcCrcFrom.Add((byte)(foreColor.B * 255));
            iToCalcCrcFrom.Add((byte)(foreColor.A * 255));

            int crc = (int)Utils.crc32(iToCalcCrcFrom.ToArray());

            // The character is recorded only for a key not seen before; a repeated key keeps its
            // first character.
            if (!_fontCharCrcList.ContainsKey(crc))
            {
                _fontCharCrcList.Add(crc, (char)charVal);
            }

            return crc;
        }

        /// <summary>
        /// Splits only at "\r\n", so a lone '\n' stays inside a line and is handled by DrawText.
        /// Line height comes from the same font choice DrawText makes. Every line is drawn with
        /// keypad cursor -1, so aligned text never shows a cursor.
        /// </summary>
        private void drawTextWithAlignment(int left, int top, string text, int fontIndex, int textColorIndex, int backColorIndex, en_TextAlignment textAlignment, bool isTransparent)
        {
            int lineTop, lineLeft, i, fontHeight;

            string[] strLines = text.Split(new string[] { "\r\n" }, StringSplitOptions.None);

            if (usesMachineFont(fontIndex))
            {
                LogFont font;
                try
                {
                    font = m_MachineFonts[fontIndex];
                }
                catch
                {
                    font = m_MachineFonts[0];
                }

                // Device-font height is scaled by 72/60: a Height of -20 gives 20 / 60 * 72 = 24
                // pixels per line.
                fontHeight = (int)Math.Abs((double)font.Height / 60 * 72);
            }
            else
            {
                Font font;
                try
                {
                    font = m_FontsList[fontIndex.ToString()];
                }
                catch
                {
                    font = m_FontsList["0"];
                }

                if (font == null)
                    font = m_FontsList["0"];

                fontHeight = font.FontHeight;
            }

            // The first line's top depends on the number of lines; each later line moves down by
            // fontHeight.
            lineTop = calculateLineTopPosition(top, strLines.Count(), fontHeight, textAlignment);

            for (i = 0; i < strLines.Count(); i++)
            {
                string line = strLines[i];
                // Each line is measured on its own, so lines of different widths are aligned
                // individually.
                lineLeft = calculateLineLeftPosition(left, line, fontIndex, textAlignment);
                DrawText(lineLeft, lineTop, line, fontIndex, textColorIndex, backColorIndex, en_TextAlignment.None, -1, isTransparent);
                lineTop += fontHeight;
            }
        }

        /// <summary>
        /// Draws in a device font through Drawer.Delegator.DrawTextDel, one character at a time,
        /// advancing the column by the width each call returns. Char 1 becomes a space first, so a
        /// cursor glyph code in the text shows as a blank. '\n' moves down by the height of the
        /// last drawn character, which is 0 before any character has been drawn.
        /// </summary>
        private void drawTextUsingMachineFonts(double left, double top, string text, int fontIndex, int textColorIndex, int backColorIndex, int keypadCursorIndex, bool isTransparent)
        {
            text = text.Replace((char)1, (char)32);

            LogFont font;
            try
            {
                font = m_MachineFonts[fontIndex];
            }
            catch
            {
                font = m_MachineFonts[0];
            }

            text = convertTextFromAnsiiToCharsetEncoding(text, font);
            double row = top;
            double col = left;
            double fontHeight = Math.Abs(font.Height);
            Size strSize = new Size();

            for (int iTextIndex = 0; iTextIndex < text.Length; iTextIndex++)
            {
                string textChar = text.Substring(iTextIndex, 1);
                if (textChar == "\n")
                {
                    row += strSize.Height;
                    continue;
                }
                if (textChar == "\r")
                {
                    col = left;
                    continue;
                }

                // For the cursor character the back colour goes where the text colour normally
                // goes, and the reverse, so it shows inverted.
                if ((keypadCursorIndex == iTextIndex) && !isTransparent)
                {
                    strSize = Drawer.Delegator.DrawTextDel(textChar, (float)col, (float)row, (float)fontHeight, DrawingUtils.GetRgbFromColorTable(backColorIndex), DrawingUtils.GetRgbFromColorTable(textColorIndex));
                }
                else
                {
                    var bkColor = isTransparent ? Color.Transparent : DrawingUtils.GetRgbFromColorTable(backColorIndex);
                    strSize = Drawer.Delegator.DrawTextDel(textChar, (float)col, (float)row, (float)fontHeight, DrawingUtils.GetRgbFromColorTable(textColorIndex), bkColor);
                }

                col += strSize.Width;
            }

            // A cursor at or after the end, such as index 3 for "abc", is drawn as an inverted
            // space after the text.
            if (keypadCursorIndex >= text.Length)
            {
                Drawer.Delegator.DrawTextDel(" ", (float)col, (float)row, (float)fontHeight, DrawingUtils.GetRgbFromColorTable(backColorIndex), DrawingUtils.GetRgbFromColorTable(textColorIndex));
            }
        }
        
        /// <summary>
        /// Encodes the text to code page 1252 bytes and decodes those bytes with the code page for
        /// the font's charset. If that lookup or decoding throws, the bytes are decoded as 1252
        /// again.
        /// </summary>
        private string convertTextFromAnsiiToCharsetEncoding(string text, LogFont font)
        {
            var ansiiEncoding = Portable.Text.Encoding.GetEncoding(1252);

            var bytes = ansiiEncoding.GetBytes(text);
            string retVal = "";

            try
            {
                retVal = Portable.Text.Encoding.GetEncoding(Utils.getCodePageByCharset(font.Charset)).GetString(bytes);
            }
            catch
            {
                retVal = Portable.Text.Encoding.GetEncoding(1252).GetString(bytes);
            }

            return retVal;
        }

        private Size getStringSize(string text, LogFont font)
        {
            // Measures at the absolute font height, the same size drawTextUsingMachineFonts draws
            // with.
            return Drawer.Delegator.GetTextSizeDelItem(text, Math.Abs(font.Height));
        }

        /// <summary>
        /// Validates FontsInfoDlu and parses it into m_MachineFonts. Any failed check (under 4
        /// bytes, no 'F','I' header, or too short for the count in byte 3) sets UseMachineFonts to
        /// false, and its setter then empties the table and drops the parsed fonts. Example: 3
        /// fonts need at least 3 * 60 + 4 = 184 bytes.
        /// </summary>
        void recontructFontsFromFontsInfoDlu()
        {
            if ((FontsInfoDlu == null) || (FontsInfoDlu.Length < 4))
            {
                UseMachineFonts = false;
                return;
            }

            if (!((FontsInfoDlu[0] == Convert.ToByte('F')) && (FontsInfoDlu[1] == Convert.ToByte('I'))))
            {
                UseMachineFonts = false;
                return;
            }

            int numOfFonts = FontsInfoDlu[3];
            if (FontsInfoDlu.Length < (numOfFonts * FONT_STRUCT_LENGTH + 4))
            {
                UseMachineFonts = false;
                return;
            }

            // A new dictionary replaces any previous one, so a reparse never mixes old and new
            // fonts.
            m_MachineFonts = new SortedDictionary<int, LogFont>();
            for (int i = 0; i < numOfFonts; i++)
            {
                LogFont logFont = new LogFont();
                // Record i starts at 4 + 60 * i; for i = 2 that is byte 124, and its face name
                // occupies bytes 152 to 183.
                logFont.Height = BitConverter.ToInt32(FontsInfoDlu, 4 + FONT_STRUCT_LENGTH * i);
                logFont.Width = BitConverter.ToInt32(FontsInfoDlu, 4 + FONT_STRUCT_LENGTH * i + 4);
                logFont.Escapement = BitConverter.ToInt32(FontsInfoDlu, 4 + FONT_STRUCT_LENGTH * i + 8);
                logFont.Orientation = BitConverter.ToInt32(FontsInfoDlu, 4 + FONT_STRUCT_LENGTH * i + 12);
                logFont.Weight = BitConverter.ToInt32(FontsInfoDlu, 4 + FONT_STRUCT_LENGTH * i + 16);
                logFont.Italic = FontsInfoDlu[4 + FONT_STRUCT_LENGTH * i + 20];
                logFont.Underline = FontsInfoDlu[4 + FONT_STRUCT_LENGTH * i + 21];
                logFont.StrikeOut = FontsInfoDlu[4 + FONT_STRUCT_LENGTH * i + 22];
                logFont.Charset = FontsInfoDlu[4 + FONT_STRUCT_LENGTH * i + 23];
                logFont.OutPrecision = FontsInfoDlu[4 + FONT_STRUCT_LENGTH * i + 24];
                logFont.ClipPrecision = FontsInfoDlu[4 + FONT_STRUCT_LENGTH * i + 25];
                logFont.Quality = FontsInfoDlu[4 + FONT_STRUCT_LENGTH * i + 26];
                logFont.PitchAndFamily = FontsInfoDlu[4 + FONT_STRUCT_LENGTH * i + 27];
                logFont.FaceName = new byte[32];

                System.Array.Copy(FontsInfoDlu, 4 + FONT_STRUCT_LENGTH * i + 28, logFont.FaceName, 0, logFont.FaceName.Length);
                m_MachineFonts.Add(i, logFont);
            }
        }

        /// <summary>
        /// Returns the first line's top for a block of numberOfLines lines. Bottom alignments end
        /// the block at top, and centre alignments centre it there using integer division: 3 lines
        /// of 15 pixels give top - 45 for bottom and top - 22 for centre. Up alignments and None
        /// keep top.
        /// </summary>
        int calculateLineTopPosition(int top, int numberOfLines, int fontHeight, en_TextAlignment textAlignment)
        {
            int retVal = top;

            switch (textAlignment)
            {
                case en_TextAlignment.LeftBottom:
                case en_TextAlignment.MiddleBottom:
                case en_TextAlignment.RightBottom:
                    retVal = top - numberOfLines * fontHeight;
                    break;
                case en_TextAlignment.LeftCenter:
                case en_TextAlignment.MiddleCenter:
                case en_TextAlignment.RightCenter:
                    retVal = top - (numberOfLines * fontHeight) / 2;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Shifts the line by its measured width: middle alignments subtract half of it (width 51
        /// gives left - 25), and right alignments subtract all of it. Left alignments and None keep
        /// left.
        /// </summary>
        int calculateLineLeftPosition(int left, string text, int fontIndex, en_TextAlignment textAlignment)
        {
            int retVal = left;
            int lineWidth = CalculateLineLength(text, fontIndex);

            switch (textAlignment)
            {
                case en_TextAlignment.LeftUp:
                case en_TextAlignment.LeftCenter:
                case en_TextAlignment.LeftBottom:
                    break;
                case en_TextAlignment.MiddleUp:
                case en_TextAlignment.MiddleCenter:
                case en_TextAlignment.MiddleBottom:
                    retVal = left - lineWidth / 2;
                    break;
                case en_TextAlignment.RightUp:
                case en_TextAlignment.RightCenter:
                case en_TextAlignment.RightBottom:
                    retVal = left - lineWidth;
                    break;
            }
            return retVal;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Width in pixels of the text with '\r' and '\n' left out. Like DrawText, an unknown
        /// bitmap font index falls back to font "0".
        /// </summary>
        internal int CalculateLineLength(string text, int fontIndex)
        {
            int lineWidth = 0;

            if (usesMachineFont(fontIndex))
            {
                LogFont font;
                try
                {
                    font = m_MachineFonts[fontIndex];
                }
                catch
                {
                    font = m_MachineFonts[0];
                }

                // Device fonts measure the whole string, control characters included, through
                // Drawer.Delegator at the absolute font height.
                return (int)getStringSize(text, font).Width;
            }

            Font fnt;
            if (!m_FontsList.TryGetValue(fontIndex.ToString(), out fnt))
                fnt = m_FontsList["0"];

            for (int iTextIndex = 0; iTextIndex < text.Length; iTextIndex++)
            {
                char textChar = text[iTextIndex];
                if (textChar == '\n')
                    continue;
                if (textChar == '\r')
                    continue;

                var charProperties = fnt.GetCharProperties(textChar);
                lineWidth += charProperties.CharWidth;
            }

            return lineWidth;
        }

        /// <summary>
        /// Returns the rectangle a single line of bitmap-font text occupies inside
        /// boundingRectangle, with width from CalculateLineLength and height from the font.
        /// Example: X 10, Right 110 and a 40-pixel line with MiddleUp give X = (110 + 10 - 40) / 2
        /// = 40. Y 20, Bottom 60 and height 16 with a centre alignment give Y = 32. None and any
        /// other value take the default, which places the text as MiddleBottom does.
        /// </summary>
        internal Rectangle CalculateTextPosition(Rectangle boundingRectangle, en_TextAlignment textAlignment, string text, int fontIndex)
        {
            double fontWidth = 0;
            double fontHeight = 0;
            Rectangle retVal = new Rectangle();

            if (UseMachineFonts && (m_FontsList.Count <= fontIndex) && (fontIndex != 255))
            {
                LogFont font;
                try
                {
                    font = m_MachineFonts[fontIndex];
                }
                catch
                {
                    font = m_MachineFonts[0];
                }
            }
            else
            {
                Font font;
                try
                {
                    font = m_FontsList[fontIndex.ToString()];
                }
                catch
                {
                    font = m_FontsList["0"];
                }

                if (font == null)
                    font = m_FontsList["0"];

                fontWidth = CalculateLineLength(text, fontIndex);
                fontHeight = font.FontHeight;
            }

            retVal.Width = fontWidth;
            retVal.Height = fontHeight;

            switch (textAlignment)
            {
                case en_TextAlignment.LeftUp:
                    retVal.X = boundingRectangle.X;
                    retVal.Y = boundingRectangle.Y;
                    break;
                case en_TextAlignment.LeftCenter:
                    retVal.X = boundingRectangle.X;
                    retVal.Y = (boundingRectangle.Bottom + boundingRectangle.Y - fontHeight) / 2;
                    break;
                case en_TextAlignment.LeftBottom:
                    retVal.X = boundingRectangle.X;
                    retVal.Y = boundingRectangle.Bottom - fontHeight;
                    break;
                case en_TextAlignment.MiddleUp:
                    retVal.X = (boundingRectangle.Right + boundingRectangle.X - fontWidth) / 2;
                    retVal.Y = boundingRectangle.Y;
                    break;
                case en_TextAlignment.MiddleCenter:
                    retVal.X = (boundingRectangle.Right + boundingRectangle.X - fontWidth) / 2;
                    retVal.Y = (boundingRectangle.Bottom + boundingRectangle.Y - fontHeight) / 2;
                    break;
                case en_TextAlignment.MiddleBottom:
                    retVal.X = (boundingRectangle.Right + boundingRectangle.X - fontWidth) / 2;
                    retVal.Y = boundingRectangle.Bottom - fontHeight;
                    break;
                case en_TextAlignment.RightUp:
                    retVal.X = boundingRectangle.Right - fontWidth;
                    retVal.Y = boundingRectangle.Y;
                    break;
                case en_TextAlignment.RightCenter:
                    retVal.X = boundingRectangle.Right - fontWidth;
                    retVal.Y = (boundingRectangle.Bottom + boundingRectangle.Y - fontHeight) / 2;
                    break;
                case en_TextAlignment.RightBottom:
                    retVal.X = boundingRectangle.Right - fontWidth;
                    retVal.Y = boundingRectangle.Bottom - fontHeight;
                    break;
                default:
                    retVal.X = (boundingRectangle.Right + boundingRectangle.X - fontWidth) / 2;
                    retVal.Y = boundingRectangle.Bottom - fontHeight;
                    break;
            }

            return retVal;
        }

        #endregion
    }
}
