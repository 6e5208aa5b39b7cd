/*
 * Draws an image element that shows one of two images, chosen by whether its linked operand value
 * is 0 or 1, optionally over a flat background color. The 90-byte object table gives the position,
 * size, color and operand, and the object data holds the two 14-byte image descriptors.
 */
#region

using System;


#endregion

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class BinaryImage : ColorVisionEntity
    {
        public override void Draw()
        {
            var objectTable = new byte[90];
            var objectData = new byte[this.HmiElementBinaryData.Length - 90];
            Array.Copy(this.HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(this.HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            this.redraw(objectTable, objectData);
        }

        /// <summary>
        /// Handles Image changes every refresh cycle.
        /// </summary>
        /// <param name="objectTable">The element object table part of the image binary data.</param>
        /// <param name="objectData">TObjectBinimage memory instance.</param>
        private void redraw(byte[] objectTable, byte[] objectData)
        {
            // Byte 48 is the background color index; 255 becomes -1, which means no background is
            // painted behind the image.
            int colorAttribute = objectTable[48];

            if (colorAttribute == 255)
                colorAttribute = -1;

            byte operandType = objectTable[54];
            short operandDataType = BitConverter.ToInt16(objectTable, 0x10);
            long operandValue;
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

            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            int value = BitConverter.ToInt32(objectTable, 44);
            int xPosition, yPosition;
            // The int at offset 44 is a display address, which GetPositionFromDisplayAddress turns
            // into x and y for the page width.
            DrawingUtils.GetPositionFromDisplayAddress(value, out xPosition, out yPosition, this.ParentPageEntity.Width);

            // Disable, Marking and Focus replace the background color only when one is set, so an
            // element without a background keeps none. TouchColor and any other mode keep the
            // element's own color.
            switch (this.ActiveElementOperands)
            {
                case ColorVisionEntity.en_ActiveElementOperands.Disable:
                    if (colorAttribute > -1)
                        colorAttribute = this.ParentPageEntity.DisableModeColorAsIndex;

                    break;
                case ColorVisionEntity.en_ActiveElementOperands.Marking:
                    if (colorAttribute > -1)
                        colorAttribute = this.ParentPageEntity.MarkingViewColorAsIndex;

                    break;
                case ColorVisionEntity.en_ActiveElementOperands.Focus:
                    if (colorAttribute > -1)
                        colorAttribute = this.ParentPageEntity.FocusColorAsIndex;

                    break;
                case ColorVisionEntity.en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(xPosition, yPosition, width, height, this.ParentPageEntity.BackColor);

                    return;
            }

            var imageData = new byte[14];

            // Operand value 0 selects the descriptor at object data offset 2, and 1 selects the
            // one at offset 16. Any other value returns without drawing anything.
            switch (operandValue)
            {
                case 0:
                    Array.Copy(objectData, 2, imageData, 0, imageData.Length);
                    break;
                case 1:
                    Array.Copy(objectData, 16, imageData, 0, imageData.Length);
                    break;
                default:
                    return;
            }
            if (colorAttribute > -1) //draw a flat rectangle before drawing the image to support transperency.
                DrawingUtils.DrawFlatRectangle(xPosition, yPosition, width, height, colorAttribute);

            // An int of -1 at offset 10 of the descriptor means no image; the area is then filled
            // with the background color, or with the page background when none is set.
            if (BitConverter.ToInt32(imageData, 0xa) != -1)
            {
                this.ParentPageEntity.ImageDrawer.DrawImage(imageData, colorAttribute, width, height);
            }
            else
            {
                if (colorAttribute == -1)
                    DrawingUtils.DrawFlatRectangle(xPosition, yPosition, width, height, this.ParentPageEntity.BackColor);
                else
                    DrawingUtils.DrawFlatRectangle(xPosition, yPosition, width, height, colorAttribute);

            }

        }
    }
}
