/*
 * Draws the alarms list screen of the remote operator panel: the fixed background, buttons and
 * column headers, and one row per alarm record in either of two layouts. Every text label is
 * fetched from PLC storage by string ID through Utils.ReadStorageStringParamsFromPlc, which hands
 * back both the text and a font index. The text is then wrapped in a SimpleTextEntity and passed
 * to Drawer.Draw. The record drawers take the row's top Y by reference and advance it by their row
 * height, so consecutive rows can be drawn by reusing one variable. String IDs all come from
 * m_AlarmsDluStruct, so it must be filled before any of these methods run.
 */
using System;
using Communication;
using Xamarin.Forms;
using Evteria.RemoteOperator.ImageHandler;
using Evteria.RemoteOperator.Entities;
using Evteria.RemoteOperator.Fonts;
using Evteria.ComDriver;

namespace Evteria.RemoteOperator.Presenters
{
    public partial class GraphicColorVisionPresenter : Presenter
    {
        #region private methods
        /// <summary>
        /// Paints the fixed parts of the V2 list, covering the whole display first so later
        /// elements overlay it. The header X positions line up with the columns
        /// drawSingleAlarmRecordV2 uses: time at 330, date at 400, activity at 470 and details at
        /// 630.
        /// </summary>
        private void drawAlarmsListDisplayStaticElementsV2()
        {
            int iFontIndex = 0;
            string sStr = "";

            // clear background
            m_ImageDrawer.DrawImageByIndex((int)SystemImages.AlarmInGroupBackground, 0, 0, RemotePLC.DisplayWidth, RemotePLC.DisplayHeight);
            //draw back arrow
            m_ImageDrawer.DrawImageByIndex((int)SystemImages.AlarmEscButton, 680, 5, 0, 0);
            //draw the button under the SortBy label
            m_ImageDrawer.DrawImageByIndex((int)SystemImages.AlarmEmptyButton, 680, RemotePLC.DisplayHeight - 40, 0, 0);

            // Print SortBy
            short iTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayReset;
            sStr = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sStr, out iFontIndex, Plc);
            // The font index returned by the read is replaced with 1 before this label is drawn.
            iFontIndex = 1;
            // The label sits 10 px below the top of the empty button drawn at DisplayHeight - 40,
            // so the text lands on that button.
            SimpleTextEntity entity = new SimpleTextEntity(720, RemotePLC.DisplayHeight - 30, sStr, m_FontDrawer, iFontIndex, 6, 96, -1, true);
            Drawer.Draw(entity);

            // Print Active Alarms
            iTextID = m_AlarmsDluStruct.tADS.iSSAlarmSecActiveAlarms;
            sStr = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sStr, out iFontIndex, Plc);
            // Passes 0xFF in the argument position where every other header label passes 6.
            entity = new SimpleTextEntity(300, 15, sStr, m_FontDrawer, iFontIndex, 0xFF, 96, -1, true);
            Drawer.Draw(entity);

