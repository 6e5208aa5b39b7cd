using System;
using System.Globalization;
using System.IO.Hashing;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator
{
    /// <summary>
    /// Helpers shared by the presenter and the entities: the controller's codes, the records it
    /// sends, the reads of its memory and the conversions of what it holds.
    /// </summary>
    public static partial class Utils
    {
        #region Enums

        public enum en_MouseEvent
        {
            None = 0,
            MouseDown,
            MouseUp,
            MouseMove
        }

        internal enum en_PresenterType
        {
            GraphicColorVisionPresenter
        }

        /// <summary>
        /// Element type codes, byte 2 of an element's table. The NoAction_ variants carry an
        /// extended header in their data (a length at data byte 3, cut out before drawing).
        /// </summary>
        internal enum en_ObjectsType
        {
            BinaryText = 1,
            BinaryImage = 2,
            Button = 3,
            Line = 4,
            Rectangle = 5,
            Ellipse = 6,
            RoundRect = 7,
            ListOfText = 8,
            RangeOfText = 9,
            Numeric = 10,
            Ascii = 11,
            NumericRange = 12,
            BarGraph = 13,
            Timer = 14,
            RTClock = 15,
            UTCTime = 16,
            TaskCounter = 17,
            Stopwatch = 18,
            LEDGraph = 19,
            ListOfImagesByPointer = 20,
            Text = 21,
            NoAction_Numeric = 22,
            NoAction_Ascii = 23,
            NoAction_Text = 24,
            NoAction_NumRange = 25,
            NoAction_RTC = 26,
            NoAction_Timer = 27,
            NoAction_UTC = 28,
            NoAction_StopW = 29,
            NoAction_Counter = 30,
            Image = 31,
            ListOfImagesByRange = 32,
            TankGraph = 33,
            ThermometerGraph = 34,
            SDMemoryBrowser = 35,
            Meter = 36,
            Trend = 37,
            PasswordString = 38,
            ListOfMeters = 39
        }

        /// <summary>
        /// Element type codes of the variants whose data starts with an extended header.
        /// </summary>
        internal enum en_VisionObjects
        {
            Numeric_Ext = (int)en_ObjectsType.NoAction_Numeric,
            NumericRange_Ext = (int)en_ObjectsType.NoAction_NumRange
        }

        /// <summary>
        /// Operand type codes as the controller writes them: byte 54 of an element's table and
        /// byte 0 of an operand struct (see GetOperandStructValue, where 0 means no operand and
        /// Constant a number). TOUCH is the touch shape code of table byte 4; DW_TEXTPTR is the
        /// element type code of the stopwatch variant whose data starts with a text header.
        /// </summary>
        internal enum en_OperandTypes
        {
            MemoryInt = 1,
            MemoryLong = 2,
            DW = 3,
            MemoryFloat = 4,
            SystemInt = 5,
            SystemLong = 6,
            SystemDW = 7,
            TOUCH = 8,
            FastInt = 9,
            FastLong = 10,
            FastDW = 11,
            Constant = 12,
            DW_TEXTPTR = (int)en_ObjectsType.NoAction_StopW
        }

        internal enum en_TouchActivityTypes
        {
            Activated = 1
        }

        #endregion

        /// <summary>
        /// Names in the model list and the model files (resource RemoteAccessResource), and the
        /// keys of the cache CRCs.
        /// </summary>
        internal static class XmlElements
        {
            public const string PlcConfigRootElement = "PLCConfig";
            public const string PlcConfigPresenterName = "PresenterName";
            public const string PlcModelsPLCElement = "PLC";
            public const string PlcModelAttribute = "Model";
            public const string PlcModelsXmlFileName = "XmlFileName";
            public const string CacheFontsCrcAttribute = "FontsCRC";
            public const string CacheImagesCrcAttribute = "ImagesCRC";
        }

        #region Conversions

        /// <summary>
        /// One byte per character, cut at the first NUL.
        /// </summary>
        internal static string GetTextFromByteArray(byte[] textBytes)
        {
            string text = FontDrawer.GetStringFromBytes(textBytes);
            int nul = text.IndexOf('\0');
            return nul < 0 ? text : text.Substring(0, nul);
        }

        /// <summary>
        /// Hex digits of the value in the width of its operand: 16 bits for the Int types (-1
        /// gives "FFFF"), 32 bits for the others. No leading zeros.
        /// </summary>
        internal static string ConvertNumericToHex(long value, en_OperandTypes operandType)
        {
            return isInt16(operandType) ? ((ushort)value).ToString("X") : ((uint)value).ToString("X");
        }

        /// <summary>
        /// Binary digits, in the same widths as ConvertNumericToHex.
        /// </summary>
        internal static string ConvertNumericToBinary(long value, en_OperandTypes operandType)
        {
            return isInt16(operandType) ? Convert.ToString((ushort)value, 2) : Convert.ToString((long)(uint)value, 2);
        }

        /// <summary>
        /// The low 32 bits read as an IEEE single, written with a '.' decimal point.
        /// </summary>
        internal static string ConvertNumericToFloat(long value)
        {
            return BitConverter.Int32BitsToSingle((int)value).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Scales value from [inMin, inMax] to [outMin, outMax] in 64-bit arithmetic, truncating;
        /// an empty input range gives outMin.
        /// </summary>
        internal static long GetLinearizedValue(int value, int inMin, int inMax, int outMin, int outMax)
        {
            return linearize(value, inMin, inMax, outMin, outMax);
        }

        internal static long GetLinearizedValueUnsigned(uint value, uint inMin, uint inMax, uint outMin, uint outMax)
        {
            return linearize(value, inMin, inMax, outMin, outMax);
        }

        private static long linearize(long x, long x1, long x2, long y1, long y2)
        {
            if (x2 == x1)
                return y1;
            return (x - x1) * (y2 - y1) / (x2 - x1) + y1;
        }

        private static bool isInt16(en_OperandTypes operandType)
        {
            return operandType == en_OperandTypes.MemoryInt || operandType == en_OperandTypes.SystemInt || operandType == en_OperandTypes.FastInt;
        }

        /// <summary>
        /// "a.b" or "a.b.c" on the scale of GetPlsOsVersion: (a * 1000 + b) * 100 + c.
        /// </summary>
        internal static int GetOsVersionFromString(string version)
        {
            string[] parts = version.Split('.');
            int result = (Convert.ToInt32(parts[0]) * 1000 + Convert.ToInt32(parts[1])) * 100;
            if (parts.Length > 2)
                result += Convert.ToInt32(parts[2]);
            return result;
        }

        /// <summary>
        /// Code page of a font's character set byte (the LOGFONT charset); 1252 for any other.
        /// </summary>
        internal static int getCodePageByCharset(byte charset)
        {
            switch (charset)
            {
                case 128: return 932;
                case 129: return 949;
                case 134: return 936;
                case 136: return 950;
                case 161: return 1253;
                case 162: return 1254;
                case 163: return 1258;
                case 177: return 1255;
                case 178: return 1256;
                case 186: return 1257;
                case 204: return 1251;
                case 222: return 874;
                case 238: return 1250;
                default: return 1252;
            }
        }

        #endregion

        #region Checksums and images

        /// <summary>
        /// CRC-32 (IEEE 802.3, as in zip), the CRC the controller stores for fonts and images.
        /// </summary>
        internal static int CalcCrc(byte[] data)
        {
            return (int)crc32(data);
        }

        internal static uint crc32(byte[] data)
        {
            return Crc32.HashToUInt32(data);
        }

        /// <summary>
        /// Run-length code of 8-bit images: pairs of [count byte][value byte], each giving count
        /// copies of value.
        /// </summary>
        internal static byte[] UnCompressDataRlc(byte[] data)
        {
            var result = new System.Collections.Generic.List<byte>();
            for (int i = 0; i + 1 < data.Length; i += 2)
            {
                for (int n = 0; n < data[i]; n++)
                    result.Add(data[i + 1]);
            }
            return result.ToArray();
        }

        /// <summary>
        /// Run-length code of 16-bit images: pairs of [count u16 LE][pixel u16 LE], each giving
        /// count copies of the pixel (written little endian).
        /// </summary>
        internal static byte[] UnCompressDataRlcFor16Bpp(byte[] data)
        {
            var result = new System.Collections.Generic.List<byte>();
            for (int i = 0; i + 3 < data.Length; i += 4)
            {
                int count = BitConverter.ToUInt16(data, i);
                for (int n = 0; n < count; n++)
                {
                    result.Add(data[i + 2]);
                    result.Add(data[i + 3]);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// CRC of the 16bpp copy of a system image, from the CRC of its 8bpp copy; 0 when unknown.
        /// </summary>
        internal static int ConvertImage16bppCRC(int imageCrc)
	    {
	        switch (imageCrc)
	        {
                case 277698850:
	                return 1865415640;
                case -576873733:
	                return 493984774;
                case 92718333:
	                return -742617261;
                case -755000326:
	                return 1629908944;
                case -2107517213:
	                return 1939019417;
                case -639478981:
	                return -1315790193;
                case -687547828:
	                return -6731556;
                case -314660852:
	                return 872124036;
                case -536378542:
	                return -805027431;
                case 171572859:
	                return -956282733;
                case -1515080940:
	                return -1690298473;
                case 1244103312:
	                return 361066088;
                case 1348084616:
	                return -1737243683;
                case 640005614:
	                return 363411532;
                case 779118936:
	                return 2014349727;
                case 2104719582:
	                return -1935429268;
                case 646256236:
	                return 646256236;
                case 2055305425:
	                return 1860792781;
                case 1517961004:
	                return -1536202465;
                case 1141083806:
	                return -1711784668;
                case 1307397392:
	                return -1470141137;
                case 1586124250:
	                return 1407690247;
                case 378234250:
	                return -905998949;
            }
	        return 0;
	    }

        #endregion
    }
}
