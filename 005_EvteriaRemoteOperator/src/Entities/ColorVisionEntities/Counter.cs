/*
 * Draws a counter element: the linked operand's value, truncated to a 16-bit signed number,
 * printed in a fixed number of digits over the element's background. Draw can first reshape the
 * object data for one element kind, so that redraw always finds the font, text color, text
 * position and digit count at the same offsets. The element's mode sets both the background and
 * text colors, or hides the element.
 */
#region

using System;

using Evteria.RemoteOperator.Fonts;

#endregion

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    /// <summary>
    /// Entity that represents ColorVision Counter entity
    /// </summary>
    class Counter : ColorVisionEntity
    {
        public override void Draw()
        {
            var objectTable = new byte[90];
            var objectData = new byte[this.HmiElementBinaryData.Length - 90];
            Array.Copy(this.HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(this.HmiElementBinaryData, 90, objectData, 0, objectData.Length);
            // When object table byte 2 is 30, the data from offset 16 plus the byte at offset 3 is
            // moved to start at index 2, with two zero bytes before it. For example, 40 bytes with
            // an offset of 4 become 22 bytes, and the 20 bytes from index 20 land at index 2.
            if (objectTable[2] == 30)
            {
                int offset = objectData[3];
                var objectDataMod = new byte[objectData.Length - 12 - 2 - offset];
                Array.Copy(objectData, 16 + offset, objectDataMod, 2, objectDataMod.Length - 2);
                objectData = objectDataMod;
            }
            this.redraw(objectTable, objectData);
        }

        private void redraw(byte[] objectTable, byte[] objectData)
        {
            int colorAttribute = objectTable[48];
            int linkXORColor = objectTable[70];
            int disabledXORColor = objectTable[74];
            byte operandType = objectTable[54];
            short operandDataType = BitConverter.ToInt16(objectTable, 0x10);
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

            // The listed modes set both colors. When none applies, textColor stays -1 and is taken
            // from the object data below.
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
                    DrawingUtils.DrawFlatRectangle(xPosition, yPosition, width, height, this.ParentPageEntity.BackColor);

                    return;
            }
            // The background is drawn in every mode except Hide.
            if (backgroundRectAppearance == DrawingUtils.en_RectAppearance.Gradient)
            {
                DrawingUtils.DrawRectangleWithGradientEdges(xPosition, yPosition, width, height, (DrawingUtils.en_GradientPivotColors)colorAttribute, buttonState);
            }
            else
                DrawingUtils.DrawFlatRectangle(xPosition, yPosition, width, height, colorAttribute);

            // In the object data, byte 2 is the font index, byte 4 the default text color, bytes 6
            // to 9 the text's display address and byte 10 the digit count.
            int fontIndex = objectData[2];
            short operandVal = 0;
            string printVal = "";


            if (textColor == -1)
                textColor = objectData[4];
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 6), out xPosition, out yPosition, this.ParentPageEntity.Width);
            int digitsNum = objectData[10];
            int textLen = objectData[11];

            // Only the low 16 bits are kept, so 70000 prints as 4464 and 40000 as -25536.
            operandVal = (short)operandValue;
            printVal = operandVal.ToString();

            // A value wider than the configured digit count is shown as asterisks, with one extra
            // for the minus sign. For example, 12345 with 4 digits shows as "****". The magnitude
            // is taken as an int, since -32768 has none as a short.
            if (Math.Abs((int)operandVal).ToString().Length > digitsNum)
            {
                if (operandVal < 0)
                    printVal = new string('*', digitsNum + 1);
                else
                    printVal = new string('*', digitsNum);
            }

            // The text is drawn with no alignment at the position from the object data, which
            // replaced the element's position read earlier.
            this.ParentPageEntity.FontDrawer.DrawText(xPosition, yPosition, printVal, fontIndex, textColor, colorAttribute, FontDrawer.en_TextAlignment.None, -1, false);
        }
    }
}