            // Print ESC
            iTextID = m_AlarmsDluStruct.tADS.iSSEsc;
            sStr = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sStr, out iFontIndex, Plc);
            // Placed at (720, 15) so the text overlays the escape button image drawn at (680, 5).
            entity = new SimpleTextEntity(720, 15, sStr, m_FontDrawer, iFontIndex, 6, 96, -1, true);
            Drawer.Draw(entity);

            // draw Header lines
            // Print Alarm ID
            iTextID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayID;
            sStr = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sStr, out iFontIndex, Plc);
            entity = new SimpleTextEntity(55, 60, sStr, m_FontDrawer, iFontIndex, 6, 96, -1, true);
            Drawer.Draw(entity);

            // Print Alarm Name
            iTextID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayAlarmName;
            sStr = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sStr, out iFontIndex, Plc);
            entity = new SimpleTextEntity(180, 60, sStr, m_FontDrawer, iFontIndex, 6, 96, -1, true);
            Drawer.Draw(entity);

            // Print time On
            iTextID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayTimeOn;
            sStr = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sStr, out iFontIndex, Plc);
            // Shortens the header by removing the case-sensitive substring " On" wherever it
            // occurs; for example "Time On" becomes "Time".
            sStr = sStr.Replace(" On", "");
            entity = new SimpleTextEntity(330, 60, sStr, m_FontDrawer, iFontIndex, 6, 96, -1, true);
            Drawer.Draw(entity);

            // Print Date
            iTextID = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayDate;
            sStr = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sStr, out iFontIndex, Plc);
            entity = new SimpleTextEntity(400, 60, sStr, m_FontDrawer, iFontIndex, 6, 96, -1, true);
            Drawer.Draw(entity);

            // Print WAS ACTIVE
            iTextID = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayActive;
            sStr = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sStr, out iFontIndex, Plc);
            entity = new SimpleTextEntity(470, 60, sStr, m_FontDrawer, iFontIndex, 6, 96, -1, true);
            Drawer.Draw(entity);

            // Print Priority
            iTextID = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayPriority;
            sStr = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sStr, out iFontIndex, Plc);
            entity = new SimpleTextEntity(540, 60, sStr, m_FontDrawer, iFontIndex, 6, 96, -1, true);
            Drawer.Draw(entity);

            // Print Details
            iTextID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayDetails;
            sStr = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sStr, out iFontIndex, Plc);
            entity = new SimpleTextEntity(630, 60, sStr, m_FontDrawer, iFontIndex, 6, 96, -1, true);
            Drawer.Draw(entity);

            // Print ACK
            iTextID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayAck;
            sStr = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sStr, out iFontIndex, Plc);
            entity = new SimpleTextEntity(730, 60, sStr, m_FontDrawer, iFontIndex, 6, 96, -1, true);
            Drawer.Draw(entity);
        }

        /// <summary>
        /// Draws one row inside a 320 px wide panel centred on the display, whose left edge is
        /// (DisplayWidth - 320) / 2; an 800 px display would give 240. The cells sit 5 px below the
        /// row top at offsets +5 (ID, 36 wide), +43 (time, 60 wide), +105 (ACK, 23 wide) and +130
        /// (name, 149 wide), with the priority icon at +282. Cell backgrounds take the record's
        /// byColorBack cast to a gradient colour.
        /// </summary>
        private void drawSingleAlarmRecord(ref int recordStart, Utils.AlarmRecord alarmRecord)
        {
            int iRecordHight, iCellHeight;
            iRecordHight = 35;
            iCellHeight = 24;
            DrawingUtils.en_ButtonState state = DrawingUtils.en_ButtonState.Pressed;
            int iFontIndex = 0;
            int iStrID = 0;
            string sStr;
            SimpleTextEntity textEntity;
            byte[] TimeByte = new byte[4];
            // Starts as the low-priority icon and is replaced only when the priority check below
            // succeeds.
            int priorityImage = DrawingUtils.en_SystemIcons.NonCriticalAlarm; // low
            // main rectangle
            var rect = new GradientRectangleEntity { Left = (RemotePLC.DisplayWidth - 320) / 2, Top = recordStart, Width = 320, Height = iRecordHight + 1, ButtonState = DrawingUtils.en_ButtonState.Unpressed, GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame };
            Drawer.Draw(rect);

            // id background
            var rect1 = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 5, 5 + recordStart, 36, iCellHeight + 1);
            rect = new GradientRectangleEntity(rect1) {  ButtonState = state, GradientPivotColors = (DrawingUtils.en_GradientPivotColors)alarmRecord.byColorBack };
            Drawer.Draw(rect);
            // id
            sStr = alarmRecord.iID.ToString().PadLeft(3, '0');
            // iFontIndex is 0 at this point. Later it is overwritten by the font index each string
            // read returns, and that value is then used for positioning and drawing.
            var coords = m_FontDrawer.CalculateTextPosition(rect1, FontDrawer.en_TextAlignment.MiddleCenter, sStr, iFontIndex);
            // The ID was zero-padded to three digits, so 7 becomes "007"; IDs above 999 keep all
            // their digits and are not cut.
            textEntity = new SimpleTextEntity(coords.Left, coords.Top, sStr, m_FontDrawer, iFontIndex, alarmRecord.byColorFore, alarmRecord.byColorBack, -1, false);
            Drawer.Draw(textEntity);

            // time background
            rect1 = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 43, 5 + recordStart, 60, iCellHeight + 1);
            rect = new GradientRectangleEntity(rect1) {  ButtonState = state, GradientPivotColors = (DrawingUtils.en_GradientPivotColors)alarmRecord.byColorBack };
            Drawer.Draw(rect);
            // time in string
            Array.Copy(alarmRecord.byTimeOn, 0, TimeByte, 0, TimeByte.Length);
            // Only the first four bytes of byTimeOn are used here, formatted as a time of day;
            // Array.Copy throws if byTimeOn is shorter than four bytes.
            sStr = convertTimeByteArrayToString(TimeByte, en_TimeFormat.HH_MM_SS);
            coords = m_FontDrawer.CalculateTextPosition(rect1, FontDrawer.en_TextAlignment.MiddleCenter, sStr, iFontIndex);
            textEntity = new SimpleTextEntity(coords.Left, coords.Top, sStr, m_FontDrawer, iFontIndex, alarmRecord.byColorFore, alarmRecord.byColorBack, -1, false);
            Drawer.Draw(textEntity);

            // ACK background
            rect = new GradientRectangleEntity { Left = (RemotePLC.DisplayWidth - 320) / 2 + 105, Top = 5 + recordStart, Width = 23, Height = iCellHeight + 1, ButtonState = state, GradientPivotColors = (DrawingUtils.en_GradientPivotColors)alarmRecord.byColorBack };
            Drawer.Draw(rect);
            // ack var
            switch (alarmRecord.byAckStatus)
            {
                // Status 1 selects the "yes" string and 2 the "no" string. Any other value yields
                // -1, which leaves the ACK cell showing only its background.
                case 1: iStrID = m_AlarmsDluStruct.tADS.iAckYesStrID; break;
                case 2: iStrID = m_AlarmsDluStruct.tADS.iAckNoStrID; break;
                default: iStrID = -1; break;
            }
            // ACK display
            if (iStrID != -1)
            {
                rect1 = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 106, 5 + recordStart, 22, iCellHeight + 1);
                sStr = "";
                Utils.ReadStorageStringParamsFromPlc(iStrID, out sStr, out iFontIndex, Plc);
                coords = m_FontDrawer.CalculateTextPosition(rect1, FontDrawer.en_TextAlignment.MiddleCenter, sStr, iFontIndex);
                textEntity = new SimpleTextEntity(coords.Left, coords.Top, sStr, m_FontDrawer, iFontIndex, alarmRecord.byColorFore, alarmRecord.byColorBack, -1, false);
                Drawer.Draw(textEntity);
            }

            // Alarm Name backGround
            rect1 = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 130, 5 + recordStart, 149, iCellHeight + 1);
            rect = new GradientRectangleEntity(rect1) { ButtonState = state, GradientPivotColors = (DrawingUtils.en_GradientPivotColors)alarmRecord.byColorBack };
            Drawer.Draw(rect);
            // Alarm Name
            sStr = "";
            Utils.ReadStorageStringParamsFromPlc(alarmRecord.iStrID, out sStr, out iFontIndex, Plc);
            coords = m_FontDrawer.CalculateTextPosition(rect1, FontDrawer.en_TextAlignment.MiddleCenter, sStr, iFontIndex);
            // CalculateTextPosition still supplies the vertical centring, but X is forced to 5 px
            // inside the cell, so the name is left-aligned rather than centred.
            coords.X = rect1.Left + 5;
            textEntity = new SimpleTextEntity(coords.Left, coords.Top, sStr, m_FontDrawer, iFontIndex, alarmRecord.byColorFore, alarmRecord.byColorBack, -1, false);
            Drawer.Draw(textEntity);

            // Only the value ByteBits returns for index 0 of byPriority decides the icon; any
            // nonzero result selects the critical icon.
            ByteBits priority = new ByteBits(alarmRecord.byPriority);
            if (priority[0] != 0)
            {
                priorityImage = DrawingUtils.en_SystemIcons.CriticalAlarm; // high
            } // else leave low priority
            m_ImageDrawer.DrawSystemImage(priorityImage, ((RemotePLC.DisplayWidth - 320) / 2) + 282, recordStart + 5);

            // The frame is drawn 36 px tall but the row advances 35, so adjacent row frames
            // overlap by one pixel.
            recordStart += iRecordHight;
        }
        /// <summary>
        /// Draws a row straight onto the list background with no cell rectangles, using fixed X
        /// columns under the headers from drawAlarmsListDisplayStaticElementsV2. All text except
        /// the priority uses font index 1. Images are drawn 5 to 7 px above recordStart, relative
        /// to the text row.
        /// </summary>
        private void drawSingleAlarmRecordV2(ref int recordStart, Utils.AlarmRecord alarmRecord)
        {
            int iRecordHight;
            iRecordHight = 32;
            int iFontIndex = 0;
            int iStrID = 0;
            string sStr;
            SimpleTextEntity textEntity;
            byte[] TimeByte = new byte[4];
            
            // id
            sStr = alarmRecord.iID.ToString().PadLeft(3, '0');
            textEntity = new SimpleTextEntity(60, recordStart, sStr, m_FontDrawer, 1, 6, 0, -1,true);
            Drawer.Draw(textEntity);
            
            // time
            Array.Copy(alarmRecord.byTimeOn, 0, TimeByte, 0, TimeByte.Length);
            sStr = convertTimeByteArrayToString(TimeByte, en_TimeFormat.HH_MM_SS);
            textEntity = new SimpleTextEntity(330, recordStart, sStr, m_FontDrawer, 1, 6, 0, -1,true);
            Drawer.Draw(textEntity);
            
            // date
            Array.Copy(alarmRecord.byTimeOn, 4, TimeByte, 0, TimeByte.Length);
            // Bytes 4 to 7 of byTimeOn are the date, reusing the same 4-byte buffer, so byTimeOn
            // needs at least 8 bytes. The format comes from the configured tAGP.byDateFormat.
            sStr = convertDateByteArrayToString(TimeByte, (en_DateFormat)m_AlarmsDluStruct.tAGP.byDateFormat);
            textEntity = new SimpleTextEntity(400, recordStart, sStr, m_FontDrawer, 1, 6, 0, -1,true);
            Drawer.Draw(textEntity);
            
            // ack
            if (alarmRecord.byAckStatus == 1)
            {
                // Only status 1 draws the acknowledged image; every other status leaves this
                // column empty, unlike drawSingleAlarmRecord, which also shows text for status 2.
                m_ImageDrawer.DrawImageByIndex((int)SystemImages.AlarmAckButtonSmallWithV, 715, recordStart-7, 0, 0);
            }
            
            // description
            sStr = "";
            Utils.ReadStorageStringParamsFromPlc(alarmRecord.iStrID, out sStr, out iFontIndex, Plc);
            // Caps the description at 26 characters: a 30-character name keeps its first 26, and a
            // name of exactly 26 is unchanged.
            if (sStr.Length >= 26)
            {
                sStr = sStr.Substring(0, 26);
            }
            textEntity = new SimpleTextEntity(150, recordStart, sStr, m_FontDrawer, 1, 6, 0, -1,true);
            Drawer.Draw(textEntity);
            
            // priority
            switch ((en_Priority)alarmRecord.byPriority)
            {
                case en_Priority.Low: iStrID = m_AlarmsDluStruct.tADS.iPriorityLowStrID; break;
                case en_Priority.Medium: iStrID = m_AlarmsDluStruct.tADS.iPriorityMedStrID; break;
                case en_Priority.High: iStrID = m_AlarmsDluStruct.tADS.iPriorityHiStrID; break;
                case en_Priority.Emergency: iStrID = m_AlarmsDluStruct.tADS.iPriorityCriStrID; break;
                default: iStrID = -1;break;
            }
            if (iStrID != -1)
            {
                // Overwrites both sStr and iFontIndex, which still held the description and its
                // font.
                Utils.ReadStorageStringParamsFromPlc(iStrID, out sStr, out iFontIndex, Plc);
                // The font index read with the priority string is used here. The
                // other columns in this row use a fixed 1.
                textEntity = new SimpleTextEntity(550, recordStart, sStr, m_FontDrawer, iFontIndex, 6, 0, -1,true);
                Drawer.Draw(textEntity);
            }
            
            // active alarms
            SystemImages activityImage;
            // A nonzero bySpare01 selects the active icon and zero the inactive one, drawn in the
            // column under the "was active" header.
            if(alarmRecord.bySpare01 != 0)
            {
                activityImage = SystemImages.AlarmActiveSmall;
            }
            else
            {
                activityImage = SystemImages.AlarmInactiveSmall;
            }
            m_ImageDrawer.DrawImageByIndex((int)activityImage, (470), recordStart - 7, 0, 0);
                        
            // details button
            m_ImageDrawer.DrawImageByIndex((int)SystemImages.AlarmDetailsButton, (630), recordStart-5, 0, 0);
                        
            // Advances by the 32 px row height so the next call draws directly below this row.
            recordStart += iRecordHight;
        }
        #endregion
    }
}
