/*
 * Draws the detail view of one alarm-history record inside a 320×240 area centred on the display,
 * with every coordinate offset from that area's top-left corner. Each label's text and font index
 * are read from the controller by string ID through Utils.ReadStorageStringParamsFromPlc, using
 * IDs held in m_AlarmsDluStruct.tADS. m_FontDrawer.CalculateTextPosition places each text within a
 * box, and Drawer.Draw paints shapes and text in call order, so a box must be drawn before the
 * text that sits on it. The layout runs top to bottom: a title band, a group row, an alarm ID row
 * and four timestamp rows, with durations taken from the alarm's on time.
 */
using System;
using Evteria.RemoteOperator.Fonts;
using Xamarin.Forms;
using Rectangle = Xamarin.Forms.Rectangle;
using Evteria.RemoteOperator.Entities;

namespace Evteria.RemoteOperator.Presenters
{
    public partial class GraphicColorVisionPresenter : Presenter
    {
        /// <summary>
        /// Paints the whole record in one pass and returns nothing. All positions derive from
        /// (RemotePLC.DisplayWidth - 320) / 2 and (RemotePLC.DisplayHeight - 240) / 2 using integer
        /// division. For a 480×272 display the area starts at x 80, y 16. For an odd difference
        /// such as width 481 the half is truncated to 80.
        /// </summary>
        private void drawAlarmHistoryDisplay(Utils.AlarmHistoryRecord dataToDisplay)
        {
            // The title band is 20 * 2 - 2 = 38 pixels high. The title text box uses 20 * 2 - 10 =
            // 30.
            int iHalfOfHeight = 20;
            int iStartY;
            int iStringsHeight = 23;
            // These two 4-byte buffers are reused by every timestamp row. Each Array.Copy fills
            // all four bytes, so no bytes are carried over from an earlier row.
            byte[] byTimePart = new byte[4] { 0, 0, 0, 0 };
            byte[] byDatePart = new byte[4] { 0, 0, 0, 0 };
            string strString;
            Rectangle destRectangle;
            Rectangle tempRectangle;
            Entities.FlatRectangleEntity flatRectangle;
            Entities.GradientRectangleEntity gradientRectangle;
            Entities.SimpleTextEntity devSimpleText;

            // Title
            gradientRectangle = new GradientRectangleEntity
            {
                Left = (RemotePLC.DisplayWidth - 320) / 2,
                Top = (RemotePLC.DisplayHeight - 240) / 2,
                Width = 320,
                Height = iHalfOfHeight * 2 - 2,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
            };
            // This full-width band is drawn first and is the background for the whole title row.
            // The boxes and texts drawn after it paint over it.
            Drawer.Draw(gradientRectangle);

            // This sunken box holds the priority text. It is drawn before the text so the text
            // stays visible on top.
            gradientRectangle = new GradientRectangleEntity
            {
                Left = (RemotePLC.DisplayWidth - 320) / 2 + 55,
                Top = (RemotePLC.DisplayHeight - 240) / 2 + 4,
                Width = 46,
                Height = 30,
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
            };
            Drawer.Draw(gradientRectangle);

            int iStrID = 0;
            // The record's priority byte is cast to en_Priority, and each known priority picks its
            // own label string ID from tADS. Any other byte value gives -1.
            switch ((en_Priority)(dataToDisplay.byPriority))
            {
                case en_Priority.Low:
                    iStrID = m_AlarmsDluStruct.tADS.iPriorityLowStrID;
                    break;
                case en_Priority.Medium:
                    iStrID = m_AlarmsDluStruct.tADS.iPriorityMedStrID;
                    break;
                case en_Priority.High:
                    iStrID = m_AlarmsDluStruct.tADS.iPriorityHiStrID;
                    break;
                case en_Priority.Emergency:
                    iStrID = m_AlarmsDluStruct.tADS.iPriorityCriStrID;
                    break;
                default:
                    iStrID = -1;
                    break;
            }
            // For an unknown priority no text is read or drawn, so the sunken box above stays
            // empty.
            if (iStrID != -1)
            {
                Rectangle TestFrameRectangle;
                // The text is centred in a frame 41 pixels wide, although the box is 46 wide. The
                // priority text therefore sits slightly left of the box's centre.
                TestFrameRectangle = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 55, (RemotePLC.DisplayHeight - 240) / 2 + 4, 41, 30);
                strString = "";
                int iFontIndex;
                Utils.ReadStorageStringParamsFromPlc(iStrID, out strString, out iFontIndex, Plc);
                Rectangle tempR = m_FontDrawer.CalculateTextPosition(TestFrameRectangle, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex);
                devSimpleText = new SimpleTextEntity(tempR.Left, tempR.Top, strString, m_FontDrawer, iFontIndex, 6, 103, -1, false);
                Drawer.Draw(devSimpleText);
            }

