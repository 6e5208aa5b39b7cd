/*
 * Draws the detail screen for one alarm record passed in as Utils.AlarmDetails, in one of two
 * layouts. The first builds a 320 by 240 frame centered on the display out of gradient and flat
 * rectangles. The second paints a full-screen background image and places text at fixed pixel
 * coordinates, with separate vertical positions for a display exactly 480 pixels high. Both
 * layouts fetch every title and the alarm's own texts by string ID through
 * Utils.ReadStorageStringParamsFromPlc, which returns the text together with the font number to
 * draw it in. Both read the string IDs and the date format from the shared m_AlarmsDluStruct.
 * Neither method keeps state between calls; each call draws its layout again from the record it
 * receives.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Evteria.RemoteOperator.Entities;
using Evteria.ComDriver;
using Xamarin.Forms;
using Evteria.RemoteOperator.Fonts;
using Evteria.RemoteOperator.ImageHandler;

namespace Evteria.RemoteOperator.Presenters
{
    public partial class GraphicColorVisionPresenter: Presenter
    {
        /// <summary>
        /// Draws the frame-based layout: a 38-pixel header holding the priority, alarm title and
        /// Esc boxes, then data rows stepped down by a cursor. Every position is an offset from the
        /// frame origin ((DisplayWidth - 320) / 2, (DisplayHeight - 240) / 2). On an 800 by 480
        /// display that origin is (240, 120), and integer division drops the half pixel when the
        /// leftover width or height is odd.
        /// </summary>
        private void drawAlarmDetailsDisplayElement(Utils.AlarmDetails dataToDisplay)
        {
            // Vertical cursor for the data rows; it starts below the header and only moves down,
            // one row step at a time.
            int mYCursor;
            string string_result;
            int fontNumber;
            Rectangle rectPosition;      
            // Each buffer is 4 bytes because the date half and the time half each fill 4 bytes of
            // byDateTime.
            Byte[] dateTmp = new Byte[4];
            Byte[] timeTmp = new Byte[4];

            FlatRectangleEntity flatRectangle;
            GradientRectangleEntity gradientRectangle;
            SimpleTextEntity SimpleText1;
            
            // Holds a string ID, with -1 meaning the priority has no text. It is reused near the
            // end for the acknowledgement text.
            int iPriorityStringID=0;

            
            // Draw the header

            // Draw the light yellow background of the entire frame
            gradientRectangle = new GradientRectangleEntity()
            {
                Left = (RemotePLC.DisplayWidth - 320) / 2,
                Top = (RemotePLC.DisplayHeight - 240) / 2,
                Width = 320,
                Height = 38,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton
            };
            // The header band spans the full 320-pixel frame width and is 38 pixels high, which is
            // why the data rows start 40 pixels below the frame top.
            Drawer.Draw(gradientRectangle);

            //draw alarm priority box
            gradientRectangle = new GradientRectangleEntity()
            {
                Left = ((RemotePLC.DisplayWidth - 320) / 2 + 59),
                Top = ((RemotePLC.DisplayHeight - 240) / 2) + 4,
                Width = 44,
                Height = 30,
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton
            };
            // This pressed box at offsets 59,4 is the same 44 by 30 area that is used below to
            // center the priority text.
            Drawer.Draw(gradientRectangle);

            //draw priority text
            GraphicColorVisionPresenter.en_Priority alarmPriority = (GraphicColorVisionPresenter.en_Priority)dataToDisplay.byPriority;
            // byPriority is cast straight to en_Priority. A byte matching none of the four named
            // members falls to default, so an unknown priority leaves the box empty instead of
            // failing.
            switch (alarmPriority)
            {
                case GraphicColorVisionPresenter.en_Priority.Low:
                    iPriorityStringID = m_AlarmsDluStruct.tADS.iPriorityLowStrID;
                    break;
                case GraphicColorVisionPresenter.en_Priority.Medium:
                    iPriorityStringID = m_AlarmsDluStruct.tADS.iPriorityMedStrID;
                    break;
                case GraphicColorVisionPresenter.en_Priority.High:
                    iPriorityStringID = m_AlarmsDluStruct.tADS.iPriorityHiStrID;
                    break;
                case GraphicColorVisionPresenter.en_Priority.Emergency:
                    iPriorityStringID = m_AlarmsDluStruct.tADS.iPriorityCriStrID;
                    break;
                default:
                    iPriorityStringID = -1;
                    break;
            }

            if (iPriorityStringID != -1)
            {
                // The rectangle repeats the box drawn above, so CalculateTextPosition centers the
                // text inside it for the font the PLC returned with the string.
                rectPosition = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 59, (RemotePLC.DisplayHeight - 240) / 2 + 4, 44, 30);
                string_result = "";
                Utils.ReadStorageStringParamsFromPlc(iPriorityStringID, out string_result, out fontNumber, Plc);
                Rectangle PriorityTxtRec = m_FontDrawer.CalculateTextPosition(rectPosition, Fonts.FontDrawer.en_TextAlignment.MiddleCenter, string_result, fontNumber);
                // The text is placed at the top-left corner computed for centering, so its
                // position depends on both the string and its font.
                SimpleText1 = new SimpleTextEntity(PriorityTxtRec.Left, PriorityTxtRec.Top, string_result, m_FontDrawer, fontNumber, 6, 104, -1, false);
                Drawer.Draw(SimpleText1);
            }
            //first screen part, priority box
            rectPosition = new Rectangle((RemotePLC.DisplayWidth - 320)/2 + 5, (RemotePLC.DisplayHeight - 240) / 2, 60, 33);
            string_result = "";
            // The priority title sits left of the box and is centered in a 60 by 33 area that
            // starts at the frame's top edge, not 4 pixels down like the boxes.
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayPriority, out string_result, out fontNumber, Plc);
            Rectangle TxtRec = m_FontDrawer.CalculateTextPosition(rectPosition, Fonts.FontDrawer.en_TextAlignment.MiddleCenter, string_result, fontNumber);
            SimpleText1 = new SimpleTextEntity(TxtRec.Left, TxtRec.Top, string_result, m_FontDrawer, fontNumber, 6, 104, -1, false);
            Drawer.Draw(SimpleText1);
            
            
            //Draw second screen part (with black background), alarm text
            rectPosition = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 105, ((RemotePLC.DisplayHeight - 240) / 2) + 4, 145, 30);
            // Draw the black filled rectangle containing the data
            flatRectangle = new FlatRectangleEntity()
            {
                Left = (int)rectPosition.Left,
                Top = (int)rectPosition.Top,
                Width = (int)rectPosition.Width,
                Height = (int)rectPosition.Height,
                FlatColorIndex = 0
            };
            // The flat box and its title text share one rectangle, so the title is centered in the
            // 145 by 30 area between x offsets 105 and 250.
            Drawer.Draw(flatRectangle);
            
            string_result = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayAlarm, out string_result, out fontNumber, Plc);
            TxtRec = m_FontDrawer.CalculateTextPosition(rectPosition, Fonts.FontDrawer.en_TextAlignment.MiddleCenter, string_result, fontNumber);
            SimpleText1 = new SimpleTextEntity(TxtRec.Left, TxtRec.Top, string_result, m_FontDrawer, fontNumber, 6, 0, -1, false);
            Drawer.Draw(SimpleText1);


            //third screen part, esc box
            rectPosition = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 254, ((RemotePLC.DisplayHeight - 240) / 2) + 4, 62, 30);
            // The Esc box runs from x offset 254 for 62 pixels, ending at 316 inside the 320-pixel
            // frame.
            gradientRectangle = new GradientRectangleEntity(rectPosition)
            {
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.Yellow,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed
            };
            Drawer.Draw(gradientRectangle);

            string_result = "";
            // The Esc label is centered in the same rectangle as the yellow box drawn just before
            // it.
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSEsc, out string_result, out fontNumber, Plc);
            TxtRec = m_FontDrawer.CalculateTextPosition(rectPosition, Fonts.FontDrawer.en_TextAlignment.MiddleCenter, string_result, fontNumber);
            SimpleText1 = new SimpleTextEntity(TxtRec.Left, TxtRec.Top, string_result, m_FontDrawer, fontNumber, 0, 99, -1, false);
            Drawer.Draw(SimpleText1);
            
            
            //Draw data rows with titles to the left
            int iRowHeight = 24;
            
            //Skip header
            mYCursor = ((RemotePLC.DisplayHeight - 240) / 2) + 40;
            
            //Draw Group ID box
            gradientRectangle = new GradientRectangleEntity()
            {
                Left = ((RemotePLC.DisplayWidth - 320) / 2 + 60),
                Top = mYCursor,
                Width = 41,
                Height = iRowHeight,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            // Data rows are iRowHeight = 24 tall, most boxes are iRowHeight + 1 = 25, and the
            // cursor steps by iRowHeight + 5 = 29. With the frame top at 120, rows start at y 160,
            // 189, 218, 247 and 276.
            Drawer.Draw(gradientRectangle);
            
            //Draw Group title left box
            rectPosition = new Rectangle((RemotePLC.DisplayWidth - 320) / 2, mYCursor, 61, iRowHeight + 1);
            string_result = "";
            // Each row title is centered in a 61-pixel column at the frame's left edge; the value
            // boxes begin at offset 60.
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayGroup, out string_result, out fontNumber, Plc);
            TxtRec = m_FontDrawer.CalculateTextPosition(rectPosition, Fonts.FontDrawer.en_TextAlignment.MiddleCenter, string_result, fontNumber);
            SimpleText1 = new SimpleTextEntity(TxtRec.Left, TxtRec.Top, string_result, m_FontDrawer, fontNumber, 6, 104, -1, false);
            Drawer.Draw(SimpleText1);
            
            
            //Populate Group ID
            rectPosition = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 60, mYCursor, 41, iRowHeight + 1);
            // The group ID is zero-padded to at least two digits: 7 becomes "07", and 123 stays
            // "123". Font 1 is set here directly instead of coming from the PLC.
            string_result = dataToDisplay.byGroupID.ToString().PadLeft(2,'0');
            fontNumber = 1;
            TxtRec = m_FontDrawer.CalculateTextPosition(rectPosition, Fonts.FontDrawer.en_TextAlignment.MiddleCenter, string_result, fontNumber);
            SimpleText1 = new SimpleTextEntity(TxtRec.Left, TxtRec.Top, string_result, m_FontDrawer, fontNumber, 6, 103, -1, false);
            Drawer.Draw(SimpleText1);
            
            //Populate Group des
            rectPosition = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 105, mYCursor, 206, iRowHeight + 1);
            gradientRectangle = new GradientRectangleEntity(rectPosition)
            {
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            Drawer.Draw(gradientRectangle);

            string_result = "";
            // The group description is looked up by the record's own string ID, so its text and
            // font both come from the PLC.
            Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iGroupStrID, out string_result, out fontNumber, Plc);
            TxtRec = m_FontDrawer.CalculateTextPosition(rectPosition, Fonts.FontDrawer.en_TextAlignment.MiddleCenter, string_result, fontNumber);
            // Only the vertical result of the centering is kept. X is overwritten to 6 pixels
            // inside the box at offset 105, so descriptions of any length start at the same left
            // edge.
            TxtRec.X = (RemotePLC.DisplayWidth - 320) / 2 + 111;
            SimpleText1 = new SimpleTextEntity(TxtRec.Left, TxtRec.Top, string_result, m_FontDrawer, fontNumber, 6, 103, -1, false);
            Drawer.Draw(SimpleText1);
            
            
            //draw next row with title font and the alarm id
            mYCursor += (iRowHeight + 5);
            // Second row, 29 pixels lower: the alarm ID box, then its title on the left, then the
            // alarm text box on the right.
            rectPosition = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 60, mYCursor, 41, iRowHeight + 1);
            gradientRectangle = new GradientRectangleEntity(rectPosition)
            {
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            Drawer.Draw(gradientRectangle);

            // The alarm ID is zero-padded to at least three digits: 5 becomes "005", 42 becomes
            // "042", and 1234 is unchanged.
            string_result = dataToDisplay.iAlarmID.ToString().PadLeft(3,'0');
            fontNumber = 1;
            TxtRec = m_FontDrawer.CalculateTextPosition(rectPosition, Fonts.FontDrawer.en_TextAlignment.MiddleCenter, string_result, fontNumber);
            SimpleText1 = new SimpleTextEntity(TxtRec.Left, TxtRec.Top, string_result, m_FontDrawer, fontNumber, 6, 103, -1, false);
            Drawer.Draw(SimpleText1);


            rectPosition = new Rectangle((RemotePLC.DisplayWidth - 320) / 2, mYCursor, 61, iRowHeight + 1);
            string_result = "";
            // The ID title uses the same left column and centering as the group title one row
            // above.
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayID, out string_result, out fontNumber, Plc);
            TxtRec = m_FontDrawer.CalculateTextPosition(rectPosition, Fonts.FontDrawer.en_TextAlignment.MiddleCenter, string_result, fontNumber);
            SimpleText1 = new SimpleTextEntity(TxtRec.Left, TxtRec.Top, string_result, m_FontDrawer, fontNumber, 6, 104, -1, false);
            Drawer.Draw(SimpleText1);

            gradientRectangle = new GradientRectangleEntity()
            {
                Left = ((RemotePLC.DisplayWidth - 320) / 2 + 105),
                Top = mYCursor,
                Width = 206,
                Height = iRowHeight + 1,
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
            };
            Drawer.Draw(gradientRectangle);

            //draw text inside alarm text box
            rectPosition = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 100, mYCursor, 211, iRowHeight + 1);
            string_result = "";
            Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iAlarmStrID, out string_result, out fontNumber, Plc);
            // The centering area starts at offset 100 and is 211 wide, not the drawn box's 105 and
            // 206. X is then fixed at offset 111, as for the group description, so only the
            // vertical centering takes effect.
            TxtRec = m_FontDrawer.CalculateTextPosition(rectPosition, Fonts.FontDrawer.en_TextAlignment.MiddleCenter, string_result, fontNumber);
            TxtRec.X = (RemotePLC.DisplayWidth - 320) / 2 + 111;
            SimpleText1 = new SimpleTextEntity(TxtRec.Left, TxtRec.Top, string_result, m_FontDrawer, fontNumber, 6, 103, -1, false);
            Drawer.Draw(SimpleText1);


            mYCursor += (iRowHeight + 5);
            //draw title for date time
            rectPosition = new Rectangle((RemotePLC.DisplayWidth - 320) / 2, mYCursor, 61, iRowHeight + 1);
            string_result = "";
            // Third row: the date title, then one wide box from offset 60 to 311 that holds both
            // the date and the time.
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayDate, out string_result, out fontNumber, Plc);
            TxtRec = m_FontDrawer.CalculateTextPosition(rectPosition, Fonts.FontDrawer.en_TextAlignment.MiddleCenter, string_result, fontNumber);
            SimpleText1 = new SimpleTextEntity(TxtRec.Left, TxtRec.Top, string_result, m_FontDrawer, fontNumber, 6, 104, -1, false);
            Drawer.Draw(SimpleText1);

            //draw date, year rectangle
            rectPosition = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 60, mYCursor, 251, iRowHeight + 1);
            gradientRectangle = new GradientRectangleEntity(rectPosition)
            {
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            Drawer.Draw(gradientRectangle);
            
            //draw date
            //split the date and time from the encoded byte array
            Array.Copy(dataToDisplay.byDateTime,0,timeTmp,0, timeTmp.Length);
            // This splits the 8-byte byDateTime: bytes 0..3 go to timeTmp and bytes 4..7 to
            // dateTmp. byDateTime needs at least 8 bytes or Array.Copy throws ArgumentException.
            Array.Copy(dataToDisplay.byDateTime,4,dateTmp,0,dateTmp.Length);
            // The date format comes from tAGP.byDateFormat cast to en_DateFormat, while the time
            // here is fixed to hours and minutes. Two spaces separate the date from the time, for
            // example a date followed by "  14:05" in that format.
            string_result = convertDateByteArrayToString(dateTmp, (GraphicColorVisionPresenter.en_DateFormat)m_AlarmsDluStruct.tAGP.byDateFormat) + "  " + convertTimeByteArrayToString(timeTmp,GraphicColorVisionPresenter.en_TimeFormat.HH_MM);
            fontNumber = 1;
            TxtRec = m_FontDrawer.CalculateTextPosition(rectPosition, Fonts.FontDrawer.en_TextAlignment.MiddleCenter, string_result, fontNumber);
            SimpleText1 = new SimpleTextEntity(TxtRec.Left, TxtRec.Top, string_result, m_FontDrawer, fontNumber, 6, 103, -1, false);
            Drawer.Draw(SimpleText1);
            
            
            mYCursor += (iRowHeight + 5);
            

            //Draw Count box
            rectPosition = new Rectangle((RemotePLC.DisplayWidth - 320) / 2, mYCursor, 61, iRowHeight + 1);
            string_result = "";
            // Fourth row: the count title, a 41-pixel value box, and to its right the tall details
            // box.
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayCount, out string_result, out fontNumber, Plc);
            TxtRec = m_FontDrawer.CalculateTextPosition(rectPosition, Fonts.FontDrawer.en_TextAlignment.MiddleCenter, string_result, fontNumber);
            SimpleText1 = new SimpleTextEntity(TxtRec.Left, TxtRec.Top, string_result, m_FontDrawer, fontNumber, 6, 104, -1, false);
            Drawer.Draw(SimpleText1);


            rectPosition = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 60, mYCursor, 41, iRowHeight + 1);
            gradientRectangle = new GradientRectangleEntity(rectPosition)
            {
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            Drawer.Draw(gradientRectangle);
            
            // The count is printed as is, with no padding, unlike the group and alarm IDs.
            string_result = dataToDisplay.iCount.ToString();
            fontNumber = 1;
            TxtRec = m_FontDrawer.CalculateTextPosition(rectPosition, Fonts.FontDrawer.en_TextAlignment.MiddleCenter, string_result, fontNumber);
            SimpleText1 = new SimpleTextEntity(TxtRec.Left, TxtRec.Top, string_result, m_FontDrawer, fontNumber, 6, 103, -1, false);
            Drawer.Draw(SimpleText1);



            //Display details
            rectPosition = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 104, mYCursor, 207, 71);
            // The details box shares the count row's top and is 71 pixels high. It reaches past
            // the next row, whose boxes stay in the columns left of offset 104.
            gradientRectangle = new GradientRectangleEntity(rectPosition)
            {
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            Drawer.Draw(gradientRectangle);

            // Info text is optional: a negative iInfoStrID leaves the details box empty. Otherwise
            // the text starts at the top-left of the box inset by 4 pixels on each side, so 207 by
            // 71 becomes 199 by 63.
            if (dataToDisplay.iInfoStrID > -1)
            {
                //Draw detail text
                rectPosition = new Rectangle(rectPosition.Left + 4, rectPosition.Top + 4, rectPosition.Width - 8, rectPosition.Height - 8);

                string_result = "";
                Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iInfoStrID, out string_result, out fontNumber, Plc);
                TxtRec = m_FontDrawer.CalculateTextPosition(rectPosition, Fonts.FontDrawer.en_TextAlignment.LeftUp, string_result, fontNumber);
                SimpleText1 = new SimpleTextEntity(TxtRec.Left, TxtRec.Top, string_result, m_FontDrawer, fontNumber, 6, 103, -1, false);
                Drawer.Draw(SimpleText1);
            }

            //Draw on line/off line image
            ByteBits bits = new ByteBits(dataToDisplay.byBitmap);


            //draw on image
            if (bits[0] != 0)
            {
                // Drawn only when bits[0] of the ByteBits built from byBitmap is non-zero.
                // rectPosition is the last rectangle assigned: the inset one when info text was
                // drawn, otherwise the outer details box. The image therefore lands 4 pixels
                // further left and 4 lower when info text is present.
                m_ImageDrawer.DrawSystemImage((int)Definitions.en_SystemImageIndexes.Indicator_000, (int)rectPosition.Right - 33, (int)rectPosition.Top);
            }
            //display data that relates to active bit
            mYCursor += (iRowHeight + 5);
            // Last row, 29 pixels below the count row, placed in the left columns beside the
            // details box.
            rectPosition = new Rectangle((RemotePLC.DisplayWidth - 320) / 2, mYCursor, 61, iRowHeight + 1);
            string_result = "";
            // The active title uses the same left column and centering as the other row titles.
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayActive, out string_result, out fontNumber, Plc);
            TxtRec = m_FontDrawer.CalculateTextPosition(rectPosition, Fonts.FontDrawer.en_TextAlignment.MiddleCenter, string_result, fontNumber);
            SimpleText1 = new SimpleTextEntity(TxtRec.Left, TxtRec.Top, string_result, m_FontDrawer, fontNumber, 6, 104, -1, false);
            Drawer.Draw(SimpleText1);


            gradientRectangle = new GradientRectangleEntity()
            {
                Left = ((RemotePLC.DisplayWidth - 320) / 2 + 60),
                Top = mYCursor,
                Width = 41,
                Height = iRowHeight + 1,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            Drawer.Draw(gradientRectangle);
            
            Byte active=dataToDisplay.byActive;
            // iPriorityStringID now holds the acknowledgement string: a byActive of zero selects
            // iAckNoStrID, and any other value selects iAckYesStrID.
            if (active == 0)
            {
                iPriorityStringID = m_AlarmsDluStruct.tADS.iAckNoStrID;
            }
            else
            {
                iPriorityStringID = m_AlarmsDluStruct.tADS.iAckYesStrID;
            }

            rectPosition = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 60, mYCursor, 41, iRowHeight + 1);
            string_result = "";
            // The chosen text is centered in the 41-pixel value box drawn just above it.
            Utils.ReadStorageStringParamsFromPlc(iPriorityStringID, out string_result, out fontNumber, Plc);
            TxtRec = m_FontDrawer.CalculateTextPosition(rectPosition, Fonts.FontDrawer.en_TextAlignment.MiddleCenter, string_result, fontNumber);
            SimpleText1 = new SimpleTextEntity(TxtRec.Left, TxtRec.Top, string_result, m_FontDrawer, fontNumber, 6, 103, -1, false);
            Drawer.Draw(SimpleText1);
            
            return;
        }
        
        
        
        /// <summary>
		/// Draw the alarm details display in the image based style
		/// </summary>
		/// <param name="dataToDisplay">The data to display</param>
		private void drawAlarmDetailsDisplayElementV2(Utils.AlarmDetails dataToDisplay)
		{
            string string_result;
            int fontNumber;
		    Byte[] dateTmp = new Byte[4];
		    Byte[] timeTmp = new Byte[4];

		    SimpleTextEntity SimpleText1;
            int iPriorityStringID = 0;

            // The background image is drawn first, sized to the display, then two button images at
            // fixed positions. Every later element uses absolute coordinates rather than a
            // centered frame, so horizontal positions do not change with display width.
            m_ImageDrawer.DrawImageByIndex((int)Definitions.en_SystemImageIndexes.W_SCR_AlarmsColor, 0, 0, RemotePLC.DisplayWidth, RemotePLC.DisplayHeight);
            m_ImageDrawer.DrawImageByIndex((int)Definitions.en_SystemImageIndexes.ButtonYellowL_03, 230, 0, 0, 0);
            m_ImageDrawer.DrawImageByIndex((int)Definitions.en_SystemImageIndexes.ButtonBlue_03, 680, 5, 0, 0);


            //draw alarm priority box
            GraphicColorVisionPresenter.en_Priority alarmPriority = (GraphicColorVisionPresenter.en_Priority)dataToDisplay.byPriority;
            // Same mapping as the frame layout: an unknown priority yields -1, and the priority
            // value is then not drawn.
            switch (alarmPriority)
            {
                case GraphicColorVisionPresenter.en_Priority.Low:
                    iPriorityStringID = m_AlarmsDluStruct.tADS.iPriorityLowStrID;
                    break;
                case GraphicColorVisionPresenter.en_Priority.Medium:
                    iPriorityStringID = m_AlarmsDluStruct.tADS.iPriorityMedStrID;
                    break;
                case GraphicColorVisionPresenter.en_Priority.High:
                    iPriorityStringID = m_AlarmsDluStruct.tADS.iPriorityHiStrID;
                    break;
                case GraphicColorVisionPresenter.en_Priority.Emergency:
                    iPriorityStringID = m_AlarmsDluStruct.tADS.iPriorityCriStrID;
                    break;
                default:
                    iPriorityStringID = -1;
                    break;
            }

		    int yCoordinate=165;
		    // Vertical positions come in pairs: one for a display exactly 480 pixels high and
		    // another for any other height. Here 165 becomes 100, a 65-pixel shift.
		    if (RemotePLC.DisplayHeight == 480)
		    {
		        yCoordinate = 100;
		    }
            if (iPriorityStringID != -1)
            {
                string_result = "";
                Utils.ReadStorageStringParamsFromPlc(iPriorityStringID, out string_result, out fontNumber, Plc);
                // The priority value at x 480 and its title at x 410 share this line with the
                // alarm ID title at 320 and the ID value at 365, which are drawn further down.
                SimpleText1 = new SimpleTextEntity(480, yCoordinate, string_result, m_FontDrawer, fontNumber, 6, 96, -1, true);
                Drawer.Draw(SimpleText1);
            }
            string_result = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayPriority, out string_result, out fontNumber, Plc);
            SimpleText1 = new SimpleTextEntity(410, yCoordinate, string_result, m_FontDrawer, fontNumber, 7, 96, -1, true);
            Drawer.Draw(SimpleText1);


            string_result = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayAlarm, out string_result, out fontNumber, Plc);
            // The screen title at x 350 and the Esc text at x 720 stay at y 15 whatever the
            // display height.
            SimpleText1 = new SimpleTextEntity(350, 15, string_result, m_FontDrawer, fontNumber, 7, 0, -1, true);
            Drawer.Draw(SimpleText1);


            string_result = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSEsc, out string_result, out fontNumber, Plc);
            SimpleText1 = new SimpleTextEntity(720, 15, string_result, m_FontDrawer, fontNumber, 6, 96, -1, true);
            Drawer.Draw(SimpleText1);


            //Draw Group title left box
            string_result = "";
            // The group row is at 198, or 133 on a 480-high display. Its title comes from
            // iSSAlarmSecDisplayGroupID, not the group title string used by the frame layout.
            yCoordinate = 198;
            if (RemotePLC.DisplayHeight == 480)
            {
                yCoordinate = 133;
            }
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayGroupID, out string_result, out fontNumber, Plc);
            SimpleText1 = new SimpleTextEntity(250, yCoordinate, string_result, m_FontDrawer, fontNumber, 6, 96, -1, true);
            Drawer.Draw(SimpleText1);


            //Populate Group ID
            string_result = dataToDisplay.byGroupID.ToString().PadLeft(2, '0');
            // The group ID is zero-padded to two digits in font 1, as in the frame layout. The
            // group description follows it at x 380.
            fontNumber = 1;
            SimpleText1 = new SimpleTextEntity(340, yCoordinate, string_result, m_FontDrawer, fontNumber, 6, 96, -1, true);
            Drawer.Draw(SimpleText1);


            //Populate Group des
            string_result = "";
            Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iGroupStrID, out string_result, out fontNumber, Plc);
            SimpleText1 = new SimpleTextEntity(380, yCoordinate, string_result, m_FontDrawer, fontNumber, 6, 96, -1, true);
            Drawer.Draw(SimpleText1);
            



            //draw next row with title font and the alarm id
            yCoordinate = 165;
            // This resets y to the priority line, so the alarm ID and its title share that line
            // with the priority fields.
            if (RemotePLC.DisplayHeight == 480)
            {
                yCoordinate = 100;
            }
            string_result = dataToDisplay.iAlarmID.ToString().PadLeft(3, '0');
            fontNumber = 1;
            SimpleText1 = new SimpleTextEntity(365, yCoordinate, string_result, m_FontDrawer, fontNumber, 6, 96, -1, true);
            Drawer.Draw(SimpleText1);

            string_result = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayID, out string_result, out fontNumber, Plc);
            SimpleText1 = new SimpleTextEntity(320, yCoordinate, string_result, m_FontDrawer, fontNumber, 7, 96, -1, true);
            Drawer.Draw(SimpleText1);


            //draw text inside alarm text box
            string_result = "";
            yCoordinate = 142;
            // The alarm text sits above the priority line, at 142 or 80, a 62-pixel shift.
            if (RemotePLC.DisplayHeight == 480)
            {
                yCoordinate = 80;
            }
            Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iAlarmStrID, out string_result, out fontNumber, Plc);
            SimpleText1 = new SimpleTextEntity(370, yCoordinate, string_result, m_FontDrawer, fontNumber, 96, 0, -1, true);
            Drawer.Draw(SimpleText1);
            



            //draw title for date time
            string_result = "";
            yCoordinate = 225;
            if (RemotePLC.DisplayHeight == 480)
            {
                yCoordinate = 165;
            }
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayDate, out string_result, out fontNumber, Plc);
            SimpleText1 = new SimpleTextEntity(250, yCoordinate, string_result, m_FontDrawer, fontNumber, 6, 0, -1, true);
            Drawer.Draw(SimpleText1);


            string_result = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayTimeOn, out string_result, out fontNumber, Plc);
            // This removes every occurrence of " On" from the time title, so "Time On" reads
            // "Time". Text without that exact sequence, including the leading space and capital O,
            // is left unchanged.
            string_result = string_result.Replace(" On", "");
            SimpleText1 = new SimpleTextEntity(350, yCoordinate, string_result, m_FontDrawer, fontNumber, 6, 0, -1, true);
            Drawer.Draw(SimpleText1);
            
            //draw date
            //split the date and time from the encoded byte array
            Array.Copy(dataToDisplay.byDateTime, 0, timeTmp, 0, timeTmp.Length);
            // Same 8-byte split as the frame layout: time from bytes 0..3, date from bytes 4..7.
            Array.Copy(dataToDisplay.byDateTime, 4, dateTmp, 0, dateTmp.Length);
            yCoordinate = 260;
            if (RemotePLC.DisplayHeight == 480)
            {
                yCoordinate = 200;
            }
            string_result = convertDateByteArrayToString(dateTmp, (GraphicColorVisionPresenter.en_DateFormat)m_AlarmsDluStruct.tAGP.byDateFormat);
            fontNumber = 1;
            SimpleText1 = new SimpleTextEntity(250, yCoordinate, string_result, m_FontDrawer, fontNumber, 6, 0, -1, true);
            Drawer.Draw(SimpleText1);

            // Unlike the frame layout, the date and time are separate texts and the time includes
            // seconds, both in font 1.
            string_result = convertTimeByteArrayToString(timeTmp, GraphicColorVisionPresenter.en_TimeFormat.HH_MM_SS) ;
            SimpleText1 = new SimpleTextEntity(350, yCoordinate, string_result, m_FontDrawer, fontNumber, 6, 0, -1, true);
            Drawer.Draw(SimpleText1);
            
          
            //Draw Count box
            string_result = "";
            yCoordinate = 225;
            if (RemotePLC.DisplayHeight == 480)
            {
                yCoordinate = 165;
            }
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayCount, out string_result, out fontNumber, Plc);
            SimpleText1 = new SimpleTextEntity(500, yCoordinate, string_result, m_FontDrawer, fontNumber, 6, 0, -1, true);
            Drawer.Draw(SimpleText1);


            string_result = dataToDisplay.iCount.ToString();
            fontNumber = 1;
            yCoordinate = 260;
            if (RemotePLC.DisplayHeight == 480)
            {
                yCoordinate = 200;
            }
            // The count value is placed at x 515, 15 pixels right of its title at 500, and printed
            // without padding.
            SimpleText1 = new SimpleTextEntity(515, yCoordinate, string_result, m_FontDrawer, fontNumber, 6, 0, -1, true);
            Drawer.Draw(SimpleText1);

            
          
            //Display details
            yCoordinate = 290;
            if (RemotePLC.DisplayHeight == 480)
            {
                yCoordinate = 230;
            }
            // The details title from iSSAlarmFirstDisplayDetails is drawn on every call, at 290 or
            // 230. The info text below it, at 380 or 320, appears only for a non-negative
            // iInfoStrID.
            int strId = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayDetails;
            string_result = "";
            fontNumber = 0;
            Utils.ReadStorageStringParamsFromPlc(strId, out string_result, out fontNumber, Plc);
            SimpleText1 = new SimpleTextEntity(290, yCoordinate, string_result, m_FontDrawer, fontNumber, 3, 0, -1, true);
            Drawer.Draw(SimpleText1);

            yCoordinate = 380;
            if (RemotePLC.DisplayHeight == 480)
            {
                yCoordinate = 320;
            }
            if (dataToDisplay.iInfoStrID > -1)
            {
                
                string_result = "";
                Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iInfoStrID, out string_result, out fontNumber, Plc);
                SimpleText1 = new SimpleTextEntity(330, yCoordinate, string_result, m_FontDrawer, fontNumber, 7, 0, -1, true);
                Drawer.Draw(SimpleText1);
            }

            //draw bit related data
            Byte active = dataToDisplay.byActive;
            // byActive chooses between the white and red circle images at x 125, y = DisplayHeight
            // / 2 (240 on a 480-high display). Only a non-zero byActive reads and draws the active
            // title, at 400 or 340.
            if (active == 0)
            {
                //off or undefined
                m_ImageDrawer.DrawImageByIndex((int)Definitions.en_SystemImageIndexes.CircleWhite_01, 125, (RemotePLC.DisplayHeight/2), 0, 0);
            }
            else
            {
                string_result = "";
                Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayActive, out string_result, out fontNumber, Plc);
                m_ImageDrawer.DrawImageByIndex((int)Definitions.en_SystemImageIndexes.CircleRed_01, 125, (RemotePLC.DisplayHeight / 2), 0, 0);

                yCoordinate = 400;
                if (RemotePLC.DisplayHeight == 480)
                {
                    yCoordinate = 340;
                }
                SimpleText1 = new SimpleTextEntity(150, yCoordinate, string_result, m_FontDrawer, fontNumber, 6, 0, -1, true);
                Drawer.Draw(SimpleText1);
            }

			return;
		}
    }
}
