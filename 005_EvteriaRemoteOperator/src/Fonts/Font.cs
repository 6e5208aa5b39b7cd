/*
 * Reads character glyphs out of a raw font. FontHeader holds the font height at byte 2, the file
 * offset where bitmap data starts at byte 12, and an 8-byte entry per character code starting at
 * byte 4; FontBitmaps holds the glyph data itself. GetCharProperties finds a character's entry,
 * copies its glyph words out of FontBitmaps and pads each row so that rows fill whole 32-bit
 * units. A character whose entry has size zero is drawn with the '*' entry instead.
 */
using System;

namespace Evteria.RemoteOperator.Fonts {
    internal class Font {
        public byte[] FontHeader {
            set;
            get;
        }

        public byte[] FontBitmaps {
            set;
            get;
        }

        public int CRC {
            set;
            get;
        }

        public int Id {
           set;
           get;
        }

        public int FontHeight {
            get {
                return BitConverter.ToUInt16(this.FontHeader, FONT_HEIGHT_INDEX);
            }
        }

        const int FONT_HEIGHT_INDEX = 2;
        const int HEADER_PREFIX_SIZE = 4;
        const int CHAR_HEADER_LENGTH = 8;

        public struct CharProperties 
        {
            public int CharWidth;
            public byte[] CharImageBytes;
        }


        /// <summary>
        /// The entry for code c starts at byte 4 + 8*c: bytes 0-3 give the glyph's file offset,
        /// bytes 4-5 its size in 16-bit words, and bytes 6-7 its width in pixels. For 'A' (65) the
        /// entry starts at byte 524.
        /// </summary>
        public CharProperties GetCharProperties(char singleChar)
        {
            int charSizeInWords;
            int charWidth;

            CharProperties charProperties = new CharProperties();

            int bitmapDataStart = BitConverter.ToInt32(this.FontHeader, 12); // 12  is Constant index of bitmap data start in Font header 

            int charIndex = Convert.ToInt32(singleChar);

            int headerCharIndex = HEADER_PREFIX_SIZE + (CHAR_HEADER_LENGTH * charIndex);

            charWidth = BitConverter.ToUInt16(FontHeader, headerCharIndex + 6);

            charSizeInWords = BitConverter.ToUInt16(FontHeader, headerCharIndex + 4);

            if (charSizeInWords > 0)
            {
                int charIndexOffsetInFontFile = BitConverter.ToInt32(FontHeader, headerCharIndex);

                charProperties.CharImageBytes = new byte[charSizeInWords * 2];
                // Subtracting bitmapDataStart turns the file offset into an index into
                // FontBitmaps, which begins at the bitmap data.
                Array.Copy(this.FontBitmaps,
                          charIndexOffsetInFontFile - bitmapDataStart,
                          charProperties.CharImageBytes, 0, charProperties.CharImageBytes.Length);

                charProperties.CharImageBytes = paddBytesFor32BitLineAlignment(charProperties.CharImageBytes,
                                                                               charWidth, FontHeight);

                charProperties.CharWidth = charWidth;
            }
            else
            {
                // index of '*' character (0x2A)
                headerCharIndex = HEADER_PREFIX_SIZE + (CHAR_HEADER_LENGTH * 42);

                charWidth = BitConverter.ToUInt16(FontHeader, headerCharIndex + 6);
                charSizeInWords = BitConverter.ToUInt16(FontHeader, headerCharIndex + 4);
                int charIndexOffsetInFontFile = BitConverter.ToInt32(FontHeader, headerCharIndex);

                charProperties.CharImageBytes = new byte[charSizeInWords * 2];
                Array.Copy(this.FontBitmaps,
                          charIndexOffsetInFontFile - bitmapDataStart,
                          charProperties.CharImageBytes, 0, charProperties.CharImageBytes.Length);

                charProperties.CharImageBytes = paddBytesFor32BitLineAlignment(charProperties.CharImageBytes,
                                                                               charWidth, FontHeight);

                charProperties.CharWidth = charWidth;
                  
            }

            return charProperties;
        }

        /// <summary>
        /// Rows arrive as whole 16-bit words, and imageHeight is the font height. Width 10 gives
        /// one word per row, an odd count, so each 2-byte row is copied into a 4-byte row followed
        /// by two zero bytes. Width 20 gives two words, so the input is returned unchanged.
        /// </summary>
        private byte[] paddBytesFor32BitLineAlignment(byte[] imageBytes, int imageWidth, int imageHeight)
        {
            int imageBytesWidth = ((imageWidth + 15) / 16);

            if (imageBytesWidth % 2 == 0)
            {
                return imageBytes;
            }

            int newImageRawLength = (imageBytesWidth + (imageBytesWidth % 2)) * 2;

            byte[] newImageBytes = new byte[newImageRawLength  * imageHeight];
                
            for (int i = 0; i <= imageHeight - 1; i++)
            {
                // each raw must be aligned to 32 bit
                Array.Copy(imageBytes, i * imageBytesWidth * 2, newImageBytes, i * newImageRawLength, imageBytesWidth * 2);
            }

            return newImageBytes;
        }
    }
}
