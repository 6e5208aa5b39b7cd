/*
 * Draws a date-and-time display element from a binary record: Draw splits the record into a
 * 90-byte object table and the trailing object data, trims a header from the data for one table
 * variant, then hands both to redraw. redraw chooses pen and text colours from the element's
 * active state, paints the background rectangle, turns a stored seconds count into a DateTime
 * counted from 1900-01-01, and draws the formatted date and time with the page's font drawer.
 */
using System;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class UTC : ColorVisionEntity
    {
        public override void Draw()
        {
            // Bytes 0..89 are the object table; everything after byte 90 is the object data, so a
            // record shorter than 90 bytes makes the second array size negative.
            var objectTable = new byte[90];
            var objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);
            // When table byte 2 is 28, the data holds a variable-length block whose length is in
            // data byte 3. That block and fixed header bytes are dropped, and the rest is shifted
            // to start at index 2. Example: len 5 and 40 data bytes give a 21-byte buffer, and
            // bytes 21..39 are copied into buff[2..20].
            if (objectTable[2] == 28)
            {
                var len = objectData[3];
                var buff = new byte[objectData.Length - 12 - 2 - len];
                Array.Copy(objectData, 16 + len, buff, 2, buff.Length - 2);
                objectData = buff;
            }
            redraw(objectTable, objectData);
        }

        void redraw(byte[] objectTable, byte[] objectData)
        {
            int nPenColor = objectTable[48];
            int nPenColorHigh = objectTable[70];
            int nTextColorHigh = objectTable[74];
            // The operand type chooses how the four bytes at table offset 58 are read. DW kinds
            // are read unsigned and the rest signed.
            var nOperandType = (Utils.en_OperandTypes)objectTable[54];
            short nMarkingByte = BitConverter.ToInt16(objectTable, 16);
            long nTimeSpan;
            switch (nOperandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    nTimeSpan = BitConverter.ToUInt32(objectTable, 58);
                    break;
                default:
                    nTimeSpan = BitConverter.ToInt32(objectTable, 58);
                    break;
            }
            // -1 means no state colour was chosen, so the text colour later falls back to data
            // byte 4.
            int nTextColor = -1;
            int nObjectSubType = objectTable[4];
            int nLeft, nTop;
            int nWidth = BitConverter.ToUInt16(objectTable, 40);
            int nHeight = BitConverter.ToUInt16(objectTable, 42);
            int nDisplayStart = BitConverter.ToInt32(objectTable, 44);
            var rectAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            var rectState = (DrawingUtils.en_ButtonState)objectTable[51];
            DrawingUtils.GetPositionFromDisplayAddress(nDisplayStart, out nLeft, out nTop, ParentPageEntity.Width);

            // A touched element of subtype 8 switches ActiveElementOperands to TouchColor, so the
            // touch-state colours from table bytes 70 and 74 are used.
            if ((TouchStatus == 1) && (nObjectSubType == 8))
            {
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    {
                        nPenColor = ParentPageEntity.DisableModeColorAsIndex;
                        nTextColor = ParentPageEntity.DisableModeTextColorAsIndex;
                        break;
                    }
                case en_ActiveElementOperands.Marking:
                    {
                        nPenColor = ParentPageEntity.MarkingViewColorAsIndex;
                        nTextColor = ParentPageEntity.MarkingViewTextColorAsIndex;
                        break;
                    }
                case en_ActiveElementOperands.Focus:
                    {
                        nPenColor = ParentPageEntity.FocusColorAsIndex;
                        nTextColor = ParentPageEntity.FocusTextColorAsIndex;
                        break;
                    }
                case en_ActiveElementOperands.TouchColor:
                    {
                        nPenColor = nPenColorHigh;
                        nTextColor = nTextColorHigh;
                        break;
                    }
                case en_ActiveElementOperands.Hide:
                    {
                        // A hidden element only has its area filled with the page background, and
                        // no text is drawn.
                        DrawingUtils.DrawFlatRectangle(nLeft, nTop, nWidth, nHeight, ParentPageEntity.BackColor);
                        return;
                    }
            }

            if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)
            {
                // In gradient mode the pen colour index is cast straight to a gradient pivot
                // colour.
                DrawingUtils.DrawRectangleWithGradientEdges(nLeft, nTop, nWidth, nHeight, (DrawingUtils.en_GradientPivotColors)nPenColor, rectState);
            }
            else
            {
                DrawingUtils.DrawFlatRectangle(nLeft, nTop, nWidth, nHeight, nPenColor);
            }


            int nFontIndex = objectData[2];

            string sTextToDraw = "";

            if (nTextColor == -1)
                nTextColor = objectData[4];

            // The text position comes from data bytes 6..9 and replaces the rectangle position
            // computed from the table.
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 6), out nLeft, out nTop, ParentPageEntity.Width);

            // Date Validation
            if (nTimeSpan < 0)
                nTimeSpan += 4294967296;

            int nSelectDateFormatStyle = objectData[10];
            int nSelectTimeFormatStyle = objectData[11];

            if (nTimeSpan < 3281904000) // Min of 01/01/2004 (date and time start at 01/01/1900)
                nTimeSpan = 3281904000;

            DateTime dtTimeAndData = new DateTime(1900, 1, 1);
            // TimeSpan's seconds argument is an int, so the total is added in chunks of at most
            // int.MaxValue. For the minimum value 3281904000 this takes two passes: 2147483647,
            // then 1134420353.
            while (nTimeSpan > 0)
            {
                int nToAdd = (int)Math.Min(int.MaxValue, nTimeSpan);
                nTimeSpan -= nToAdd;
                dtTimeAndData += new TimeSpan(0, 0, nToAdd);
            }

            // Padding to four digits and taking characters 2..3 keeps the two-digit year, so 2004
            // gives "04".
            string nYear = dtTimeAndData.Year.ToString().PadLeft(4, '0').Substring(2, 2);
            string nMonth = dtTimeAndData.Month.ToString().PadLeft(2, '0');
            string nDay = dtTimeAndData.Day.ToString().PadLeft(2, '0');
            int nHour = dtTimeAndData.Hour;
            string nHourString = dtTimeAndData.Hour.ToString().PadLeft(2, '0');
            string nMinute = dtTimeAndData.Minute.ToString().PadLeft(2, '0');
            string nSeconds = dtTimeAndData.Second.ToString().PadLeft(2, '0');
            string nAMPM = "";
            // A date style outside these four cases leaves the date empty, and the time text below
            // still begins with its leading space.
            switch (nSelectDateFormatStyle)
            {
                case (int)en_DateFormats.fDD_MM:
                    {
                        sTextToDraw = nDay + "/" + nMonth;
                        break;
                    }

                case (int)en_DateFormats.fMM_DD:
                    {
                        sTextToDraw = nMonth + "/" + nDay;
                        break;
                    }

                case (int)en_DateFormats.fDD_MM_YY:
                    {
                        sTextToDraw = nDay + "/" + nMonth + "/" + nYear;
                        break;
                    }

                case (int)en_DateFormats.fMM_DD_YY:
                    {
                        sTextToDraw = nMonth + "/" + nDay + "/" + nYear;
                        break;
                    }
            }

            if ((nSelectTimeFormatStyle == (int)en_DateFormats.fAP_TIME_BR_HH_MM) || (nSelectTimeFormatStyle == (int)en_DateFormats.fAP_TIME_BR_HH_MM_SS))
            {
                // In the AM/PM styles only hours 13..23 are reduced by 12, so 13 gives "01 PM", 12
                // stays "12 PM", and hour 0 stays "00 AM".
                if (nHour >= 12)
                {
                    if (nHour > 12)
                    {
                        nHourString = (nHour - 12).ToString().PadLeft(2, '0');
                    }
                    nAMPM = "PM";
                }
                else
                {
                    nAMPM = "AM";
                }
            }

            switch (nSelectTimeFormatStyle)
            {
                case (int)en_DateFormats.fHH_MM:  // "3:14";
                    {
                        sTextToDraw += " " + nHourString + ":" + nMinute;
                        break;
                    }

                case (int)en_DateFormats.fHH_MM_SS:  // "3:14:15";
                    {
                        sTextToDraw += " " + nHourString + ":" + nMinute + ":" + nSeconds;
                        break;
                    }

                case (int)en_DateFormats.fAP_TIME_BR_HH_MM:  // "3:14 PM";
                    {
                        sTextToDraw += " " + nHourString + ":" + nMinute + " " + nAMPM;
                        break;
                    }

                case (int)en_DateFormats.fAP_TIME_BR_HH_MM_SS:  // "3:14:15 PM";
                    {
                        sTextToDraw += " " + nHourString + ":" + nMinute + ":" + nSeconds + " " + nAMPM;
                        break;
                    }
            }

            // The state pen colour is also passed as the text background, so text matches the
            // rectangle drawn earlier.
            ParentPageEntity.FontDrawer.DrawText(nLeft, nTop, sTextToDraw, nFontIndex, nTextColor, nPenColor,
                FontDrawer.en_TextAlignment.None, -1, false);

        }
    }
}
