/*
 * Draws a bar graph element by splitting its binary record into a 90-byte object table and the
 * object data that follows. The minimum and maximum come from two 8-byte operand structures in the
 * object data, resolved through the page's PLC. The linked operand value comes from the object
 * table, and together they give a fill percentage from 0 to 100. That percentage sizes a filled
 * rectangle anchored to one side of the element, according to the draw direction. The rectangle is
 * drawn over a flat or gradient-edged background whose colors depend on the element's current
 * mode.
 */
#region

using System;

#endregion

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    /// <summary>
    /// Entity that represents ColorVision bar Graph entity
    /// </summary>
    class BarGraph : ColorVisionEntity
    {
        /// <summary>
        /// The first 90 bytes are the object table and the rest is the object data; a record
        /// shorter than 90 bytes gives a negative array size and the allocation throws.
        /// </summary>
        public override void Draw()
        {
            byte[] objectData = new byte[this.HmiElementBinaryData.Length - 90];
            byte[] objectTable = new byte[90];
            Array.Copy(this.HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(this.HmiElementBinaryData, 90, objectData, 0, objectData.Length);
            this.redraw(objectData, objectTable);
        }

        /// <summary>
        /// Takes the fill color index from byte 4 of the object data, gets the fill percentage from
        /// computeBarGraphParams and passes both to drawBarGraph, which may still replace the fill
        /// color depending on the element's mode.
        /// </summary>
        private void redraw(byte[] objectData, byte[] objectTable)
        {
            int barGraphFillColor = objectData[4];
            int percentage = 0;
            int minValue, maxValue;
            byte valueType;
            long linkOperandValue;
            valueType = objectData[2];
            this.computeBarGraphParams(out percentage, out minValue, out maxValue, out linkOperandValue, objectTable, objectData);
            this.drawBarGraph(percentage, barGraphFillColor, objectTable, objectData);
        }

        /// <summary>
        /// Supportive method for bar graph handle.
        /// The method computes percentage value that relatively shows the bar graph filled.
        /// </summary>
        private void computeBarGraphParams(out int percentage, out int minValue, out int maxValue, out long linkOperandValue, byte[] objectTable, byte[] objectData)
        {
            int myMinValue;
            int myMaxValue;
            long myLinkOperandValue;
            byte[] minMaxBuffer = new byte[8];
            byte linkOperandType = objectTable[54];
            // The minimum is the 8-byte operand structure at object data offset 6;
            // GetOperandStructValue resolves it through the page's PLC, and its first value is
            // parsed back as an int.
            Array.Copy(objectData, 6, minMaxBuffer, 0, minMaxBuffer.Length);
            OperandRequest bufferOperand = Utils.GetOperandStructValue(minMaxBuffer, 0x01, this.ParentPageEntity.Plc);
            myMinValue = int.Parse(bufferOperand.Values[0].ToString());

            // The maximum is the next 8-byte structure, at offset 14 (0xe), directly after the
            // minimum.
            Array.Copy(objectData, 0xe, minMaxBuffer, 0, minMaxBuffer.Length);
            bufferOperand = Utils.GetOperandStructValue(minMaxBuffer, 0x01, this.ParentPageEntity.Plc);
            myMaxValue = int.Parse(bufferOperand.Values[0].ToString());


            // The linked operand's current value is 4 bytes at object table offset 58. Double-word
            // operand types read it unsigned, so values above 2,147,483,647 stay positive in the
            // long; all other types read it as a signed int.
            switch ((Utils.en_OperandTypes)linkOperandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    myLinkOperandValue = BitConverter.ToUInt32(objectTable, 58);
                    break;
                default:
                    myLinkOperandValue = BitConverter.ToInt32(objectTable, 58);
                    break;
            }
            long numerator = myLinkOperandValue - myMinValue;

            // The range and numerator are computed as long so that, for example, max 2,000,000,000
            // and min -2,000,000,000 do not overflow.
            long deno = (long)myMaxValue - myMinValue;
            // A zero range (min equal to max) would divide by zero below, so the bar is drawn
            // empty.
            if (deno == 0)
            {
                percentage = 0;
                minValue = myMinValue;
                maxValue = myMaxValue;
                linkOperandValue = myLinkOperandValue;
                return;
            }
            // Values outside the range are clamped: above max gives a full bar, below min an empty
            // one.
            if (myLinkOperandValue > myMaxValue)
            {
                percentage = 100;
             }
            else if (myLinkOperandValue < myMinValue)
            {
                percentage = 0;
            }
            else if (numerator > 0)
            {
                // Rounds to the nearest percent by adding half the range before dividing; with min
                // 0, max 200 and value 101 this gives (10100 + 100) / 200 = 51.
                percentage = (int)((100 * numerator + deno / 2) / deno);
            }
            else
            {
                // A value equal to min gives a zero numerator and lands here.
                percentage = 0;
            }

            minValue = myMinValue;
            maxValue = myMaxValue;
            linkOperandValue = myLinkOperandValue;

        }

        /// <summary>
        /// Reads geometry and colors from the object table and lets the element's mode replace the
        /// colors or hide the element. It then sizes the fill rectangle from the percentage and
        /// direction, draws the background, and draws the fill over it.
        /// </summary>
        private void drawBarGraph(int percentage, int barGraphFillColor, byte[] objectTable, byte[] objectData)
        {
            #region getting defined structs members

            short width;
            short height;
            byte[] lineBuffer = new byte[8];
            int xPosition, yPosition, lineWitdh, lineHeight;
            int backgroungElementColor = objectTable[4];
            int innerBorderColor = objectTable[70];
            int xorColor = objectTable[74];
            // Byte 48 serves both as the flat edge color and, cast below, as the gradient pivot
            // color.
            int barGraphEdgeColor = objectTable[48];
            width = BitConverter.ToInt16(objectTable, 40);
            height = BitConverter.ToInt16(objectTable, 42);
            DrawingUtils.en_BarGraphDrawType barGraphDrawType = (DrawingUtils.en_BarGraphDrawType)objectData[3];
            DrawingUtils.en_RectAppearance backgroundRectAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_GradientPivotColors pivotColor = (DrawingUtils.en_GradientPivotColors)objectTable[48];
            DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)objectTable[51];
            // The 8 bytes at offset 40 also hold the width and height read above. They go to
            // getLineStructParameter to get the position, plus the size used for flat drawing and
            // for hiding.
            Array.Copy(objectTable, 40, lineBuffer, 0, lineBuffer.Length);
            DrawingUtils.getLineStructParameter(lineBuffer, out xPosition, out yPosition, out lineWitdh, out lineHeight, this.ParentPageEntity.Width);
            #endregion
            #region setting working mode
            // A touched element whose background byte is 0x08 is switched to TouchColor mode; this
            // sets the element's ActiveElementOperands, not just a local value.
            if ((TouchStatus == 1) && (backgroungElementColor == 0x08))
                this.ActiveElementOperands = Entities.ColorVisionEntity.en_ActiveElementOperands.TouchColor;

            // Each listed mode replaces the pivot and fill colors with the page's colors for that
            // mode. TouchColor uses object table bytes 70 and 74 instead, and any other mode keeps
            // the element's own colors.
            switch (this.ActiveElementOperands)
            {
                case ColorVisionEntity.en_ActiveElementOperands.Disable:
                    pivotColor = (DrawingUtils.en_GradientPivotColors)this.ParentPageEntity.DisableModeColorAsIndex;
                    barGraphFillColor = this.ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case ColorVisionEntity.en_ActiveElementOperands.Marking:
                    pivotColor = (DrawingUtils.en_GradientPivotColors)this.ParentPageEntity.MarkingViewColorAsIndex;
                    barGraphFillColor = this.ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case ColorVisionEntity.en_ActiveElementOperands.Focus:
                    pivotColor = (DrawingUtils.en_GradientPivotColors)this.ParentPageEntity.FocusColorAsIndex;
                    barGraphFillColor = this.ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case ColorVisionEntity.en_ActiveElementOperands.TouchColor:
                    pivotColor = (DrawingUtils.en_GradientPivotColors)innerBorderColor;
                    barGraphFillColor = xorColor;
                    break;
                case ColorVisionEntity.en_ActiveElementOperands.Hide:
                    // Hide paints the element's area with the page background and returns before
                    // anything else is drawn.
                    DrawingUtils.DrawFlatRectangle(xPosition, yPosition, lineWitdh, lineHeight, this.ParentPageEntity.BackColor);
                    
                    return;
            }

            #endregion
            
            int barGraphWidth = 0;
            int barGraphHeight = 0;
            int barGraphXPosition = 0;
            int barGraphYPosition = 0;
            // A Gradient background keeps a 4-pixel border on each side, so the bar works within
            // width - 8 by height - 8, offset by 4; flat backgrounds use the full size. Integer
            // division truncates, so 33% of 99 gives 32. A draw type not listed leaves all four
            // values at 0.
            switch (barGraphDrawType)
            {
                #region switch barGraphDrawType

                case DrawingUtils.en_BarGraphDrawType.BottomToTop:

                    barGraphWidth = backgroundRectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? width - 8 : width;
                    barGraphHeight = backgroundRectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? (height - 8) * percentage / 100 : height * percentage / 100;
                    // The bar grows up from the bottom. With height 100, Gradient and 50%, the bar
                    // height is 92 * 50 / 100 = 46 and its top is y + 100 - 46 - 4 = y + 50, so it
                    // ends 4 pixels above the bottom edge.
                    barGraphYPosition = backgroundRectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? yPosition + (height - barGraphHeight) - 4 : yPosition + height - barGraphHeight;
                    barGraphXPosition = backgroundRectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? xPosition + 4 : xPosition;
                    break;
                case DrawingUtils.en_BarGraphDrawType.TopToBottom:
                    barGraphWidth = backgroundRectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? width - 8 : width;
                    barGraphHeight = backgroundRectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? (height - 8) * percentage / 100 : height * percentage / 100;
                    // Top-to-bottom bars anchor at the top edge, plus the inset, and grow
                    // downward.
                    barGraphYPosition = backgroundRectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? yPosition + 4 : yPosition;
                    barGraphXPosition = backgroundRectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? xPosition + 4 : xPosition;
                    break;
                case DrawingUtils.en_BarGraphDrawType.LeftToRight:
                    // Horizontal bars scale the width instead and keep the full or inset height.
                    barGraphWidth = backgroundRectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? (width - 8) * percentage / 100 : width * percentage / 100;
                    barGraphHeight = backgroundRectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? height - 8 : height;
                    barGraphYPosition = backgroundRectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? yPosition + 4 : yPosition;
                    barGraphXPosition = backgroundRectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? xPosition + 4 : xPosition;
                    break;
                case DrawingUtils.en_BarGraphDrawType.RightToLeft:
                    barGraphWidth = backgroundRectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? (width - 8) * percentage / 100 : width * percentage / 100;
                    barGraphHeight = backgroundRectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? height - 8 : height;
                    barGraphYPosition = backgroundRectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? yPosition + 4 : yPosition;
                    // Right-to-left bars anchor at the right edge: the left x is the right edge
                    // minus the inset minus the bar width.
                    barGraphXPosition = backgroundRectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ?
                        xPosition + width - 4 - barGraphWidth : xPosition + width - barGraphWidth;
                    break;
                #endregion
            }
           
            // Only Flat uses the edge color and the size from getLineStructParameter; any other
            // appearance draws gradient edges using the width and height from offsets 40 and 42.
            switch (backgroundRectAppearance)
            {
                case DrawingUtils.en_RectAppearance.Flat:
                    DrawingUtils.DrawFlatRectangle(xPosition, yPosition, lineWitdh, lineHeight, barGraphEdgeColor);
                    break;
                default:
                    DrawingUtils.DrawRectangleWithGradientEdges(xPosition, yPosition, width, height, pivotColor, buttonState);
                    break;
            }
            // The fill is drawn last so that it covers the background.
            DrawingUtils.DrawFlatRectangle(barGraphXPosition, barGraphYPosition, barGraphWidth, barGraphHeight, barGraphFillColor);

        }
    }
}
