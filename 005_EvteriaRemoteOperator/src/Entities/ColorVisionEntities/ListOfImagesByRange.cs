/*
 * Shows the image whose value range contains the linked operand value. redraw decodes the same
 * object-table fields as the pointer-based list, then applies the active-element state and the
 * background. Next it reads listSize entries of 30 bytes from object data byte 4. Each entry holds
 * an 8-byte operand structure for the lower bound, another for the upper bound, and a 14-byte
 * image record. Bounds are resolved through Utils.GetOperandStructValue against the parent page's
 * Plc. The first range containing the value selects the image passed to ImageDrawer.
 */
using Evteria.RemoteOperator.Entities;
using Xamarin.Forms;
using Evteria.RemoteOperator.Entities.ColorVisionEntities;
using Evteria.ComDriver;
using System.Linq;
using System.Collections.Generic;
using Evteria.RemoteOperator.Fonts;
using System;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class ListOfImagesByRange : ColorVisionEntity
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
            // A background byte of 0xFF becomes -1. That suppresses the background fill and the
            // state colour swaps, and -1 is handed to DrawImage.
            if (layerID == 0xFF)
                layerID = -1;

            int operandType = objectTable[54];
            Int16 linkMassAddress = BitConverter.ToInt16(objectTable, 16);
            long linkOperandValue = 0;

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

            List<Range> rangeList = new List<Range>();
            byte[] ranges = new byte[8];

            // Entry i occupies bytes 4 + 30·i to 33 + 30·i. listSize is read as a signed 16-bit
            // value, so a count of zero or below builds an empty list and no image is drawn.
            for (int item = 0; item < listSize; item++)
            {
                Range range = new Range();

                Array.Copy(objectData, 4 + item * 30, ranges, 0, ranges.Length);
                OperandRequest bound = Utils.GetOperandStructValue(ranges, 1, ParentPageEntity.Plc);
                // Both bounds go through a text round trip. int.Parse throws if the resolved
                // value's text is not an integer inside the Int32 range, so an out-of-range bound
                // stops the draw.
                range.FromValue = int.Parse(bound.Values[0].ToString());

                Array.Copy(objectData, 12 + item * 30, ranges, 0, ranges.Length);
                bound = Utils.GetOperandStructValue(ranges, 1, ParentPageEntity.Plc);
                range.ToValue = int.Parse(bound.Values[0].ToString());

                rangeList.Add(range);
            }

            // Both bounds are inclusive. With ranges 0..9 and 10..19 and a linked value of 12,
            // only the second range matches. Overlapping ranges resolve to the earliest one in
            // list order.
            var matchRange = rangeList.Where(range =>
                                                                range.FromValue <= linkOperandValue &&
                                                                linkOperandValue <= range.ToValue
                                                              ).ToArray();

            if (matchRange.Count() > 0)
            {
                ranges = new byte[14];

                // Range is a struct, so IndexOf compares bounds by value. Because Where keeps list
                // order, the result is the index of the first matching range. Its image record
                // sits at 20 + 30·index, for example bytes 50 to 63 for index 1.
                Array.Copy(objectData, 20 + 30 * rangeList.IndexOf(matchRange[0]),
                            ranges, 0, ranges.Length);

                ParentPageEntity.ImageDrawer.DrawImage(ranges, layerID, width, height);
            }
        }

        #endregion

        #region Events Handlers

        #endregion

        #region Private Struct

        private struct Range
        {
            public int FromValue;
            public int ToValue;
        }

        #endregion
    }
}
