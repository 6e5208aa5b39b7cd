using System;
using System.Collections.Generic;

namespace Evteria.RemoteOperator
{
    /// <summary>
    /// Records the controller sends, each read from a byte array at fixed offsets. Multi-byte
    /// fields are little endian; GetSize is the record's length in bytes.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// Start of every reply to the Func.REFRESH_ALARM_* commands, 4 bytes: [0] byType, the
        /// screen the data is for (11 group list, 12 alarm list, 13 details, 14 history);
        /// [1] byNumOfItems, the records that follow back to back; [2] byScreenData, the button
        /// flags of the screen (bits 0-5); [3] unused.
        /// </summary>
        internal class AlarmDataHeader
        {
            public byte byType;
            public byte byNumOfItems;
            public byte byScreenData;

            public AlarmDataHeader(byte[] data)
            {
                byType = data[0];
                byNumOfItems = data[1];
                byScreenData = data[2];
            }

            public static int GetSize() { return 4; }
        }

        /// <summary>
        /// Group list row, 8 bytes: [0] byID, [1] byIsCritic, [2] byRstBtn, [3] unused,
        /// [4-5] iCount, [6-7] iStrID (string ID of the group name).
        /// </summary>
        internal class AlarmGroupRecord
        {
            public byte byID;
            public byte byIsCritic;
            public byte byRstBtn;
            public short iCount;
            public short iStrID;

            public AlarmGroupRecord(byte[] data)
            {
                byID = data[0];
                byIsCritic = data[1];
                byRstBtn = data[2];
                iCount = BitConverter.ToInt16(data, 4);
                iStrID = BitConverter.ToInt16(data, 6);
            }

            public static int GetSize() { return 8; }
        }

        /// <summary>
        /// Alarm list row, 18 bytes: [0-1] iID, [2-3] iStrID, [4] byGroupID, [5] byPriority,
        /// [6] byAckStatus, [7] byColorFore, [8] byColorBack, [9] bySpare01 (non-zero: active),
        /// [10-17] byTimeOn (a time stamp, see AlarmDetails).
        /// </summary>
        internal class AlarmRecord
        {
            public short iID;
            public short iStrID;
            public byte byGroupID;
            public byte byPriority;
            public byte byAckStatus;
            public byte byColorFore;
            public byte byColorBack;
            public byte bySpare01;
            public byte[] byTimeOn;

            public AlarmRecord(byte[] data)
            {
                iID = BitConverter.ToInt16(data, 0);
                iStrID = BitConverter.ToInt16(data, 2);
                byGroupID = data[4];
                byPriority = data[5];
                byAckStatus = data[6];
                byColorFore = data[7];
                byColorBack = data[8];
                bySpare01 = data[9];
                byTimeOn = copy(data, 10, 8);
            }

            public static int GetSize() { return 18; }
        }

        /// <summary>
        /// Alarm details, 22 bytes: [0-1] iAlarmID, [2-3] iAlarmStrID, [4-5] iGroupStrID,
        /// [6-7] iInfoStrID (-1: none), [8-9] iCount, [10] byGroupID, [11] byPriority,
        /// [12] byActive, [13] byBitmap, [14-21] byDateTime. A time stamp is 8 bytes, each a
        /// two-digit BCD number (0x59 is 59): seconds, minutes, hours, day of week, day, month,
        /// year (two digits), unused.
        /// </summary>
        internal class AlarmDetails
        {
            public short iAlarmID;
            public short iAlarmStrID;
            public short iGroupStrID;
            public short iInfoStrID;
            public short iCount;
            public byte byGroupID;
            public byte byPriority;
            public byte byActive;
            public byte byBitmap;
            public byte[] byDateTime;

            public AlarmDetails(byte[] data)
            {
                iAlarmID = BitConverter.ToInt16(data, 0);
                iAlarmStrID = BitConverter.ToInt16(data, 2);
                iGroupStrID = BitConverter.ToInt16(data, 4);
                iInfoStrID = BitConverter.ToInt16(data, 6);
                iCount = BitConverter.ToInt16(data, 8);
                byGroupID = data[10];
                byPriority = data[11];
                byActive = data[12];
                byBitmap = data[13];
                byDateTime = copy(data, 14, 8);
            }

            public static int GetSize() { return 22; }
        }