            // This is the caption to the left of the priority box. It is centred in a 51×38 area
            // that starts 5 pixels in from the left edge.
            iStrID = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayPriority;
            strString = "";
            int iFontIndex1;
            Utils.ReadStorageStringParamsFromPlc(iStrID, out strString, out iFontIndex1, Plc);
            tempRectangle = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 5, (RemotePLC.DisplayHeight - 240) / 2, 51, 38);
            tempRectangle = m_FontDrawer.CalculateTextPosition(tempRectangle, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex1);
            devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex1, 6, 103, -1, false);
            Drawer.Draw(devSimpleText);

            // The flat box for the screen title is 145×30, starting at x offset 105. It is drawn
            // with colour index 0 before the title text is centred in it.
            destRectangle = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 105, (RemotePLC.DisplayHeight - 240) / 2 + 4, 145, iHalfOfHeight * 2 - 10);
            flatRectangle = new FlatRectangleEntity
            {
                Left = (int)destRectangle.Left,
                Top = (int)destRectangle.Top,
                Width = (int)destRectangle.Width,
                Height = (int)destRectangle.Height,
                FlatColorIndex = 0,
            };
            Drawer.Draw(flatRectangle);

            iStrID = m_AlarmsDluStruct.tADS.iHistDispTitleStrID;
            strString = "";
            int iFontIndex2;
            Utils.ReadStorageStringParamsFromPlc(iStrID, out strString, out iFontIndex2, Plc);
            tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex2);
            devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex2, 6, 0, -1, false);
            Drawer.Draw(devSimpleText);

            // This yellow raised button at x offset 254 is 62×30 and sits at the right end of the
            // title band. It is drawn before the escape label that is centred in it.
            destRectangle = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 254, (RemotePLC.DisplayHeight - 240) / 2 + 4, 62, 30);
            gradientRectangle = new GradientRectangleEntity(destRectangle)
            {
                ButtonState = DrawingUtils.en_ButtonState.Unpressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.Yellow,
            };
            Drawer.Draw(gradientRectangle);

            iStrID = m_AlarmsDluStruct.tADS.iSSEsc;
            strString = "";
            int iFontIndex3;
            Utils.ReadStorageStringParamsFromPlc(iStrID, out strString, out iFontIndex3, Plc);
            tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex3);
            devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex3, 0, 99, -1, false);
            Drawer.Draw(devSimpleText);

            iStringsHeight = 23;

            // The group row's band runs from y offset 40 to 72. Its height is 72 - 40 + 1 = 33.
            iStartY = (RemotePLC.DisplayHeight - 240) / 2 + 40;
            gradientRectangle = new GradientRectangleEntity
            {
                Left = (RemotePLC.DisplayWidth - 320) / 2,
                Top = iStartY,
                Width = 320,
                Height = ((RemotePLC.DisplayHeight - 240) / 2 + 72) - iStartY + 1,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
            };
            Drawer.Draw(gradientRectangle);

            // Each data row has three columns. A 47-pixel label area starts at x offset 2, a
            // 33-pixel sunken number box starts at 50, and a 227-pixel sunken name box starts at
            // 88. Each column is iStringsHeight + 1 = 24 pixels high.
            destRectangle = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 2, iStartY + 4, 47, iStringsHeight + 1);
            iStrID = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayGroup;
            strString = "";
            int iFontIndex4;
            Utils.ReadStorageStringParamsFromPlc(iStrID, out strString, out iFontIndex4, Plc);
            tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex4);
            devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex4, 6, 103, -1, false);
            Drawer.Draw(devSimpleText);

            // The number box copies the label area's top and height, so both columns stay aligned
            // on the same row.
            Rectangle destRectangle2 = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 50, destRectangle.Top, 33, destRectangle.Height);
            gradientRectangle = new GradientRectangleEntity(destRectangle2)
            {
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
            };
            Drawer.Draw(gradientRectangle);

            // The group number is padded to two digits. For example 7 becomes "07", while 123
            // stays "123" and may be wider than the 33-pixel box.
            strString = dataToDisplay.byGroupID.ToString().PadLeft(2, '0');
            // This number is not a controller string, so there is no stored font index. A fixed
            // value of 1 is used.
            iFontIndex4 = 1;
            tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle2, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex4);
            devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex4, 6, 103, -1, false);
            Drawer.Draw(devSimpleText);

            // The name box reuses the number box's top and height, so all three columns of the
            // group row line up.
            destRectangle2 = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 88, destRectangle2.Top, 227, destRectangle2.Height);
            gradientRectangle = new GradientRectangleEntity(destRectangle2)
            {
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
            };
            Drawer.Draw(gradientRectangle);

            // The group name comes from the string ID stored in the record itself, not from tADS.
            // Its font index is whatever the controller stores with that string.
            Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iGrpNameStrID, out strString, out iFontIndex4, Plc);
            tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle2, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex4);
            devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex4, 6, 103, -1, false);
            Drawer.Draw(devSimpleText);

            // The next band starts 5 pixels below the group name box. The name box's top is y
            // offset 44 and its height is 24, so its bottom is 68 and this band starts at 73. The
            // band is 23 + 8 + 1 = 32 high.
            iStartY = (int)destRectangle2.Bottom + 5;
            gradientRectangle = new GradientRectangleEntity
            {
                Left = (RemotePLC.DisplayWidth - 320) / 2,
                Top = iStartY,
                Width = 320,
                Height = (iStringsHeight + 8) + 1,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
            };
            Drawer.Draw(gradientRectangle);

            // The alarm ID row repeats the group row's three-column layout, 4 pixels below its own
            // band top.
            destRectangle = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 2, iStartY + 4, 47, iStringsHeight + 1);
            iStrID = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayID;
            strString = "";
            Utils.ReadStorageStringParamsFromPlc(iStrID, out strString, out iFontIndex4, Plc);
            tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex4);
            // CalculateTextPosition centres the label in both directions, and only X is then
            // replaced. The label stays vertically centred but is left-aligned 5 pixels in from
            // the area's edge.
            tempRectangle.X = (RemotePLC.DisplayWidth - 320) / 2 + 5;
            devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex4, 6, 103, -1, false);
            Drawer.Draw(devSimpleText);

            destRectangle2 = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 50, destRectangle.Top, 33, destRectangle.Height);
            gradientRectangle = new GradientRectangleEntity(destRectangle2)
            {
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
            };
            Drawer.Draw(gradientRectangle);

            // The alarm ID is padded to three digits with the fixed font index 1. For example 5
            // becomes "005".
            strString = dataToDisplay.iAlarmID.ToString().PadLeft(3, '0');
            iFontIndex4 = 1;
            tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle2, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex4);
            devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex4, 6, 103, -1, false);
            Drawer.Draw(devSimpleText);

            // The alarm name box reuses the ID box's top and height. It is filled from the
            // record's own alarm-name string ID.
            destRectangle2 = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 88, destRectangle2.Top, 227, destRectangle2.Height);
            gradientRectangle = new GradientRectangleEntity(destRectangle2)
            {
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
            };
            Drawer.Draw(gradientRectangle);

            Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iAlarmNameStrID, out strString, out iFontIndex4, Plc);
            tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle2, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex4);
            devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex4, 6, 103, -1, false);
            Drawer.Draw(devSimpleText);

            // The timestamp block starts 7 pixels below the alarm name box. That box spans y
            // offsets 77 to 101, so the block starts at 108. It reaches y offset 208 inclusive, so
            // it is 208 - 108 + 1 = 101 high.
            iStartY = (int)destRectangle2.Bottom + 7;
            gradientRectangle = new GradientRectangleEntity
            {
                Left = (RemotePLC.DisplayWidth - 320) / 2,
                Top = iStartY,
                Width = 320,
                Height = ((RemotePLC.DisplayHeight - 240) / 2 + 208) - iStartY + 1,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
            };
            Drawer.Draw(gradientRectangle);

            // The timestamp rows use wider columns: an 85-pixel label area from x offset 0, a
            // 119-pixel date/time box from 88, and a 107-pixel duration column from 208.
            destRectangle = new Rectangle((RemotePLC.DisplayWidth - 320) / 2, iStartY + 4, 85, iStringsHeight + 1);
            iStrID = m_AlarmsDluStruct.tADS.iHistDispTrgRiseStrID;
            strString = "";
            Utils.ReadStorageStringParamsFromPlc(iStrID, out strString, out iFontIndex4, Plc);
            tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex4);
            // As in the ID row, the rise label is vertically centred but pinned 4 pixels from the
            // area's left edge.
            tempRectangle.X = (RemotePLC.DisplayWidth - 320) / 2 + 4;
            devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex4, 6, 103, -1, false);
            Drawer.Draw(devSimpleText);

            // The on-time value box takes its top and height from the rise label area.
            destRectangle2 = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 88, destRectangle.Y, 119, destRectangle.Height);
            gradientRectangle = new GradientRectangleEntity(destRectangle2)
            {
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
            };
            Drawer.Draw(gradientRectangle);

            // Each 8-byte timestamp holds the time in bytes 0-3 and the date in bytes 4-7. The
            // array must hold at least 8 bytes or Array.Copy throws.
            Array.Copy(dataToDisplay.byDateTimeON, 0, byTimePart, 0, byTimePart.Length);
            // The date half is copied from byte 4 onward.
            Array.Copy(dataToDisplay.byDateTimeON, 4, byDatePart, 0, byDatePart.Length);
            // Date and time are joined with two spaces as DD_MM_YY then HH_MM. The text uses
            // iFontIndex4, which at this point still holds the font read with the row's own label.
            // The same applies to the other three timestamp rows.
            strString = convertDateByteArrayToString(byDatePart, en_DateFormat.DD_MM_YY) + "  "
                                    + convertTimeByteArrayToString(byTimePart, en_TimeFormat.HH_MM);
            tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle2, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex4);
            devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex4, 6, 103, -1, false);
            Drawer.Draw(devSimpleText);

            // In the on-time row, the duration column holds only a caption, with no sunken box
            // behind it. It reads as the heading for the duration cells in the three rows below.
            // Reading it also replaces iFontIndex4.
            destRectangle2 = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 208, destRectangle2.Y, 107, destRectangle2.Height);
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispDurationStrID, out strString, out iFontIndex4, Plc);
            tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle2, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex4);
            devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex4, 6, 103, -1, false);
            Drawer.Draw(devSimpleText);

            // The first timestamp row starts at iStartY + 4, and later rows start at iStartY + 2.
            // Adding 23 + 3 here puts the off row 24 pixels below the on row, at y offset 136 when
            // iStartY is 108.
            iStartY += iStringsHeight + 3;

            // This is the off-time row. Its label, value box and duration box follow the same
            // column positions as the on-time row.
            destRectangle = new Rectangle((RemotePLC.DisplayWidth - 320) / 2, iStartY + 2, 85, iStringsHeight + 1);
            iStrID = m_AlarmsDluStruct.tADS.iHistDispTrgFallStrID;
            strString = "";
            Utils.ReadStorageStringParamsFromPlc(iStrID, out strString, out iFontIndex4, Plc);
            tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex4);
            tempRectangle.X = (RemotePLC.DisplayWidth - 320) / 2 + 4;
            devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex4, 6, 103, -1, false);
            Drawer.Draw(devSimpleText);

            destRectangle2 = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 88, destRectangle.Y, 119, destRectangle.Height);
            gradientRectangle = new GradientRectangleEntity(destRectangle2)
            {
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
            };
            Drawer.Draw(gradientRectangle);

            // The off timestamp is split into the shared time and date buffers, overwriting the
            // on-time values copied earlier.
            Array.Copy(dataToDisplay.byDateTimeOFF, 0, byTimePart, 0, byTimePart.Length);
            Array.Copy(dataToDisplay.byDateTimeOFF, 4, byDatePart, 0, byDatePart.Length);
            strString = convertDateByteArrayToString(byDatePart, en_DateFormat.DD_MM_YY) + "  "
                                    + convertTimeByteArrayToString(byTimePart, en_TimeFormat.HH_MM);
            tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle2, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex4);
            devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex4, 6, 103, -1, false);
            Drawer.Draw(devSimpleText);

            // The sunken duration box is always drawn, even when no duration text will be placed
            // in it.
            destRectangle2 = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 208, destRectangle2.Y, 107, destRectangle2.Height);
            gradientRectangle = new GradientRectangleEntity(destRectangle2)
            {
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
            };
            Drawer.Draw(gradientRectangle);

            // BitConverter.ToInt64 reads the first 8 bytes of the timestamp, so the array needs at
            // least 8 bytes or it throws. When all 8 bytes are zero, the duration box stays empty.
            if (BitConverter.ToInt64(dataToDisplay.byDateTimeOFF, 0) != 0)
            {
                // calcTimeDiff takes the later stamp first and the on stamp second. Its result is
                // read with the same layout as a timestamp: time in bytes 0–3 and date-sized
                // fields from byte 4.
                byte[] byResult = calcTimeDiff(dataToDisplay.byDateTimeOFF, dataToDisplay.byDateTimeON);
                Array.Copy(byResult, 0, byTimePart, 0, byTimePart.Length);
                Array.Copy(byResult, 4, byDatePart, 0, byDatePart.Length);
                strString = convertDateByteArrayToString(byDatePart, en_DateFormat.DD_MM_YY) + "  "
                                        + convertTimeByteArrayToString(byTimePart, en_TimeFormat.HH_MM);
                // The duration is drawn only when bytes 4 and 5 of the difference are both zero.
                // It is then formatted from the time part alone as HH_MM_SS, using the row's label
                // font. When either byte is non-zero, nothing is drawn in the duration box.
                if ((byResult[4] == 0) && (byResult[5] == 0))
                {
                    Array.Copy(byResult, 0, byTimePart, 0, byTimePart.Length);
                    strString = convertTimeByteArrayToString(byTimePart, en_TimeFormat.HH_MM_SS);
                    tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle2, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex4);
                    devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex4, 6, 103, -1, false);
                    Drawer.Draw(devSimpleText);
                }
            }

            // The rows after the off row are spaced 23 pixels apart, while each row is 24 high.
            // Adjacent rows therefore overlap by one pixel. With iStartY at 108 the acknowledge
            // row sits at y offset 159.
            iStartY += iStringsHeight;

            // The acknowledge row repeats the off-row layout with the acknowledge label and
            // timestamp.
            destRectangle = new Rectangle((RemotePLC.DisplayWidth - 320) / 2, iStartY + 2, 85, iStringsHeight + 1);
            iStrID = m_AlarmsDluStruct.tADS.iHistDispAckTimeStrID;
            strString = "";
            Utils.ReadStorageStringParamsFromPlc(iStrID, out strString, out iFontIndex4, Plc);
            tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex4);
            tempRectangle.X = (RemotePLC.DisplayWidth - 320) / 2 + 4;
            devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex4, 6, 103, -1, false);
            Drawer.Draw(devSimpleText);

            destRectangle2 = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 88, destRectangle.Y, 119, destRectangle.Height);
            gradientRectangle = new GradientRectangleEntity(destRectangle2)
            {
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
            };
            Drawer.Draw(gradientRectangle);

            // The acknowledge timestamp follows the same 8-byte split into time and date halves.
            Array.Copy(dataToDisplay.byDateTimeACK, 0, byTimePart, 0, byTimePart.Length);
            Array.Copy(dataToDisplay.byDateTimeACK, 4, byDatePart, 0, byDatePart.Length);
            strString = convertDateByteArrayToString(byDatePart, en_DateFormat.DD_MM_YY) + "  "
                                    + convertTimeByteArrayToString(byTimePart, en_TimeFormat.HH_MM);
            tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle2, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex4);
            devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex4, 6, 103, -1, false);
            Drawer.Draw(devSimpleText);

            destRectangle2 = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 208, destRectangle2.Y, 107, destRectangle2.Height);
            gradientRectangle = new GradientRectangleEntity(destRectangle2)
            {
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
            };
            Drawer.Draw(gradientRectangle);

            // An all-zero acknowledge timestamp leaves its duration box empty. Otherwise the
            // difference from the on time is shown under the same rule as the off row.
            if (BitConverter.ToInt64(dataToDisplay.byDateTimeACK, 0) != 0)
            {
                // The difference is measured from the on time, not from the off time.
                byte[] byResult = calcTimeDiff(dataToDisplay.byDateTimeACK, dataToDisplay.byDateTimeON);
                Array.Copy(byResult, 0, byTimePart, 0, byTimePart.Length);
                Array.Copy(byResult, 4, byDatePart, 0, byDatePart.Length);
                strString = convertDateByteArrayToString(byDatePart, en_DateFormat.DD_MM_YY) + "  "
                                        + convertTimeByteArrayToString(byTimePart, en_TimeFormat.HH_MM);
                if ((byResult[4] == 0) && (byResult[5] == 0))
                {
                    Array.Copy(byResult, 0, byTimePart, 0, byTimePart.Length);
                    strString = convertTimeByteArrayToString(byTimePart, en_TimeFormat.HH_MM_SS);
                    tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle2, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex4);
                    devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex4, 6, 103, -1, false);
                    Drawer.Draw(devSimpleText);
                }
            }

            // The reset row lands at y offset 182 in this trace. Its 24-pixel height ends at 206,
            // inside the block that reaches 208.
            iStartY += iStringsHeight;

            destRectangle = new Rectangle((RemotePLC.DisplayWidth - 320) / 2, iStartY + 2, 85, iStringsHeight + 1);
            // The reset row is the last row and repeats the acknowledge row's layout with the
            // reset label and timestamp.
            iStrID = m_AlarmsDluStruct.tADS.iHistDispRstTimeStrID;
            strString = "";
            Utils.ReadStorageStringParamsFromPlc(iStrID, out strString, out iFontIndex4, Plc);
            tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex4);
            tempRectangle.X = (RemotePLC.DisplayWidth - 320) / 2 + 4;
            devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex4, 6, 103, -1, false);
            Drawer.Draw(devSimpleText);

            destRectangle2 = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 88, destRectangle.Y, 119, destRectangle.Height);
            gradientRectangle = new GradientRectangleEntity(destRectangle2)
            {
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
            };
            Drawer.Draw(gradientRectangle);

            // The reset timestamp overwrites the shared buffers one last time.
            Array.Copy(dataToDisplay.byDateTimeRST, 0, byTimePart, 0, byTimePart.Length);
            Array.Copy(dataToDisplay.byDateTimeRST, 4, byDatePart, 0, byDatePart.Length);
            strString = convertDateByteArrayToString(byDatePart, en_DateFormat.DD_MM_YY) + "  "
                                    + convertTimeByteArrayToString(byTimePart, en_TimeFormat.HH_MM);
            tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle2, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex4);
            devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex4, 6, 103, -1, false);
            Drawer.Draw(devSimpleText);

            destRectangle2 = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 208, destRectangle2.Y, 107, destRectangle2.Height);
            gradientRectangle = new GradientRectangleEntity(destRectangle2)
            {
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
            };
            Drawer.Draw(gradientRectangle);
            // The same zero test and HH_MM_SS rule apply to the reset duration, measured from the
            // on time.
            if (BitConverter.ToInt64(dataToDisplay.byDateTimeRST, 0) != 0)
            {
                // A reset duration is shown only when the reset stamp is not all zero and bytes 4
                // and 5 of this difference are both zero.
                byte[] byResult = calcTimeDiff(dataToDisplay.byDateTimeRST, dataToDisplay.byDateTimeON);
                Array.Copy(byResult, 0, byTimePart, 0, byTimePart.Length);
                Array.Copy(byResult, 4, byDatePart, 0, byDatePart.Length);
                strString = convertDateByteArrayToString(byDatePart, en_DateFormat.DD_MM_YY) + "  "
                                        + convertTimeByteArrayToString(byTimePart, en_TimeFormat.HH_MM);
                if ((byResult[4] == 0) && (byResult[5] == 0))
                {
                    Array.Copy(byResult, 0, byTimePart, 0, byTimePart.Length);
                    strString = convertTimeByteArrayToString(byTimePart, en_TimeFormat.HH_MM_SS);
                    tempRectangle = m_FontDrawer.CalculateTextPosition(destRectangle2, FontDrawer.en_TextAlignment.MiddleCenter, strString, iFontIndex4);
                    devSimpleText = new SimpleTextEntity(tempRectangle.Left, tempRectangle.Top, strString, m_FontDrawer, iFontIndex4, 6, 103, -1, false);
                    Drawer.Draw(devSimpleText);
                }
            }
        }
    }
}
