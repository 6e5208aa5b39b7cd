/*
 * Draws a text element whose text block is chosen by its linked operand value: zero picks the
 * block at the first offset in the object data, any other value the block at the second. The block
 * gives a background color and a text structure. That structure is either fixed text split into
 * positioned words, or storage text looked up by the operand value through the page's PLC. After
 * the element's mode adjusts the colors, the background is drawn unless the element is disabled,
 * and the text is drawn over it with the page's font drawer.
 */
#region

using System;

using Evteria.RemoteOperator.Fonts;

#endregion

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class BinaryText : ColorVisionEntity
    {
        public override void Draw()
        {
            // The first 90 bytes form the object table and the rest the object data; redraw takes
            // them in that order.
            var baseElementData = new byte[90];
            var elementData = new byte[this.HmiElementBinaryData.Length - 90];
            Array.Copy(this.HmiElementBinaryData, 0, baseElementData, 0, baseElementData.Length);
            Array.Copy(this.HmiElementBinaryData, 90, elementData, 0, elementData.Length);
            this.redraw(baseElementData, elementData);
        }

        /// <summary>
        /// Handles Text Box changes every refresh cycle.
        /// </summary>
        /// <param name="objectTable">The element object table part of the text box binary data.</param>
        /// <param name="objectData">TObjectBintextout memory instance.</param>
        private void redraw(byte[] objectTable, byte[] objectData)
        {
            int colorAttribute = objectTable[48];
            int linkXORColor = objectTable[70];
            int disabledXORColor = objectTable[74];
            byte operandType = objectTable[54];
            short operandDataType = BitConverter.ToInt16(objectTable, 0x10);
            // A status byte of 1 marks the element disabled: no background is drawn, Hide paints
            // nothing, and the flag is passed on to DrawText.
            bool isDisabled = (objectTable[6] == 1); //0x06 object status element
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
            // A touched element whose background byte is 0x08 is switched to TouchColor mode for
            // the element itself.
            if ((TouchStatus == 1) && (backgroungElementColor == 0x08))
                this.ActiveElementOperands = Entities.ColorVisionEntity.en_ActiveElementOperands.TouchColor;
            int fontIndex = 0;
            int bufferTextOffset;
            DrawingUtils.en_TextType generatorType = (DrawingUtils.en_TextType)objectData[2];
            // The 16-bit offsets at object data bytes 4 and 6 count from their own position, hence
            // the + 4 and + 6. For example, 20 stored at byte 4 gives 24; skipping 8 reaches the
            // background color at 32, and skipping 4 more starts the text structure at 36.
            if (operandValue == 0)
            {
                bufferTextOffset = BitConverter.ToUInt16(objectData, 4);
                bufferTextOffset += 4;
            }
            else
            {
                bufferTextOffset = BitConverter.ToUInt16(objectData, 6);
                bufferTextOffset += 6;
            }
            bufferTextOffset += 8;
            // This background color replaces the one read from object table byte 48.
            colorAttribute = objectData[bufferTextOffset];
            bufferTextOffset += 4;
            // The text buffer runs from the start of the text structure to the end of the object
            // data.
            var textBuffer = new byte[objectData.Length - bufferTextOffset];
            Array.Copy(objectData, bufferTextOffset, textBuffer, 0, textBuffer.Length);

            int[] xPositions = null;
            int[] yPositions = null;
            string[] wordsForDisplay = null;
            FontDrawer.en_TextAlignment alignment = FontDrawer.en_TextAlignment.None;
            int plsOsVersion = this.ParentPageEntity.GetPlsOsVersion();
            // Fixed text yields several words, each with its own position. Storage text is looked
            // up with the operand value as its id, and the indirect kind also replaces the first
            // position with the display address at text buffer offset 6.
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
            }
            // Mode colors override both the background and the text color from the text structure,
            // and Disable also draws the background unpressed. TouchColor uses object table bytes
            // 70 and 74.
            switch (this.ActiveElementOperands)
            {
                case ColorVisionEntity.en_ActiveElementOperands.Disable:
                    colorAttribute = this.ParentPageEntity.DisableModeColorAsIndex;
                    textColor = this.ParentPageEntity.DisableModeTextColorAsIndex;
                    buttonState = DrawingUtils.en_ButtonState.Unpressed;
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
                    // A disabled element is left as it is when hidden.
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
            // Fixed text draws every word at its own position with no alignment; storage text
            // draws a single string. The alignment from the storage text is used only when the PLC
            // OS version is 200200 or higher. Other text types draw nothing.
            switch (generatorType)
            {
                #region TEXT AND LINKED_OPERAND +-
                case DrawingUtils.en_TextType.False:
                case DrawingUtils.en_TextType.FixedText:
                    for (int i = 0; i < wordsForDisplay.Length; i++)
                    {
                        this.ParentPageEntity.FontDrawer.DrawText(xPositions[i], yPositions[i], wordsForDisplay[i], fontIndex, textColor, colorAttribute, FontDrawer.en_TextAlignment.None, -1, isDisabled);
                    }
                    break;
                #endregion

                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    if (plsOsVersion < 200200)
                        this.ParentPageEntity.FontDrawer.DrawText(xPositions[0], yPositions[0], wordsForDisplay[0], fontIndex, textColor, colorAttribute, FontDrawer.en_TextAlignment.None, -1, isDisabled);
                    else
                        this.ParentPageEntity.FontDrawer.DrawText(xPositions[0], yPositions[0], wordsForDisplay[0], fontIndex, textColor, colorAttribute, alignment, -1, isDisabled);
                    break;

                default:
                    break;
            }
        }
    }
}