        /// <summary>
        /// Alarm history entry, 40 bytes: [0-1] iAlarmID, [2-3] iAlarmNameStrID,
        /// [4-5] iGrpNameStrID, [6] byGroupID, [7] byPriority, then four time stamps (see
        /// AlarmDetails): [8-15] byDateTimeON, [16-23] byDateTimeOFF, [24-31] byDateTimeACK,
        /// [32-39] byDateTimeRST; a stamp whose first two bytes are zero has not happened.
        /// </summary>
        internal class AlarmHistoryRecord
        {
            public short iAlarmID;
            public short iAlarmNameStrID;
            public short iGrpNameStrID;
            public byte byGroupID;
            public byte byPriority;
            public byte[] byDateTimeON;
            public byte[] byDateTimeOFF;
            public byte[] byDateTimeACK;
            public byte[] byDateTimeRST;

            public AlarmHistoryRecord(byte[] data)
            {
                iAlarmID = BitConverter.ToInt16(data, 0);
                iAlarmNameStrID = BitConverter.ToInt16(data, 2);
                iGrpNameStrID = BitConverter.ToInt16(data, 4);
                byGroupID = data[6];
                byPriority = data[7];
                byDateTimeON = copy(data, 8, 8);
                byDateTimeOFF = copy(data, 16, 8);
                byDateTimeACK = copy(data, 24, 8);
                byDateTimeRST = copy(data, 32, 8);
            }

            public static int GetSize() { return 40; }
        }

        /// <summary>
        /// The alarms DLU (its GUID is the int32 at offset 8 of DLU 13), at least 77 bytes:
        /// [0-75] tADS, 38 int16 string IDs in the order the fields are declared below
        /// (iSSAlarmFirstDisplayReset at 0, iSSAlarmFirstDisplayDetails at 2, ...,
        /// iHistDispRstTimeStrID at 74); [76] tAGP.byDateFormat (4 DD/MM, 5 MM/DD, 6 DD/MM/YY,
        /// 7 MM/DD/YY).
        /// </summary>
        internal class MainDluInfoData
        {
            public AlarmDisplayStrings tADS;
            public AlarmGeneralParameters tAGP;

            public MainDluInfoData(byte[] alarmsDlu)
            {
                tADS = new AlarmDisplayStrings(alarmsDlu);
                tAGP = new AlarmGeneralParameters { byDateFormat = alarmsDlu[76] };
            }
        }

        /// <summary>
        /// String IDs of the alarm screens' captions.
        /// </summary>
        internal class AlarmDisplayStrings
        {
            public short iSSAlarmFirstDisplayReset, iSSAlarmFirstDisplayDetails, iSSAlarmFirstDisplayTitle, iSSAlarmFirstDisplayID,
                iSSAlarmFirstDisplayRes, iSSAlarmFirstDisplayCount, iSSAlarmFirstDisplayGroupName, iSSAlarmFirstDisplayRefresh,
                iSSAlarmFirstDisplayBackward, iSSAlarmFirstDisplayForeward;
            public short iSSAlarmSecActiveAlarms;
            public short iSSAlarmSecDisplayID, iSSAlarmSecDisplayAlarmName, iSSAlarmSecDisplayTimeOn, iSSAlarmSecDisplayDetails,
                iSSAlarmSecDisplayAck, iSSAlarmSecDisplayGroupID;
            public short iSSAlarmThirdDisplayDate, iSSAlarmThirdDisplayActive, iSSAlarmThirdDisplayPriority, iSSAlarmThirdDisplayAlarm,
                iSSAlarmThirdDisplayGroup, iSSAlarmThirdDisplayID, iSSAlarmThirdDisplayCount, iSSAlarmThirdDisplayAck;
            public short iSSEsc, iAckYesStrID, iAckNoStrID;
            public short iPriorityLowStrID, iPriorityMedStrID, iPriorityHiStrID, iPriorityCriStrID;
            public short iHistDispTitleStrID, iHistDispTrgRiseStrID, iHistDispDurationStrID, iHistDispTrgFallStrID,
                iHistDispAckTimeStrID, iHistDispRstTimeStrID;

