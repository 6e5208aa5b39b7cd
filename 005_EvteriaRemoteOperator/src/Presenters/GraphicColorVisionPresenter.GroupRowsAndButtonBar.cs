/*
 * Draws the alarm screens of a remote controller display: one alarm-group row at a time, the
 * conditional bottom button bar, and the fixed header of the alarms list. There are two layouts.
 * The first centres a 320x240 panel with the offsets (DisplayWidth - 320) / 2 and (DisplayHeight -
 * 240) / 2, builds each control from gradient or flat rectangles, and centres text with
 * CalculateTextPosition. The V2 methods place images and text at fixed pixel positions instead.
 * Every label is read from controller string storage by a string ID from m_AlarmsDluStruct.tADS,
 * and each read returns the text together with its font index.
 */
namespace Evteria.RemoteOperator.Presenters
{
    using Fonts;
    using ImageHandler;
    using Evteria.RemoteOperator.Entities;
    using Xamarin.Forms;

    public partial class GraphicColorVisionPresenter : Presenter
    {
        #region private methods

        /// <summary>
        /// Draws one group row in the centred 320-pixel layout: an outer frame, then four cells
        /// left to right (ID, reset button, count, group name), then a critical or non-critical
        /// icon. recordStart is passed by ref and moved down one row at the end, so a caller can
        /// stack rows by calling this repeatedly with the same variable.
        /// </summary>
        private void drawSingleGroupRecord(ref int recordStart, Utils.AlarmGroupRecord groupRecord)
        {
            // Inner cell height; the cells sit 5 px below the row top.
            int _RECORD_ROW_HEIGTH = 24;
            // Row pitch is 24 + 11 = 35 px. The outer frame below is 36 high, so each frame
            // overlaps the next row's frame by one pixel.
            int _ROW_HEIGHT = _RECORD_ROW_HEIGTH + 11;

            var buttonRect = new Rectangle();

            // Outer frame spanning the whole panel width. With DisplayWidth 800 the left edge is
            // (800 - 320) / 2 = 240.
            GradientRectangleEntity newGradientRectangleEntity = new GradientRectangleEntity()
            {
                Left = (RemotePLC.DisplayWidth - 320) / 2,
                Top = recordStart,
                Width = 320,
                Height = _ROW_HEIGHT + 1,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed
            };
            Drawer.Draw(newGradientRectangleEntity);

            // ID cell, inset 5 px from the frame's left and top edges. It spans offsets +5 to +38,
            // which leaves a 1 px gap before the reset cell at +40.
            newGradientRectangleEntity = new GradientRectangleEntity()
            {
                Left = ((RemotePLC.DisplayWidth - 320) / 2) + 5,
                Top = recordStart + 5,
                Width = 34,
                Height = _RECORD_ROW_HEIGTH,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            Drawer.Draw(newGradientRectangleEntity);

            // Copies the cell bounds into a Rectangle, because CalculateTextPosition needs a
            // rectangle to centre the text in.
            buttonRect = new Rectangle()
            {
                X = newGradientRectangleEntity.Left,
                Y = newGradientRectangleEntity.Top,
                Width = newGradientRectangleEntity.Width,
                Height = newGradientRectangleEntity.Height
            };
            // The ID is zero-padded to at least two digits: 7 becomes "07", while 123 stays "123".
            var text = groupRecord.byID.ToString().PadLeft(2, '0');
            // Font 0 is passed for the ID cell, because no label is read
            // from storage for it.
            int iFontIndex = 0;
            // CalculateTextPosition returns a rectangle whose X and Y are where the text must
            // start for it to sit in the middle of buttonRect.
            var textPos = m_FontDrawer.CalculateTextPosition(buttonRect, FontDrawer.en_TextAlignment.MiddleCenter, text, iFontIndex);
            SimpleTextEntity newTextEntity = new SimpleTextEntity(textPos.X, textPos.Y, text, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.Grey, -1, false);
            Drawer.Draw(newTextEntity);


            // Reset-button cell at offsets +40 to +78. It uses the button skin rather than the
            // frame skin used by the other cells.
            buttonRect = new Rectangle()
            {
                X = ((RemotePLC.DisplayWidth - 320) / 2) + 40,
                Y = recordStart + 5,
                Width = 39,
                Height = _RECORD_ROW_HEIGTH
            };
            newGradientRectangleEntity = new GradientRectangleEntity(buttonRect)
            {
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton
            };
            // A non-zero byRstBtn draws the reset button pressed, and zero draws it raised. Only
            // the look changes; the label below is the same in both states.
            if (groupRecord.byRstBtn != 0)
            {
                newGradientRectangleEntity.ButtonState = DrawingUtils.en_ButtonState.Pressed;
            }
            else
            {
                newGradientRectangleEntity.ButtonState = DrawingUtils.en_ButtonState.Unpressed;
            }
            Drawer.Draw(newGradientRectangleEntity);
            
            // The reset label comes from the shared alarm string table, so every row shows the
            // same text here.
            short iTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayReset;
            text = "";

            iFontIndex = 0;
            // The reset label and its font index come from controller string storage, so
            // one read is needed per row.
            Utils.ReadStorageStringParamsFromPlc(iTextID, out text, out iFontIndex, Plc);

            // The text is centred in the reset cell with the font index returned by the storage
            // read, not font 0.
            textPos = m_FontDrawer.CalculateTextPosition(buttonRect, FontDrawer.en_TextAlignment.MiddleCenter, text, iFontIndex);
            newTextEntity = new SimpleTextEntity(textPos.X, textPos.Y, text, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.White, -1, false);
            Drawer.Draw(newTextEntity);
            

            // Count cell at offsets +80 to +120, drawn sunken like the ID cell.
            buttonRect = new Rectangle()
            {
                X = ((RemotePLC.DisplayWidth - 320) / 2) + 80,
                Y = recordStart + 5,
                Width = 41,
                Height = _RECORD_ROW_HEIGTH
            };
            newGradientRectangleEntity = new GradientRectangleEntity(buttonRect)
            {
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            Drawer.Draw(newGradientRectangleEntity);

            // The count is printed unpadded, unlike the ID.
            text = groupRecord.iCount.ToString();

            // Reuses the font index returned for the reset label just above, so this read
            // must stay before the count is drawn.
            textPos = m_FontDrawer.CalculateTextPosition(buttonRect, FontDrawer.en_TextAlignment.MiddleCenter, text, iFontIndex);
            newTextEntity = new SimpleTextEntity(textPos.X, textPos.Y, text, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.Grey, -1, false);
            Drawer.Draw(newTextEntity);
            

            // Name cell at offsets +120 to +278, the widest of the four.
            buttonRect = new Rectangle()
            {
                X = ((RemotePLC.DisplayWidth - 320) / 2) + 120,
                Y = recordStart + 5,
                Width = 159,
                Height = _RECORD_ROW_HEIGTH
            };
            newGradientRectangleEntity = new GradientRectangleEntity(buttonRect)
            {
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            Drawer.Draw(newGradientRectangleEntity);

            // The group name's string ID is taken from the record itself, so unlike the reset
            // label it differs per row.
            iTextID = groupRecord.iStrID;
            text = "";
            // The group name's string ID comes from the record, and it overwrites the font index
            // used for this cell.
            Utils.ReadStorageStringParamsFromPlc(iTextID, out text, out iFontIndex, Plc);

            textPos = m_FontDrawer.CalculateTextPosition(buttonRect, FontDrawer.en_TextAlignment.MiddleCenter, text, iFontIndex);
            // Replaces the centred X with a fixed left edge 6 px inside the cell, so names are
            // left-aligned while keeping the centred Y.
            textPos.X = ((RemotePLC.DisplayWidth - 320) / 2) + 126;
            newTextEntity = new SimpleTextEntity(textPos.X, textPos.Y, text, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.Grey, -1, false);
            Drawer.Draw(newTextEntity);


            // The icon goes at offset +282, just right of the name cell, with its top level with
            // the cells.
            if (groupRecord.byIsCritic != 0)
            {
                m_ImageDrawer.DrawSystemImage(DrawingUtils.en_SystemIcons.CriticalAlarm, (RemotePLC.DisplayWidth - 320) / 2 + 282, recordStart + 5);
            }
            else
            {
                m_ImageDrawer.DrawSystemImage(DrawingUtils.en_SystemIcons.NonCriticalAlarm, (RemotePLC.DisplayWidth - 320) / 2 + 282, recordStart + 5);
            }

            // Advances the caller's cursor by 35 px. Rows drawn back to back therefore tile down
            // the panel.
            recordStart += _ROW_HEIGHT;
        }

        /// <summary>
        /// V2 row layout: no frames or cells, just text and button images at fixed X positions (ID
        /// 60, name 150, count 520, details button 580, reset button 680, reset label 710). Like
        /// the first layout it advances recordStart by ref, here by 32 px.
        /// </summary>
        private void drawSingleGroupRecordV2(ref int recordStart, Utils.AlarmGroupRecord groupRecord)
        {
            // Row pitch for the V2 layout, independent of the cell height used by the first
            // layout.
            int _ROW_HEIGHT = 32;

            var text = groupRecord.byID.ToString().PadLeft(2, '0');
            int iFontIndex = 0;
            // The ID text is placed with its top at recordStart. Font 0 is used because no storage
            // read happens for the ID.
            SimpleTextEntity newTextEntity = new SimpleTextEntity(60, recordStart, text, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.Silver, -1, true);
            Drawer.Draw(newTextEntity);
            // The reset button image is raised 5 px above the text line. The trailing zeros are
            // passed to DrawImageByIndex unchanged, as in the other image calls.
            m_ImageDrawer.DrawImageByIndex((int)SystemImages.AlarmResetButton, 680, recordStart-5, 0, 0);

            // Same shared reset label ID as the first layout. Its text is drawn at X 710, to the
            // right of the button image at 680.
            short iTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayReset;
            text = "";

            iFontIndex = 0;
            Utils.ReadStorageStringParamsFromPlc(iTextID, out text, out iFontIndex, Plc);

            // Drawn with the font index returned by the storage read just above.
            newTextEntity = new SimpleTextEntity(710, recordStart, text, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.Silver, -1, true);
            Drawer.Draw(newTextEntity);


            text = groupRecord.iCount.ToString();

            // Drawn with the font index left over from the reset label read.
            newTextEntity = new SimpleTextEntity(520, recordStart, text, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.Silver, -1, true);
            Drawer.Draw(newTextEntity);


            iTextID = groupRecord.iStrID;
            text = "";
            // The name read overwrites iFontIndex. The count was drawn before this point, so it
            // keeps the reset label's font.
            Utils.ReadStorageStringParamsFromPlc(iTextID, out text, out iFontIndex, Plc);

            newTextEntity = new SimpleTextEntity(150, recordStart, text, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.Silver, -1, true);
            Drawer.Draw(newTextEntity);

            // Details button image, raised 5 px like the reset button image.
            m_ImageDrawer.DrawImageByIndex((int)SystemImages.AlarmDetailsButton, 580, recordStart-5, 0, 0);

            // Moves the caller's cursor down by one 32 px row.
            recordStart += _ROW_HEIGHT;
        }
        /// <summary>
        /// Draws the bottom button bar of the centred 320x240 panel from the flag byte screenData.
        /// Each bits[n] test checks one flag: bit 0 is the down arrow, bits 1 and 2 the backward
        /// and forward buttons, bit 3 the refresh pressed state, bit 4 the right-hand button, and
        /// bit 5 the ack button. screenStatus decides button widths and which left and right
        /// buttons appear. The bar occupies offsets +209 to +239 vertically.
        /// </summary>
        private void drawConditionalAlarmScreenElements(byte screenData, en_ScreenStatus screenStatus)
        {
            ByteBits bits = new ByteBits(screenData);
            bool bArrow = false;
            string sText = "";
            int iFontIndex = 0;

            // bArrow also sets the pressed state of the ack and reset buttons further down, not
            // only the arrow icon.
            if (bits[0] != 0)
                bArrow = true;

            // These are declared without values and assigned inside each branch before use.
            Rectangle buttonRect;
            SimpleTextEntity newTextEntity;
            GradientRectangleEntity newGradientRectangleEntity;
            // The shared background strip from +76 to +244 is drawn if any of bits 0, 1 or 2 is
            // set. The arrow and the backward and forward buttons then paint over it.
            if (bArrow || (bits[1] != 0) || (bits[2] != 0))
            {
                newGradientRectangleEntity = new GradientRectangleEntity()
                {
                    Left = ((RemotePLC.DisplayWidth - 320) / 2) + 76,
                    Top = ((RemotePLC.DisplayHeight - 240) / 2) + 209,
                    Width = 169,
                    Height = 31,
                    GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton,
                    ButtonState = DrawingUtils.en_ButtonState.Unpressed
                };
                Drawer.Draw(newGradientRectangleEntity);
            }

            if (bArrow)
            {
                // Down-arrow icon near the middle of the strip, 4 px below the bar top.
                m_ImageDrawer.DrawSystemImage(DrawingUtils.en_SystemIcons.Down, ((RemotePLC.DisplayWidth - 320) / 2) + 150, ((RemotePLC.DisplayHeight - 240) / 2) + 213);
            }
            
            // Bit 1 draws the backward button. It starts at offset +84 and is 23 px high; its
            // width is set next, from the screen state.
            if (bits[1] != 0)
            {
                buttonRect = new Rectangle()
                {
                    X = ((RemotePLC.DisplayWidth - 320) / 2) + 84,
                    Y = ((RemotePLC.DisplayHeight - 240) / 2) + 213,
                    Width = 1,
                    Height = 23
                };
                if (screenStatus == en_ScreenStatus.AlarmsHistory)
                {
                    // In history the right edge is +160, so the width is 160 - 84 + 1 = 77.
                    // Otherwise the edge is +148, giving 65.
                    buttonRect.Width = (((RemotePLC.DisplayWidth - 320) / 2) + 160) - buttonRect.Left + 1;
                }
                else
                {
                    buttonRect.Width = (((RemotePLC.DisplayWidth - 320) / 2) + 148) - buttonRect.Left + 1;
                }


                newGradientRectangleEntity = new GradientRectangleEntity(buttonRect)
                {
                    GradientPivotColors = DrawingUtils.en_GradientPivotColors.GrayNormal,
                    ButtonState = DrawingUtils.en_ButtonState.Unpressed
                };
                Drawer.Draw(newGradientRectangleEntity);

                // Backward label from string storage, centred inside the button just sized.
                short iTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayBackward;
                sText = "";

                iFontIndex = 0;
                Utils.ReadStorageStringParamsFromPlc(iTextID, out sText, out iFontIndex, Plc);

                var textPos = m_FontDrawer.CalculateTextPosition(buttonRect, FontDrawer.en_TextAlignment.MiddleCenter, sText, iFontIndex);
                newTextEntity = new SimpleTextEntity(textPos.Left, textPos.Top, sText, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.White, (int)DrawingUtils.en_ColorIndex.Grey1, -1, false);
                Drawer.Draw(newTextEntity);
            }

            // Bit 2 draws the forward button. Its left edge is +161 in history and +172 otherwise,
            // and its right edge is fixed at +236. That gives widths 236 - 161 + 1 = 76 or 236 -
            // 172 + 1 = 65.
            if (bits[2] != 0)
            {
                buttonRect = new Rectangle();
                buttonRect.X = ((RemotePLC.DisplayWidth - 320) / 2) + ((screenStatus == en_ScreenStatus.AlarmsHistory) ? 161 : 172);
                buttonRect.Y = ((RemotePLC.DisplayHeight - 240) / 2) + 213;
                buttonRect.Width = (((RemotePLC.DisplayWidth - 320) / 2) + 236) - buttonRect.X + 1;
                // Height 235 - 213 + 1 = 23, the same height as the backward button.
                buttonRect.Height = (((RemotePLC.DisplayHeight - 240) / 2) + 235) - buttonRect.Y + 1;
                newGradientRectangleEntity = new GradientRectangleEntity(buttonRect)
                {
                    GradientPivotColors = DrawingUtils.en_GradientPivotColors.GrayNormal,
                    ButtonState = DrawingUtils.en_ButtonState.Unpressed
                };
                Drawer.Draw(newGradientRectangleEntity);

                // Forward label, read and centred the same way as the backward label.
                short iTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayForeward;
                sText = "";

                iFontIndex = 0;
                Utils.ReadStorageStringParamsFromPlc(iTextID, out sText, out iFontIndex, Plc);

                var textPos = m_FontDrawer.CalculateTextPosition(buttonRect, FontDrawer.en_TextAlignment.MiddleCenter, sText, iFontIndex);
                newTextEntity = new SimpleTextEntity(textPos.Left, textPos.Top, sText, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.White, (int)DrawingUtils.en_ColorIndex.Grey1, -1, false);
                Drawer.Draw(newTextEntity);
            }

            // Left-hand slot from offset +0 to +75 (76 wide) and +209 to +239 (31 high). Either
            // the refresh button or the ack button is drawn into it, or nothing.
            buttonRect = new Rectangle();
            buttonRect.X = ((RemotePLC.DisplayWidth - 320) / 2);
            buttonRect.Y = ((RemotePLC.DisplayHeight - 240) / 2) + 209;
            buttonRect.Width = (((RemotePLC.DisplayWidth - 320) / 2) + 75) - buttonRect.X + 1;
            buttonRect.Height = (((RemotePLC.DisplayHeight - 240) / 2) + 239) - buttonRect.Y + 1;

            // The group list and the alarms list get the refresh button. The screen state is
            // tested first, so in those states bit 5 never draws the ack button.
            if (screenStatus == en_ScreenStatus.AlarmGroupList || screenStatus == en_ScreenStatus.AlarmsList)
            {
                newGradientRectangleEntity = new GradientRectangleEntity(buttonRect)
                {
                    GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton,
                    ButtonState = DrawingUtils.en_ButtonState.Unpressed
                };
                // Bit 3 only changes the refresh button's pressed look; the button is drawn
                // whether or not the bit is set.
                if (bits[3] != 0)
                {
                    newGradientRectangleEntity.ButtonState = DrawingUtils.en_ButtonState.Pressed;
                }
                Drawer.Draw(newGradientRectangleEntity);

                short iTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayRefresh;
                sText = "";
                // iFontIndex is not reset here; the storage read overwrites it through the out
                // parameter.
                Utils.ReadStorageStringParamsFromPlc(iTextID, out sText, out iFontIndex, Plc);

                Rectangle newPrintRect = m_FontDrawer.CalculateTextPosition(buttonRect, FontDrawer.en_TextAlignment.MiddleCenter, sText, iFontIndex);
                // Moves the centred label 15 px right, to clear the refresh icon drawn at offset
                // +3.
                newPrintRect.X += 15;
                newTextEntity = new SimpleTextEntity(newPrintRect.Left, newPrintRect.Top, sText, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.White, -1, false);
                Drawer.Draw(newTextEntity);
                m_ImageDrawer.DrawSystemImage(DrawingUtils.en_SystemIcons.Refresh, ((RemotePLC.DisplayWidth - 320) / 2) + 3, ((RemotePLC.DisplayHeight - 240) / 2) + 214);
            }
            else if (bits[5] != 0)
            {
                newGradientRectangleEntity = new GradientRectangleEntity(buttonRect)
                {
                    GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton,
                    ButtonState = DrawingUtils.en_ButtonState.Unpressed
                };
                // The ack button looks pressed when bit 0 is set, not bit 5.
                if (bArrow)
                {
                    newGradientRectangleEntity.ButtonState = DrawingUtils.en_ButtonState.Pressed;
                }
                Drawer.Draw(newGradientRectangleEntity);

                short iTextID = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayAck;
                sText = "";
                Utils.ReadStorageStringParamsFromPlc(iTextID, out sText, out iFontIndex, Plc);

                Rectangle newPrintRect = m_FontDrawer.CalculateTextPosition(buttonRect, FontDrawer.en_TextAlignment.MiddleCenter, sText, iFontIndex);
                newTextEntity = new SimpleTextEntity(newPrintRect.Left, newPrintRect.Top, sText, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.White, -1, false);
                Drawer.Draw(newTextEntity);
            }

            // Bit 4 reserves the right-hand slot from +244 to +319: width 319 - 244 + 1 = 76 and
            // height 239 - 209 + 1 = 31, the same size as the left slot.
            if (bits[4] != 0)
            {
                buttonRect = new Rectangle()
                {
                    X = ((RemotePLC.DisplayWidth - 320) / 2) + 244,
                    Y = ((RemotePLC.DisplayHeight - 240) / 2) + 209,
                    Width = (((RemotePLC.DisplayWidth - 320) / 2) + 319) - (((RemotePLC.DisplayWidth - 320) / 2) + 244) + 1,
                    Height = (((RemotePLC.DisplayHeight - 240) / 2) + 239) - (((RemotePLC.DisplayHeight - 240) / 2) + 209) + 1
                };

                // The reset button appears only on the details and alarms-list screens; in other
                // states bit 4 draws nothing.
                if (screenStatus == en_ScreenStatus.AlarmDetails || screenStatus == en_ScreenStatus.AlarmsList)
                {
                    newGradientRectangleEntity = new GradientRectangleEntity(buttonRect)
                    {
                        GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton,
                        ButtonState = DrawingUtils.en_ButtonState.Unpressed
                    };
                    if (bArrow)
                    {
                        newGradientRectangleEntity.ButtonState = DrawingUtils.en_ButtonState.Pressed;
                    }
                    Drawer.Draw(newGradientRectangleEntity);

                    // The reset label is the same shared string used in the group rows.
                    short iTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayReset;
                    sText = "";
                    Utils.ReadStorageStringParamsFromPlc(iTextID, out sText, out iFontIndex, Plc);

                    Rectangle newPrintRect = m_FontDrawer.CalculateTextPosition(buttonRect, FontDrawer.en_TextAlignment.MiddleCenter, sText, iFontIndex);
                    newTextEntity = new SimpleTextEntity(newPrintRect.Left, newPrintRect.Top, sText, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.White, -1, false);
                    Drawer.Draw(newTextEntity);
                }
            }
        }

        /// <summary>
        /// V2 button bar: draws fixed-position images and labels instead of gradient buttons. The
        /// up and down images come from bits 1 and 2, and a left button comes from the screen state
        /// or bit 5. An extra button at X 680 is drawn when bit 3 is set in the group or alarms
        /// list. Images sit 40 px above the display bottom, and labels 30 px above it.
        /// </summary>
        private void drawConditionalAlarmScreenElementsV2(byte screenData, en_ScreenStatus screenStatus)
        {
            ByteBits bits = new ByteBits(screenData);
            string sText = "";
            int iFontIndex = 0;

            SimpleTextEntity newTextEntity;

            // Bit 1 draws the up image at X 350 and bit 2 the down image at X 400, and they are
            // independent of each other. Bit 0 is not read in this layout.
            if (bits[1] != 0)
            {
                m_ImageDrawer.DrawImageByIndex((int)SystemImages.AlarmUpButton, 350, RemotePLC.DisplayHeight - 40, 0, 0);
            }

            if (bits[2] != 0)
            {
                m_ImageDrawer.DrawImageByIndex((int)SystemImages.AlarmDownButton, 400, RemotePLC.DisplayHeight - 40, 0, 0);
            }

            // Unlike the first layout, the history screen also gets the refresh button here.
            if (screenStatus == en_ScreenStatus.AlarmGroupList || screenStatus == en_ScreenStatus.AlarmsList || screenStatus == en_ScreenStatus.AlarmsHistory)
            {
                short iTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayRefresh;
                sText = "";
                Utils.ReadStorageStringParamsFromPlc(iTextID, out sText, out iFontIndex, Plc);

                // The font index returned by the read is replaced with Size36, so only the text
                // from storage is used.
                iFontIndex = (int)(FontDrawer.en_TextSize.Size36);
                m_ImageDrawer.DrawImageByIndex((int)SystemImages.AlarmRefreshButtonNew, 10, RemotePLC.DisplayHeight - 40, 0, 0);
                newTextEntity = new SimpleTextEntity(50, RemotePLC.DisplayHeight - 30, sText, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.Black, -1, true);
                Drawer.Draw(newTextEntity);

            }
            else if (bits[5] != 0)
            {
                short iTextID = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayAck;
                sText = "";
                Utils.ReadStorageStringParamsFromPlc(iTextID, out sText, out iFontIndex, Plc);

                iFontIndex = (int)(FontDrawer.en_TextSize.Size36);
                m_ImageDrawer.DrawImageByIndex((int)SystemImages.AlarmAckButtonBigNoV, 565, RemotePLC.DisplayHeight / 2 + 15, 0, 0);
                newTextEntity = new SimpleTextEntity(620, RemotePLC.DisplayHeight / 2 + 110, sText, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.Black, -1, true);
                Drawer.Draw(newTextEntity);
            }
            else if (screenStatus == en_ScreenStatus.AlarmDetails)
            {
                short iTextID = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayAck;
                sText = "";
                Utils.ReadStorageStringParamsFromPlc(iTextID, out sText, out iFontIndex, Plc);

                iFontIndex = (int)(FontDrawer.en_TextSize.Size36);
                m_ImageDrawer.DrawImageByIndex((int)SystemImages.AlarmAckButtonBigWithV, 565, RemotePLC.DisplayHeight / 2 + 15, 0, 0);
                newTextEntity = new SimpleTextEntity(620, RemotePLC.DisplayHeight / 2 + 110, sText, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.Black, -1, true);
                Drawer.Draw(newTextEntity);
            }

            // Bit 3 adds a blank button image at X 680 with the refresh label over it at X 720,
            // but only in the group list or the alarms list.
            if (bits[3] != 0)
            {
                if (screenStatus == en_ScreenStatus.AlarmGroupList || screenStatus == en_ScreenStatus.AlarmsList )
                {
                    short iTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayRefresh;
                    sText = "";
                    Utils.ReadStorageStringParamsFromPlc(iTextID, out sText, out iFontIndex, Plc);

                    iFontIndex = (int)(FontDrawer.en_TextSize.Size36);
                    m_ImageDrawer.DrawImageByIndex((int)SystemImages.AlarmEmptyButton, 680, RemotePLC.DisplayHeight - 40, 0, 0);
                    newTextEntity = new SimpleTextEntity(720, RemotePLC.DisplayHeight - 30, sText, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.Black, -1, true);
                    Drawer.Draw(newTextEntity);
                }
            }
        }
        #endregion

        #region private methods

        /// <summary>
        /// Draws the fixed parts of the alarms-list screen inside the centred 320x240 panel. First
        /// it fills a white background, then a 38 px header bar holding the group-ID label, a
        /// sunken box, a black box with the active-alarms label and a yellow box with the escape
        /// label. Below the header it draws a 30 px column-heading row. Every label is read from
        /// string storage, and each read supplies that label's own font index.
        /// </summary>
        private void drawAlarmsListDisplayStaticElements()
        {
            int iFontIndex = 0;
            string sText = "";
            var buttonRect = new Rectangle();

            // White fill over the whole panel. It is drawn first, so everything after it paints on
            // top.
            FlatRectangleEntity newFlatRectangleEntity = new FlatRectangleEntity()
            {
                Left = ((RemotePLC.DisplayWidth - 320) / 2),
                Top = ((RemotePLC.DisplayHeight - 240) / 2),
                Width = 320,
                Height = 240,
                FlatColorIndex = (int)DrawingUtils.en_ColorIndex.White
            };
            Drawer.Draw(newFlatRectangleEntity);

            GradientRectangleEntity newGradientRectangleEntity = new GradientRectangleEntity()
            {
                Left = ((RemotePLC.DisplayWidth - 320) / 2),
                Top = ((RemotePLC.DisplayHeight - 240) / 2),
                Width = 320,
                Height = 38,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed
            };
            Drawer.Draw(newGradientRectangleEntity);

            // Header cells are inset 4 px top and bottom inside the 38 px bar, so they are 30
            // high.
            buttonRect = new Rectangle()
            {
                X = ((RemotePLC.DisplayWidth - 320) / 2) + 12,
                Y = ((RemotePLC.DisplayHeight - 240) / 2) + 4,
                Width = 101,
                Height = 38 - 8
            };
            short iTextID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayGroupID;
            sText = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sText, out iFontIndex, Plc);

            var textPos = m_FontDrawer.CalculateTextPosition(buttonRect, FontDrawer.en_TextAlignment.MiddleCenter, sText, iFontIndex);
            // Keeps the centred Y but pins the label 10 px from the panel's left edge.
            textPos.X = ((RemotePLC.DisplayWidth - 320) / 2) + 10;
            var newTextEntity = new SimpleTextEntity(textPos.Left, textPos.Top, sText, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.White, -1, false);
            Drawer.Draw(newTextEntity);

            // Sunken box at +80 to +115, right of the group-ID label. This method does not draw
            // any text in it.
            newGradientRectangleEntity = new GradientRectangleEntity()
            {
                Left = ((RemotePLC.DisplayWidth - 320) / 2) + 80,
                Top = ((RemotePLC.DisplayHeight - 240) / 2) + 4,
                Width = 36,
                Height = 38 - 8,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            Drawer.Draw(newGradientRectangleEntity);

            buttonRect = new Rectangle()
            {
                X = ((RemotePLC.DisplayWidth - 320) / 2) + 120,
                Y = ((RemotePLC.DisplayHeight - 240) / 2) + 4,
                Width = 130,
                Height = 38 - 8
            };

            // Xamarin.Forms Rectangle holds doubles, so the flat entity's integer bounds are cast
            // from it.
            newFlatRectangleEntity = new FlatRectangleEntity()
            {
                Left = (int)buttonRect.X,
                Top = (int)buttonRect.Top,
                Height = (int)buttonRect.Height,
                Width = (int)buttonRect.Width,
                FlatColorIndex = (int)DrawingUtils.en_ColorIndex.Black
            };
            Drawer.Draw(newFlatRectangleEntity);

            iTextID = m_AlarmsDluStruct.tADS.iSSAlarmSecActiveAlarms;
            sText = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sText, out iFontIndex, Plc);

            textPos = m_FontDrawer.CalculateTextPosition(buttonRect, FontDrawer.en_TextAlignment.MiddleCenter, sText, iFontIndex);
            newTextEntity = new SimpleTextEntity(textPos.Left, textPos.Top, sText, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.Black, -1, false);
            Drawer.Draw(newTextEntity);

            // Width 320 - 254 - 4 = 62, which leaves a 4 px margin on the right of the panel.
            buttonRect = new Rectangle()
            {
                X = ((RemotePLC.DisplayWidth - 320) / 2) + 254,
                Y = ((RemotePLC.DisplayHeight - 240) / 2) + 4,
                Width = 320 - 254 - 4,
                Height = 38 - 8
            };
            newGradientRectangleEntity = new GradientRectangleEntity(buttonRect)
            {
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.Yellow,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed
            };
            Drawer.Draw(newGradientRectangleEntity);

            iTextID = m_AlarmsDluStruct.tADS.iSSEsc;
            sText = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sText, out iFontIndex, Plc);

            textPos = m_FontDrawer.CalculateTextPosition(buttonRect, FontDrawer.en_TextAlignment.MiddleCenter, sText, iFontIndex);
            // The escape label is drawn black, unlike the yellow used for the other labels.
            newTextEntity = new SimpleTextEntity(textPos.Left, textPos.Top, sText, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Black, (int)DrawingUtils.en_ColorIndex.Green, -1, false);
            Drawer.Draw(newTextEntity);


            // Column-heading row directly below the header, at +38 to +67.
            buttonRect = new Rectangle()
            {
                X = ((RemotePLC.DisplayWidth - 320) / 2),
                Y = ((RemotePLC.DisplayHeight - 240) / 2) + 38,
                Width = 320,
                Height = 30
            };
            newGradientRectangleEntity = new GradientRectangleEntity(buttonRect)
            {
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed
            };
            Drawer.Draw(newGradientRectangleEntity);

            iTextID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayID;
            sText = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sText, out iFontIndex, Plc);

            // Each heading is centred vertically in the shared row rect and then given a fixed X
            // for its column: 12, 39, 104 and 267 px from the panel's left edge.
            textPos = m_FontDrawer.CalculateTextPosition(buttonRect, FontDrawer.en_TextAlignment.MiddleCenter, sText, iFontIndex);
            textPos.X = ((RemotePLC.DisplayWidth - 320) / 2) + 12;
            newTextEntity = new SimpleTextEntity(textPos.Left, textPos.Top, sText, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.Grey, -1, false);
            Drawer.Draw(newTextEntity);

            iTextID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayTimeOn;
            sText = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sText, out iFontIndex, Plc);

