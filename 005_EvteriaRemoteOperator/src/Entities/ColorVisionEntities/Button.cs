/*
 * Draws a button element: a flat or gradient background in the color for the element's mode, an
 * optional image, and a label. The object table supplies position, size, colors, status and the
 * linked operand. The object data holds the image descriptor, the label type and, from offset 20,
 * the label structure. A fixed label is split into positioned words, while a storage label is
 * looked up by the linked operand value through the page's PLC, and colors set by the mode replace
 * those from the object table and label.
 */
#region

using System;

using Evteria.RemoteOperator.Fonts;

#endregion

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    /// <summary>
    /// Entity that represents ColorVision Button entity.
    /// </summary>
    class Button : ColorVisionEntity
    {
        /// <summary>
        /// The first 90 bytes are the object table and the rest the object data, passed to redraw
        /// in that order.
        /// </summary>
        public override void Draw()
        {
            var baseElementData = new byte[90];
            var elementData = new byte[this.HmiElementBinaryData.Length - 90];
            Array.Copy(this.HmiElementBinaryData, 0, baseElementData, 0, baseElementData.Length);
            Array.Copy(this.HmiElementBinaryData, 90, elementData, 0, elementData.Length);
            this.redraw(baseElementData, elementData);
        }

        private void redraw(byte[] objectTable, byte[] objectData)
        {

            int colorAttribute = objectTable[48];
            int linkXORColor = objectTable[70];
            int disabledXORColor = objectTable[74];
            bool isDisplayButton = false;
            byte operandType = objectTable[54];
            short operandDataType = BitConverter.ToInt16(objectTable, 0x10);
            // Status byte 1 marks the button disabled, which suppresses the background and leaves
            // a hidden button unpainted.
            bool isDisabled = (objectTable[6] == 1);
            long operandValue;
            // Double-word operand types read the 4 bytes at offset 58 unsigned; all others read
            // them signed.
            switch ((Utils.en_OperandTypes)operandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    operandValue = BitConverter.ToUInt32(objectTable, 58);
                    break;
                default:
                    operandValue = BitConverter.ToInt32(objectTable, 58);
                    break;
            }
            int textColor = -1;

            int backgroungElementColor = objectTable[4];
            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            int value = BitConverter.ToInt32(objectTable, 44);
            #region Rectnagle Attrributes

            DrawingUtils.en_RectAppearance backgroundRectAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)objectTable[51];
            #endregion
            int xPosition, yPosition;
            DrawingUtils.GetPositionFromDisplayAddress(value, out xPosition, out yPosition, this.ParentPageEntity.Width);
            // A touched button whose background byte is 0x08 is switched to TouchColor mode for
            // the element itself.
            if ((TouchStatus == 1) && (backgroungElementColor == 0x08))
                this.ActiveElementOperands = Entities.ColorVisionEntity.en_ActiveElementOperands.TouchColor;
            int fontIndex = 0;
            // The label type is at object data byte 18, and its structure runs from byte 20 to the
            // end.
            DrawingUtils.en_TextType generatorType = (DrawingUtils.en_TextType)objectData[18];
            var textBuffer = new byte[objectData.Length - 20];
            Array.Copy(objectData, 20, textBuffer, 0, textBuffer.Length);
            int[] xPositions = null;
            int[] yPositions = null;
            string[] wordsForDisplay = null;
            FontDrawer.en_TextAlignment alignment = FontDrawer.en_TextAlignment.None;
            int plsOsVersion = this.ParentPageEntity.GetPlsOsVersion();
            // Fixed labels give several positioned words. Storage labels are looked up with the
            // operand value as their id, and the indirect kind takes its first position from the
            // display address at label offset 6. Other types leave the arrays null and draw no
            // label.
            switch (generatorType)
            {
                case DrawingUtils.en_TextType.False:
                case DrawingUtils.en_TextType.FixedText:
                    Utils.GetTextStructParameters(textBuffer, ref fontIndex, ref textColor, out xPositions, out yPositions, out wordsForDisplay, this.ParentPageEntity.Width);
                    break;

                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                    Utils.GetStorageTextStructParameters(textBuffer, ref fontIndex, ref textColor, out xPositions, out yPositions, out wordsForDisplay, out alignment, false, (int)operandValue, this.ParentPageEntity.Width, plsOsVersion, this.ParentPageEntity.Plc);
                    break;
                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    Utils.GetStorageTextStructParameters(textBuffer, ref fontIndex, ref textColor, out xPositions, out yPositions, out wordsForDisplay, out alignment, true, (int)operandValue, this.ParentPageEntity.Width, plsOsVersion, this.ParentPageEntity.Plc);
                    DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(textBuffer, 6), out xPositions[0], out yPositions[0], this.ParentPageEntity.Width);
                    break;

                default:

                    break;
            }
            // Each listed mode replaces both the background and label colors; TouchColor uses
            // object table bytes 70 and 74, and Disable keeps the button's own pressed state.
            switch (this.ActiveElementOperands)
            {
                case ColorVisionEntity.en_ActiveElementOperands.Disable:
                    colorAttribute = this.ParentPageEntity.DisableModeColorAsIndex;
                    textColor = this.ParentPageEntity.DisableModeTextColorAsIndex;
                    break;

                case ColorVisionEntity.en_ActiveElementOperands.Marking:
                    colorAttribute = this.ParentPageEntity.MarkingViewColorAsIndex;
                    textColor = this.ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;

                case ColorVisionEntity.en_ActiveElementOperands.Focus:
                    colorAttribute = this.ParentPageEntity.FocusColorAsIndex;
                    textColor = this.ParentPageEntity.FocusTextColorAsIndex;
                    break;

                case ColorVisionEntity.en_ActiveElementOperands.TouchColor:
                    colorAttribute = linkXORColor;
                    textColor = disabledXORColor;
                    break;

                case ColorVisionEntity.en_ActiveElementOperands.Hide:
                    if (!isDisabled)
                        DrawingUtils.DrawFlatRectangle(xPosition, yPosition, width, height, this.ParentPageEntity.BackColor);

                    return;
            }
            if (!isDisabled)
            {
                if (backgroundRectAppearance == DrawingUtils.en_RectAppearance.Gradient)
                {
                    DrawingUtils.DrawRectangleWithGradientEdges(xPosition, yPosition, width, height, (DrawingUtils.en_GradientPivotColors)colorAttribute, buttonState);
                }
                else
                    DrawingUtils.DrawFlatRectangle(xPosition, yPosition, width, height, colorAttribute);
            }
            // Object data byte 2 equal to 1 means the button shows an image described by the 14
            // bytes at offset 4. A Gradient background shrinks the size by 8 to leave its 4-pixel
            // border on each side, so 120 by 40 becomes 112 by 32.
            if (objectData[0x02] == 1)
            {
                //handle image
                isDisplayButton = true;
                var imageBuffer = new byte[14];
                Array.Copy(objectData, 4, imageBuffer, 0, imageBuffer.Length);

                if (backgroundRectAppearance == DrawingUtils.en_RectAppearance.Gradient)
                {
                    width -= 8;
                    height -= 8;
                }
                this.ParentPageEntity.ImageDrawer.DrawImage(imageBuffer, colorAttribute, width, height);
            }
            // When an image was drawn, isDisplayButton is true and is passed to DrawText. Storage
            // labels use their alignment only from PLC OS version 200200 up.
            switch (generatorType)
            {
                #region TEXT AND LINKED_OPERAND +-
                case DrawingUtils.en_TextType.False:
                case DrawingUtils.en_TextType.FixedText:
                    for (int i = 0; i < wordsForDisplay.Length; i++)
                    {
                        this.ParentPageEntity.FontDrawer.DrawText(xPositions[i], yPositions[i], wordsForDisplay[i], fontIndex, textColor, colorAttribute, FontDrawer.en_TextAlignment.None, -1, isDisplayButton);
                    }
                    break;
                #endregion

                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    if (plsOsVersion < 200200)
                        this.ParentPageEntity.FontDrawer.DrawText(xPositions[0], yPositions[0], wordsForDisplay[0], fontIndex, textColor, colorAttribute, FontDrawer.en_TextAlignment.None, -1, isDisplayButton);
                    else
                        this.ParentPageEntity.FontDrawer.DrawText(xPositions[0], yPositions[0], wordsForDisplay[0], fontIndex, textColor, colorAttribute, alignment, -1, isDisplayButton);
                    break;

                default:
                    break;
            }

        }
    }
}
