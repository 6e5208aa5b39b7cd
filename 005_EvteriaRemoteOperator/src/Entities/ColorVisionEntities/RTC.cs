/*
 * Draws a real-time-clock label. The element's binary blob is split into a fixed-size object table
 * and a trailing data block. The frame is painted from the table. Then five MI operands starting
 * at address 30 are read from the PLC and turned into a time, weekday or date string, chosen by a
 * format byte in the data block. Draw first rewrites one older data layout so that redraw can read
 * the font, text colour, text position and format from the same offsets every time. The element's
 * active state overrides the stored colours, and the Hide state blanks the area and skips the PLC
 * read.
 */
using System;
using Evteria.ComDriver.Messages.DataRequest;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class RTC : ColorVisionEntity
    {
        #region Implementation of abstract method

        /// <summary>
        /// The first ObjectTableLegth bytes of HmiElementBinaryData are the object table and
        /// everything after them is the object data. Both are copied into new arrays, so redraw can
        /// replace objectData without changing the stored blob.
        /// </summary>
        public override void Draw()
        {
            var objectTable = new byte[ObjectTableLegth];
            var objectData = new byte[HmiElementBinaryData.Length - ObjectTableLegth];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, ObjectTableLegth, objectData, 0, objectData.Length);

            // In this layout a variable-length string sits in the data block and is cut out. The
            // new buffer keeps two leading zero bytes, then holds the bytes from 16 + stringLength
            // to the end. For a 40-byte block with stringLength 6, the result is 20 bytes, with 18
            // bytes copied from offset 22; the copy ends exactly at the end of the source.
            if (objectTable[2] == 26) // init version
            {
                var stringLength = objectData[3];
                var newObjectData = new byte[objectData.Length - 4 - 10 - stringLength];
                Array.Copy(objectData, 16 + stringLength, newObjectData, 2, newObjectData.Length - 2);
                objectData = newObjectData;
            }
            redraw(objectTable, objectData);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Paints the frame from the object table, then the clock text from the data block. The
        /// objectData offsets 2 (font), 4 (text colour), 6 (4-byte display address) and 10 (format)
        /// refer to the layout that Draw produces.
        /// </summary>
        void redraw(byte[] objectTable, byte[] objectData)
        {

            var backColor = (int)(objectTable[(int)en_CVObjectTableIndexes.objBackColor]);
            var textColor = (int)(objectTable[(int)en_CVObjectTableIndexes.objTextColor]);
            var touchTextColor = (int)(objectTable[(int)en_CVObjectTableIndexes.objTouchTextColor]);

            Int16 localizationTableStrNum = BitConverter.ToInt16(objectTable, 16);

            Utils.en_OperandTypes linkOperandType = (Utils.en_OperandTypes)objectTable[(int)en_CVObjectTableIndexes.objLinkOperandType];
            switch (linkOperandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    BitConverter.ToUInt32(objectTable, (int)en_CVObjectTableIndexes.objLinkOperandValue);
                    break;
                default:
                    BitConverter.ToInt32(objectTable, (int)en_CVObjectTableIndexes.objLinkOperandValue);
                    break;
            }
            // -1 means that no state has chosen a text colour yet; before drawing it is replaced
            // by objectData[4].
            var objTextColor = -1;


            var objectType = objectTable[(int)en_CVObjectTableIndexes.objFirst];

            var objectWidth = BitConverter.ToUInt16(objectTable, (int)en_CVObjectTableIndexes.objWidth);
            var objectHeight = BitConverter.ToUInt16(objectTable, (int)en_CVObjectTableIndexes.objHeight);
            var position = BitConverter.ToInt32(objectTable, (int)en_CVObjectTableIndexes.objPosistion);

            var rectAppearance = (DrawingUtils.en_RectAppearance)(objectTable[(int)en_CVObjectTableIndexes.objRectAppearance]);
            var buttonState = (DrawingUtils.en_ButtonState)(objectTable[(int)en_CVObjectTableIndexes.objButtonState]);
            int X, Y;  // X - left top x coordinate; Y - left top y coordinate;

            // Converts the packed display address into top-left coordinates using the page width.
            // X and Y are reused later for the text position.
            DrawingUtils.GetPositionFromDisplayAddress(position, out X, out Y, ParentPageEntity.Width);

            // This assignment is kept on the entity, so the element stays in TouchColor after this
            // call; the switch below then applies the touch colours.
            if (TouchStatus == 1 && objectType == 8) //buttons
            {
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            // Disable, Marking and Focus replace both colours with the page's palette indices, and
            // any state not listed keeps the table colours. TouchColor uses the table's touch
            // colour as the background and the plain text colour for the text. Hide paints the
            // element's box with the page background and returns before the label and the PLC
            // read.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    backColor = ParentPageEntity.DisableModeColorAsIndex;
                    objTextColor = ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    backColor = ParentPageEntity.MarkingViewColorAsIndex;
                    objTextColor = ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    backColor = ParentPageEntity.FocusColorAsIndex;
                    objTextColor = ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    backColor = touchTextColor;
                    objTextColor = textColor;
                    break;
                case en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(X, Y, objectWidth, objectHeight, ParentPageEntity.BackColor);
                    return;
            }
            //draw object anyway
            if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)
            {
                // The gradient style treats the background palette index as a gradient pivot
                // colour and combines it with the button state. Any other style fills a flat
                // rectangle.
                DrawingUtils.DrawRectangleWithGradientEdges(X, Y, objectWidth, objectHeight,
                    (DrawingUtils.en_GradientPivotColors)backColor, buttonState);
            }
            else
            {
                DrawingUtils.DrawFlatRectangle(X, Y, objectWidth, objectHeight, backColor);
            }
            //draw label
            var fontId = objectData[2];
            var text = "";
            if (objTextColor == -1)
            {
                // This fallback text colour from the data block is used only when no active state
                // has set one.
                objTextColor = objectData[4];
            }
            // The text is placed at its own display address, taken from objectData bytes 6 to 9,
            // which overwrites the frame's X and Y.
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 6), out X, out Y, ParentPageEntity.Width);
            // Every redraw reads five consecutive MI operands from address 30. The response is
            // indexed through en_RtcOpreands to get seconds, combined hour-minute, weekday,
            // combined month-day and year.
            var smallReadStructure = new ReadOperands()
            {
                OperandType = Evteria.ComDriver.OperandTypes.MI,
                StartAddress = 30,
                NumberOfOperands = 5
            };

            var readWriteRequest = new ReadWriteRequest[] { smallReadStructure };
            // ReadWrite takes the array by ref; the values are then read from smallReadStructure
            // itself.
            ParentPageEntity.Plc.ReadWrite(ref readWriteRequest);
            var response = (object[])smallReadStructure.ResponseValues;

            var dateFormat = objectData[10];

            var seconds = System.Convert.ToUInt16(response[(int)en_RtcOpreands.sec]).ToString().PadLeft(2, '0');
            // Hour and minute arrive as one decimal value in the form HHMM. Padding to four digits
            // makes the first two characters the hour: 930 becomes "0930", giving hours "09" and
            // minutes "30".
            var timeCombined = System.Convert.ToUInt16(response[(int)en_RtcOpreands.min]).ToString().PadLeft(4, '0');
            var hours = timeCombined.Substring(0, 2);
            var minutes = timeCombined.Substring(2, 2);

            var day = Convert.ToUInt16(response[(int)en_RtcOpreands.dayOfWeek]);
            // Month and day are packed the same way as MMDD; for example 1225 gives month "12" and
            // date "25".
            var dateCombined = Convert.ToUInt16(response[(int)en_RtcOpreands.day]).ToString().PadLeft(4, '0');
            var month = dateCombined.Substring(0, 2);
            var date = dateCombined.Substring(2, 2);

            // Only the third and fourth decimal digits of the year are kept; for example 2024
            // gives "24".
            var year = Convert.ToUInt16(response[(int)en_RtcOpreands.year]).ToString().Substring(2, 2);
            string amPm;
            // The format byte picks the text. A value that matches no case leaves text as an empty
            // string, which is still drawn over the frame.
            switch (dateFormat)
            {
                case (int)en_DateFormats.fHH_MM:
                    text = string.Format("{0}:{1}", hours, minutes);
                    break;
                case (int)en_DateFormats.fHH_MM_SS:
                    text = string.Format("{0}:{1}:{2}", hours, minutes, seconds);
                    break;
                case (int)en_DateFormats.fDAY_SHORT:
                    // Weekday 1 is Sunday through 7, which is Saturday; any other value leaves the
                    // text empty.
                    switch (day)
                    {
                        case 1: text = "Sun";
                            break;
                        case 2: text = "Mon";
                            break;
                        case 3: text = "Tue";
                            break;
                        case 4: text = "Wed";
                            break;
                        case 5: text = "Thu";
                            break;
                        case 6: text = "Fri";
                            break;
                        case 7: text = "Sat";
                            break;
                    }
                    break;
                case (int)en_DateFormats.fDAY_LONG:
                    switch (day)
                    {
                        case 1: text = "Sunday";
                            break;
                        case 2: text = "Monday";
                            break;
                        case 3: text = "Tuesday";
                            break;
                        case 4: text = "Wednesday";
                            break;
                        case 5: text = "Thursday";
                            break;
                        case 6: text = "Friday";
                            break;
                        case 7: text = "Saturday";
                            break;
                    }
                    break;
                case (int)en_DateFormats.fMM_DD:
                    text = string.Format("{0}/{1}", month, date);
                    break;
                case (int)en_DateFormats.fDD_MM:
                    text = string.Format("{0}/{1}", date, month);
                    break;
                case (int)en_DateFormats.fMM_DD_YY:
                    text = string.Format("{0}/{1}/{2}", month, date, year);
                    break;
                case (int)en_DateFormats.fDD_MM_YY:
                    text = string.Format("{0}/{1}/{2}", date, month, year);
                    break;
                // In the 12-hour form, hours above 12 are reduced by 12 and padded again. So 13
                // becomes "01" PM, 12 stays "12" PM, and 00 stays "00" AM.
                case (int)en_DateFormats.fAP_TIME_BR_HH_MM:
                    if (Int32.Parse(hours) >= 12)
                    {
                        if (Int32.Parse(hours) > 12)
                            hours = (Int32.Parse(hours) - 12).ToString().PadLeft(2, '0');
                        amPm = "PM";
                    }
                    else amPm = "AM";
                    text = string.Format("{0}:{1} {2}", hours, minutes, amPm);
                    break;
                case (int)en_DateFormats.fAP_TIME_BR_HH_MM_SS:
                    // This is the same conversion as above with seconds appended; for example
                    // 18:05:09 becomes "06:05:09 PM".
                    if (Int32.Parse(hours) >= 12)
                    {
                        if (Int32.Parse(hours) > 12)
                            hours = (Int32.Parse(hours) - 12).ToString().PadLeft(2, '0');
                        amPm = "PM";
                    }
                    else amPm = "AM";
                    text = string.Format("{0}:{1}:{2} {3}", hours, minutes, seconds, amPm);
                    break;



            }
            // The text is drawn in the font from objectData[2] on the current background colour,
            // with no alignment.
            ParentPageEntity.FontDrawer.DrawText(X, Y, text, fontId, objTextColor, backColor,
                FontDrawer.en_TextAlignment.None, -1, false);
        }
        #endregion
    }
}