            textPos = m_FontDrawer.CalculateTextPosition(buttonRect, FontDrawer.en_TextAlignment.MiddleCenter, sText, iFontIndex);
            textPos.X = ((RemotePLC.DisplayWidth - 320) / 2) + 39;
            newTextEntity = new SimpleTextEntity(textPos.Left, textPos.Top, sText, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.Grey, -1, false);
            Drawer.Draw(newTextEntity);

            iTextID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayAck;
            sText = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sText, out iFontIndex, Plc);

            textPos = m_FontDrawer.CalculateTextPosition(buttonRect, FontDrawer.en_TextAlignment.MiddleCenter, sText, iFontIndex);
            textPos.X = ((RemotePLC.DisplayWidth - 320) / 2) + 104;
            newTextEntity = new SimpleTextEntity(textPos.Left, textPos.Top, sText, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.Grey, -1, false);
            Drawer.Draw(newTextEntity);

            iTextID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayDetails;
            sText = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sText, out iFontIndex, Plc);

            textPos = m_FontDrawer.CalculateTextPosition(buttonRect, FontDrawer.en_TextAlignment.MiddleCenter, sText, iFontIndex);
            textPos.X = ((RemotePLC.DisplayWidth - 320) / 2) + 267;
            newTextEntity = new SimpleTextEntity(textPos.Left, textPos.Top, sText, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.Grey, -1, false);
            Drawer.Draw(newTextEntity);

            // The alarm-name heading is centred horizontally in its own rect from +130 to +281
            // (320 - 130 - 39 = 151 wide), rather than pinned to a fixed X.
            iTextID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayAlarmName;
            buttonRect = new Rectangle()
            {
                X = ((RemotePLC.DisplayWidth - 320) / 2) + 130,
                Y = ((RemotePLC.DisplayHeight - 240) / 2) + 38,
                Width = 320 - 130 - 39,
                Height = 30
            };
            sText = "";
            Utils.ReadStorageStringParamsFromPlc(iTextID, out sText, out iFontIndex, Plc);

            textPos = m_FontDrawer.CalculateTextPosition(buttonRect, FontDrawer.en_TextAlignment.MiddleCenter, sText, iFontIndex);
            newTextEntity = new SimpleTextEntity(textPos.Left, textPos.Top, sText, m_FontDrawer, iFontIndex, (int)DrawingUtils.en_ColorIndex.Yellow, (int)DrawingUtils.en_ColorIndex.Grey, -1, false);
            Drawer.Draw(newTextEntity);
        }
        #endregion
    }
}
