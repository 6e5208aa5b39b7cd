/*
 * Draws a rounded rectangle described by one 8-byte line structure in the data block. It uses the
 * palette colour given by the lineColor byte, or the entity's BackColor while the element is in
 * the Hide state. The object table part of the blob is not read.
 */
using System;
using Xamarin.Forms;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class RoundRectangle : ColorVisionEntity
    {

        #region Implementation of abstract method

        public override void Draw()
        {

            var objectData = new byte[HmiElementBinaryData.Length - ObjectTableLegth];
            Array.Copy(HmiElementBinaryData, ObjectTableLegth, objectData, 0, objectData.Length);
            redraw(objectData);
        }
        #endregion

        #region Methods

        void redraw(byte[] objectData)
        {
            var lineStructure = new byte[8]; //line structure
            int positionX, positionY, widthLine, heightLine;


            Color backColor;
            if (ActiveElementOperands.Equals(en_ActiveElementOperands.Hide))
            {
                backColor = BackColor;
            }
            else
            {
                backColor = DrawingUtils.GetRgbFromColorTable(
                    Convert.ToInt32(objectData[(int)en_RoundRectangleTableIndexes.lineColor]));
            }

            // The single line structure at lineStructureOffset supplies the position, width and
            // height, converted with the page width in the same way as the other shapes.
            Array.Copy(objectData, (int)en_RoundRectangleTableIndexes.lineStructureOffset, lineStructure, 0, lineStructure.Length);
            DrawingUtils.getLineStructParameter(lineStructure, out positionX, out positionY, out widthLine, out heightLine, ParentPageEntity.Width);
            DrawingUtils.DrawRoundRectandle(positionX, positionY, widthLine, heightLine, backColor, 1f);

        }
        #endregion
    }
}
