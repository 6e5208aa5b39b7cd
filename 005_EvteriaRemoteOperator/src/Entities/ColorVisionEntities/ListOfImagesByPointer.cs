/*
 * Shows one image out of a list, chosen by using the linked operand value as an index. redraw
 * reads the background colour, rectangle and linked value from the 90-byte object table, and the
 * list length from object data byte 2. It then applies the active-element state and passes the
 * selected 14-byte image record to the parent page's ImageDrawer.
 */
using Evteria.RemoteOperator.Entities;
using Xamarin.Forms;
using Evteria.RemoteOperator.Entities.ColorVisionEntities;
using Evteria.ComDriver;
using Evteria.RemoteOperator.Fonts;
using System;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class ListOfImagesByPointer : ColorVisionEntity
    {
        #region Properties
        #endregion

        #region Ctor

        #endregion

        #region Methods

        public override void Draw()
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];

            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            redraw(objectTable, objectData);
        }

        private void redraw(byte[] objectTable, byte[] objectData)
        {
            //Object Table Data structure parameters
            int layerID = objectTable[48];
            // A background byte of 0xFF becomes -1, meaning no background. In that case no
            // rectangle is filled, the state colours are not substituted, and -1 is passed on to
            // DrawImage.
            if (layerID == 0xFF)
                layerID = -1;

            int operandType = objectTable[54];
            Int16 linkMassAddress = BitConverter.ToInt16(objectTable, 16);
            long linkOperandValue = 0;
            

            // DW-type operands are read as unsigned and all others as signed. An unsigned value
            // can never be negative, but a large one still fails the upper bound check below.
            switch ((Utils.en_OperandTypes)operandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    linkOperandValue = BitConverter.ToUInt32(objectTable, 58);
                    break;
                default:
                    linkOperandValue = BitConverter.ToInt32(objectTable, 58);
                    break;
            }


            int positionX, positionY;
            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            int displayAddress = BitConverter.ToInt32(objectTable, 44);

            //Object Data structure parameters
            Int16 listSize = BitConverter.ToInt16(objectData, 2);

            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out positionX, out positionY, ParentPageEntity.Width);

            // Disable, Marking and Focus swap in the page's state colour only when a background
            // exists. Hide clears the rectangle with the page back colour and returns without
            // drawing an image.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    if (layerID > -1)
                        layerID = ParentPageEntity.DisableModeColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    if (layerID > -1)
                        layerID = ParentPageEntity.MarkingViewColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    if (layerID > -1)
                        layerID = ParentPageEntity.FocusColorAsIndex;
                    break;
                case en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(positionX, positionY, width, height, ParentPageEntity.BackColor);
                    return;
            }

            if (layerID > -1)
                DrawingUtils.DrawFlatRectangle(positionX, positionY, width, height, layerID);

            // Values outside 0 to listSize - 1 draw no image and leave only the background. Image
            // records are 14 bytes each, starting at object data byte 4. For example, a value of 2
            // copies bytes 32 to 45.
            if (linkOperandValue > -1 && linkOperandValue < listSize)
            {

                byte[] item = new byte[14];
                Array.Copy(objectData, (int)(4 + linkOperandValue * 14), item, 0, item.Length);

                ParentPageEntity.ImageDrawer.DrawImage(item, layerID, width, height);
            }
        }

        #endregion

        #region Events Handlers

        #endregion
    }
}
