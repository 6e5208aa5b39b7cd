/*
 * Draws an image from a 14-byte path in the data block, over an optional background fill. A
 * background palette index equal to DrawingUtils.TRANSPARENT becomes -1. That value suppresses the
 * fill and stops the Disable, Marking and Focus states from replacing the colour. The Hide state
 * paints the box with the page background and returns without drawing the image.
 */
using System;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class StaticImage : ColorVisionEntity
    {
        #region Implementation of abstract method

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
            // -1 means no fill. It is also the value passed on to DrawImage as the background.
            if (backColor == DrawingUtils.TRANSPARENT)
            {
                backColor = -1;
            }


            Int16 localizationTableStrNum = BitConverter.ToInt16(objectTable, 16);

            var linkOperandType = (Utils.en_OperandTypes)objectTable[(int)en_CVObjectTableIndexes.objLinkOperandType];
            switch (linkOperandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    BitConverter.ToUInt32(objectTable, (int)en_CVObjectTableIndexes.objLinkOperandValue);
                    break;
                default:
                    BitConverter.ToInt32(objectTable, (int)en_CVObjectTableIndexes.objLinkOperandValue);
                    break;
            }

            int X, Y;  // X - left top x coordinate; Y - left top y coordinate;

            var objectWidth = BitConverter.ToUInt16(objectTable, (int)en_CVObjectTableIndexes.objWidth);
            var objectHeight = BitConverter.ToUInt16(objectTable, (int)en_CVObjectTableIndexes.objHeight);
            var position = BitConverter.ToInt32(objectTable, (int)en_CVObjectTableIndexes.objPosistion);

            DrawingUtils.GetPositionFromDisplayAddress(position, out X, out Y, ParentPageEntity.Width);

            // There is no TouchColor case here, so touch mode keeps the stored background.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    if (backColor > -1)
                    {
                        backColor = ParentPageEntity.DisableModeColorAsIndex;
                    }
                    break;
                case en_ActiveElementOperands.Marking:
                    if (backColor > -1)
                    {
                        backColor = ParentPageEntity.MarkingViewColorAsIndex;
                    }
                    break;
                case en_ActiveElementOperands.Focus:
                    if (backColor > -1)
                    {
                        backColor = ParentPageEntity.FocusColorAsIndex;
                    }
                    break;
                case en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(X, Y, objectWidth, objectHeight, ParentPageEntity.BackColor);
                    return;
            }

            // The fill happens only for a non-transparent colour, before the image, so the image
            // is drawn on top of it.
            if (backColor > -1)
            {
                DrawingUtils.DrawFlatRectangle(X, Y, objectWidth, objectHeight, backColor);
            }

            // The image path is bytes 2 to 15 of the data block.
            var imagePath = new byte[14];
            Array.Copy(objectData, 2, imagePath, 0, imagePath.Length);

            ParentPageEntity.ImageDrawer.DrawImage(imagePath, backColor, objectWidth, objectHeight);



        }
        #endregion
    }
}
