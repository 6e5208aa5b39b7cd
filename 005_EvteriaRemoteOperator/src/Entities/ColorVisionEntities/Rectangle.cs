/*
 * Draws a rectangle outline from four 8-byte line structures in the data block. Each horizontal or
 * vertical line is painted as a filled strip whose thickness is the data block's LinksQty byte.
 * The colour is the palette entry named by the lineColor byte, or the entity's BackColor while the
 * element is in the Hide state. The object table part of the blob is not read.
 */
using System;
using Xamarin.Forms;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class Rectangle : ColorVisionEntity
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

        /// <summary>
        /// The line structures start at offset 4 and follow each other every 8 bytes, at offsets 4,
        /// 12, 20 and 28.
        /// </summary>
        void redraw(byte[] objectData)
        {
            var aLineStructure = new byte[8]; //line structure
            var linksQty = Convert.ToInt32(objectData[(int)en_RectangleTableIndexes.LinksQty]);
            int positionX, positionY, widthLine, heightLine;


            Color backColor;
            if (ActiveElementOperands.Equals(en_ActiveElementOperands.Hide))
            {
                backColor = BackColor;
            }
            else
            {
                backColor = DrawingUtils.GetRgbFromColorTable(
                    Convert.ToInt32(objectData[(int)en_RectangleTableIndexes.lineColor]));
            }
            // draw the rectangle from the line structures
            for (var i = 0; i < 4; i++)
            {
                Array.Copy(objectData, i * 8 + 4, aLineStructure, 0, aLineStructure.Length);
                DrawingUtils.getLineStructParameter(aLineStructure, out positionX, out positionY, out widthLine, out heightLine, ParentPageEntity.Width);
                // A zero height marks a horizontal line, drawn linksQty tall; for example, width
                // 100 with linksQty 2 gives a 100 by 2 strip. A zero width marks a vertical strip
                // linksQty wide. A structure with both sizes non-zero is not drawn.
                if (heightLine == 0) // its horizontal line
                {
                    
                    DrawingUtils.DrawFlatRectangle(positionX, positionY, widthLine, heightLine + linksQty, backColor);
                }
                else
                    if (widthLine == 0) //its vertical line
                    {
                        DrawingUtils.DrawFlatRectangle(positionX, positionY, widthLine + linksQty, heightLine, backColor);
                    }
            }

        }
        #endregion
    }
}