            public AlarmDisplayStrings(byte[] data)
            {
                int at = 0;
                Func<short> next = () => { short value = BitConverter.ToInt16(data, at); at += 2; return value; };
                iSSAlarmFirstDisplayReset = next(); iSSAlarmFirstDisplayDetails = next(); iSSAlarmFirstDisplayTitle = next();
                iSSAlarmFirstDisplayID = next(); iSSAlarmFirstDisplayRes = next(); iSSAlarmFirstDisplayCount = next();
                iSSAlarmFirstDisplayGroupName = next(); iSSAlarmFirstDisplayRefresh = next(); iSSAlarmFirstDisplayBackward = next();
                iSSAlarmFirstDisplayForeward = next();
                iSSAlarmSecActiveAlarms = next();
                iSSAlarmSecDisplayID = next(); iSSAlarmSecDisplayAlarmName = next(); iSSAlarmSecDisplayTimeOn = next();
                iSSAlarmSecDisplayDetails = next(); iSSAlarmSecDisplayAck = next(); iSSAlarmSecDisplayGroupID = next();
                iSSAlarmThirdDisplayDate = next(); iSSAlarmThirdDisplayActive = next(); iSSAlarmThirdDisplayPriority = next();
                iSSAlarmThirdDisplayAlarm = next(); iSSAlarmThirdDisplayGroup = next(); iSSAlarmThirdDisplayID = next();
                iSSAlarmThirdDisplayCount = next(); iSSAlarmThirdDisplayAck = next();
                iSSEsc = next(); iAckYesStrID = next(); iAckNoStrID = next();
                iPriorityLowStrID = next(); iPriorityMedStrID = next(); iPriorityHiStrID = next(); iPriorityCriStrID = next();
                iHistDispTitleStrID = next(); iHistDispTrgRiseStrID = next(); iHistDispDurationStrID = next();
                iHistDispTrgFallStrID = next(); iHistDispAckTimeStrID = next(); iHistDispRstTimeStrID = next();
            }
        }

        internal class AlarmGeneralParameters
        {
            public byte byDateFormat;
        }

        /// <summary>
        /// Header of the image table in flash, 16 bytes: [0] 'I', [1] 'T', [2-3] unused,
        /// [4-7] Crc (-1: no table), [8-11] Checksum, [12-15] NumImages. The table's
        /// ImageHeader records follow it. Checksum is the sum of the header (with bytes 8-11 taken
        /// as zero) and all image headers read as int16 words, keeping the low 24 bits.
        /// </summary>
        internal class ImageLibraryHeader
        {
            public byte byte_I;
            public byte byte_T;
            public int Crc;
            public int Checksum;
            public int NumImages;

            public ImageLibraryHeader(byte[] data)
            {
                byte_I = data[0];
                byte_T = data[1];
                Crc = BitConverter.ToInt32(data, 4);
                Checksum = BitConverter.ToInt32(data, 8);
                NumImages = BitConverter.ToInt32(data, 12);
            }

            public static int GetSize() { return 16; }
        }

        /// <summary>
        /// One image of the flash table, 24 bytes: [0-3] Crc (CalcCrc of the unpacked pixels,
        /// optionally preceded by Dx and Dy as UTF-16 text), [4-7] ImgAddrInFlash,
        /// [8-11] NumOfBytesInFlash, [12-15] ImgLengthInWords (unpacked size / 2), [16-17] Dx,
        /// [18-19] Dy, [20] CompressionType (1: run-length, see UnCompressDataRlc), [21] ImageType
        /// (16: 16 bits a pixel), [22-23] unused.
        /// </summary>
        internal class ImageHeader
        {
            public int Crc;
            public int ImgAddrInFlash;
            public int NumOfBytesInFlash;
            public int ImgLengthInWords;
            public ushort Dx;
            public ushort Dy;
            public int CompressionType;
            public int ImageType;

            public ImageHeader(byte[] data)
            {
                Crc = BitConverter.ToInt32(data, 0);
                ImgAddrInFlash = BitConverter.ToInt32(data, 4);
                NumOfBytesInFlash = BitConverter.ToInt32(data, 8);
                ImgLengthInWords = BitConverter.ToInt32(data, 12);
                Dx = BitConverter.ToUInt16(data, 16);
                Dy = BitConverter.ToUInt16(data, 18);
                CompressionType = data[20];
                ImageType = data[21];
            }

            public static int GetSize() { return 24; }
        }

        /// <summary>
        /// One memory read: Length bytes at Address. A class, so MultiMemoryRead fills
        /// ResultBuffer in the same object the caller keeps in its other lists.
        /// </summary>
        internal class MultiReadStruct
        {
            public int Address;
            public ushort Length;
            public byte[] ResultBuffer;
        }

        /// <summary>
        /// The reads of one element, with the element's address and length.
        /// </summary>
        internal class ColorVisionEntityMultiReadRequestsContainer
        {
            public int Address;
            public ushort Length;
            public List<MultiReadStruct> Requests;
        }

        private static byte[] copy(byte[] data, int offset, int length)
        {
            byte[] part = new byte[length];
            Array.Copy(data, offset, part, 0, length);
            return part;
        }
    }
}
