/*
 * Draws an ellipse from the object data alone, using the color-table index at byte 2 and the
 * position and size from the 8 bytes at offset 4.
 */
#region

using System;


#endregion

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class Ellipse : ColorVisionEntity
    {
        public override void Draw()
        {
            var objectData = new byte[this.HmiElementBinaryData.Length - 90];
            Array.Copy(this.HmiElementBinaryData, 90, objectData, 0, objectData.Length);
            this.redraw(objectData);
        }

        private void redraw(byte[] objectData)
        {
            byte[] lineBuffer = new byte[8];
            int xPosition, yPosition, width, height;
            Xamarin.Forms.Color lineColor;
            // A hidden ellipse is still drawn, in the entity's own BackColor rather than the
            // page's.
            if (this.ActiveElementOperands.Equals(ColorVisionEntity.en_ActiveElementOperands.Hide))
                lineColor = this.BackColor;
            else
                lineColor = DrawingUtils.GetRgbFromColorTable(Convert.ToInt32(objectData[2]));

            Array.Copy(objectData, 4, lineBuffer, 0, lineBuffer.Length);
            DrawingUtils.getLineStructParameter(lineBuffer, out xPosition, out yPosition, out width, out height, this.ParentPageEntity.Width);

            DrawingUtils.DrawEllipse(xPosition, yPosition, width, height, lineColor, 1f);
        }
    }
}
