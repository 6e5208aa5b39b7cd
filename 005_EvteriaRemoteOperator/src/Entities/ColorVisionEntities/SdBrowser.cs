/*
 * Draws a box that can show an image, addressed by a 14-byte path, together with a text label. The
 * table supplies the frame geometry, the colours and the link value. The data block is cut to its
 * own size byte and holds the text type, the text structure and a flag that turns the image on.
 * Text parameters are decoded before the state colours are applied, so state colours override any
 * text colour from the text structure. The frame, the image and the text are then drawn in that
 * order.
 */
using System;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class SdBrowser : ColorVisionEntity
    {
        #region Implementation of abstract method

        /// <summary>
        /// Splits the blob into copies of the fixed-size table and the trailing data block and
        /// passes both to redraw.
        /// </summary>
        public override void Draw()
        {

            var objectTable = new byte[ObjectTableLegth];
            var objectData = new byte[HmiElementBinaryData.Length - ObjectTableLegth];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, ObjectTableLegth, objectData, 0, objectData.Length);
            redraw(objectTable, objectData);
        }
        #endregion

        #region Methods

        void redraw(byte[] objectTable, byte[] objectData)
        {

            var backColor = (int)(objectTable[(int)en_CVObjectTableIndexes.objBackColor]);
            var textColor = (int)(objectTable[(int)en_CVObjectTableIndexes.objTextColor]);
            var touchTextColor = (int)(objectTable[(int)en_CVObjectTableIndexes.objTouchTextColor]);

            Int16 localizationTableStrNum = BitConverter.ToInt16(objectTable, 16);

            var hide = false;
            // The hide byte only skips the frame fill and the Hide-state clearing. In this
            // element, the text's last DrawText argument is set by the image flag instead.
            if (objectTable[6] == 1)
            {
                hide = true;
            }
            Utils.en_OperandTypes linkOperandType = (Utils.en_OperandTypes)objectTable[(int)en_CVObjectTableIndexes.objLinkOperandType];
            long linkOperandValue;
            switch (linkOperandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    // DW-type link values are read unsigned into a long, so values above
                    // Int32.MaxValue stay positive; other types are read as signed.
                    linkOperandValue = BitConverter.ToUInt32(objectTable, (int)en_CVObjectTableIndexes.objLinkOperandValue);
                    break;
                default:
                    linkOperandValue = BitConverter.ToInt32(objectTable, (int)en_CVObjectTableIndexes.objLinkOperandValue);
                    break;
            } var objTextColor = -1;

            var objectType = objectTable[(int)en_CVObjectTableIndexes.objFirst];

            var objectWidth = BitConverter.ToUInt16(objectTable, (int)en_CVObjectTableIndexes.objWidth);
            var objectHeight = BitConverter.ToUInt16(objectTable, (int)en_CVObjectTableIndexes.objHeight);
            var position = BitConverter.ToInt32(objectTable, (int)en_CVObjectTableIndexes.objPosistion);

            var rectAppearance = (DrawingUtils.en_RectAppearance)(objectTable[(int)en_CVObjectTableIndexes.objRectAppearance]);
            var buttonState = (DrawingUtils.en_ButtonState)(objectTable[(int)en_CVObjectTableIndexes.objButtonState]);
            int X, Y;  // X - left top x coordinate; Y - left top y coordinate;

            DrawingUtils.GetPositionFromDisplayAddress(position, out X, out Y, ParentPageEntity.Width);

            // The switch to touch mode is stored on the entity and lasts beyond this call.
            if (TouchStatus == 1 && objectType == 8) //buttons
            {
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }


            //Object table is saved at the buffer + object data

            //copy object data
            var objectSize = objectData[3];
            // objectData[3] is this element's data size, so the block is cut to that many bytes
            // (at most 255). For a size of 60, bytes 0 to 59 are kept and the text structure
            // becomes bytes 20 to 59.
            var newObjDataArray = new byte[objectSize];
            Array.Copy(objectData, 0, newObjDataArray, 0, objectSize);
            objectData = newObjDataArray;
            var fontIndex = 0;
            // Byte 18 of the cut block is the text type, and the text structure runs from byte 20
            // to the end.
            var textType = (DrawingUtils.en_TextType)(objectData[18]);
            var textStruct = new byte[objectData.Length - 20];
            Array.Copy(objectData, 20, textStruct, 0, textStruct.Length);

            int[] textX_AfterPlsTranslation = null;
            int[] textY_AfterPlsTranslation = null;
            string[] text = new string[] { };
            FontDrawer.en_TextAlignment textAlignment = FontDrawer.en_TextAlignment.None;
            int plsOsVersion = ParentPageEntity.GetPlsOsVersion();
            // Fixed text gives per-line strings and positions. Stored texts give one string and an
            // alignment, looked up with the link value.
            switch (textType)
            {
                case DrawingUtils.en_TextType.False:
                case DrawingUtils.en_TextType.FixedText:
                    Utils.GetTextStructParameters(textStruct, ref fontIndex, ref objTextColor, out textX_AfterPlsTranslation, out textY_AfterPlsTranslation,
                        out text, ParentPageEntity.Width);
                    break;
                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                    Utils.GetStorageTextStructParameters(textStruct, ref fontIndex, ref objTextColor, out textX_AfterPlsTranslation, out textY_AfterPlsTranslation,
                   out text, out textAlignment, false, (int)linkOperandValue, ParentPageEntity.Width, plsOsVersion, ParentPageEntity.Plc);
                    break;
                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    Utils.GetStorageTextStructParameters(textStruct, ref fontIndex, ref objTextColor, out textX_AfterPlsTranslation, out textY_AfterPlsTranslation,
                    out text, out textAlignment, true, (int)linkOperandValue, ParentPageEntity.Width, plsOsVersion, ParentPageEntity.Plc);
                    // For the indirect variant, the first text's position is replaced by the
                    // display address in bytes 6 to 9 of the text structure.
                    DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(textStruct, 6), out textX_AfterPlsTranslation[0],
                        out textY_AfterPlsTranslation[0], ParentPageEntity.Width);
                    break;
            }


            // State colours replace both the table's background colour and any text colour decoded
            // above.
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
                // Hide clears the box only when the hide byte is off, then returns before the
                // image and the text.
                case en_ActiveElementOperands.Hide:
                    if (!hide)
                    {
                        DrawingUtils.DrawFlatRectangle(X, Y, objectWidth, objectHeight, ParentPageEntity.BackColor);
                    }
                    return;
            }


            if (!hide)
            {
                if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)
                {
                    DrawingUtils.DrawRectangleWithGradientEdges(X, Y, objectWidth, objectHeight,
                        (DrawingUtils.en_GradientPivotColors)backColor, buttonState);
                }
                else
                {
                    DrawingUtils.DrawFlatRectangle(X, Y, objectWidth, objectHeight, backColor);
                }
            }


            var drawImageFromSdCard = false;
            // When the image flag byte is 1, the 14-byte path at imagePathOffset is handed to the
            // page's image drawer.
            if (objectData[(int)en_SdBrowserOffsets.fImage] == 1)
            {
                drawImageFromSdCard = true;
                var imagePath = new byte[14];
                Array.Copy(objectData, (int)en_SdBrowserOffsets.imagePathOffset, imagePath, 0, imagePath.Length);

                // With a gradient frame, the image area is 8 smaller in each direction, so 100 by
                // 60 becomes 92 by 52. The reduced sizes are local and only used for DrawImage.
                if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)
                {
                    objectWidth -= 8;
                    objectHeight -= 8;
                }
                // The image is drawn after the frame and uses the background colour left after the
                // state overrides.
                ParentPageEntity.ImageDrawer.DrawImage(imagePath, backColor, objectWidth, objectHeight);
            }


            // Text is drawn last, and drawImageFromSdCard goes in the final DrawText argument.
            switch (textType)
            {
                case DrawingUtils.en_TextType.False:
                case DrawingUtils.en_TextType.FixedText:
                    // return string with \r\n
                    for (int i = 0; i < text.Length; i++)
                    {

                        ParentPageEntity.FontDrawer.DrawText(textX_AfterPlsTranslation[i],
                            textY_AfterPlsTranslation[i], text[i], fontIndex, objTextColor, backColor,
                            FontDrawer.en_TextAlignment.None, -1, drawImageFromSdCard);
                    }
                    break;
                // Stored texts draw only their first string, and a controller OS version below
                // 200200 forces the alignment to None.
                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    // return string with the needed alignment
                    if (plsOsVersion < 200200) // alignment-ignored version
                        ParentPageEntity.FontDrawer.DrawText(textX_AfterPlsTranslation[0],
                            textY_AfterPlsTranslation[0], text[0], fontIndex, objTextColor, backColor,
                            FontDrawer.en_TextAlignment.None, -1, drawImageFromSdCard);
                    else ParentPageEntity.FontDrawer.DrawText(textX_AfterPlsTranslation[0],
                            textY_AfterPlsTranslation[0], text[0], fontIndex, objTextColor, backColor,
                            textAlignment, -1, drawImageFromSdCard);
                    break;
            }
        }
        #endregion
    }
}
