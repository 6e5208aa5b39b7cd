/*
 * Draws an LED-graph element from its binary definition. Draw splits the element bytes into a
 * 90-byte object table and the trailing object data, and redraw decodes both. The object table
 * supplies the linked operand value, the outer rectangle and its appearance. The active-element
 * state can replace the background colour or blank the area. The object data then gives a frame
 * rectangle and a list of LED records. Each LED is drawn in one of two colours, depending on
 * whether the linked value reaches that LED's threshold.
 */
using System;
using Evteria.RemoteOperator.Entities;
using Xamarin.Forms;
using Evteria.RemoteOperator.Entities.ColorVisionEntities;
using Evteria.ComDriver;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class LedGraph : ColorVisionEntity
    {
        #region Properties
        #endregion

        #region Ctor

        #endregion

        #region Methods

        /// <summary>
        /// The first 90 bytes are the object table and everything after them is object data, so
        /// offsets in redraw restart at 0 for the data part. If HmiElementBinaryData holds fewer
        /// than 90 bytes, the computed array size is negative and the allocation throws.
        /// </summary>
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
            int touchColorID = objectTable[70];
            int touchTextColorID = objectTable[74];
            int operandType = objectTable[54];
            Int16 linkMassAddress = BitConverter.ToInt16(objectTable, 16);
            long linkOperandValue = 0;

            // DW, SystemDW and FastDW operands are read as unsigned 32-bit values, so the bytes FF
            // FF FF FF become 4294967295 in the long. Every other operand type is read as signed
            // Int32, where the same bytes give -1. The thresholds further down are read with the
            // same rule, so both sides of each comparison share one signedness.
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

            int objectSubType = objectTable[4];

            int positionX, positionY;
            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            int displayAddress = BitConverter.ToInt32(objectTable, 44);
            DrawingUtils.en_RectAppearance rectType = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)objectTable[51];
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out positionX, out positionY, ParentPageEntity.Width);

            //If Touched color 
            if (TouchStatus == 1 && objectSubType == 8)//Touch event //Set touch color
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;

            //Object Data Structure
            int BorderWidth, BorderColor, ItemCount, txtColorIndex;
            long MinValue, MaxValue;

            //Get Object Colors
            switch (ActiveElementOperands)
            {
                // Each listed state replaces the object table's background colour index.
                // TouchColor takes the touch colour from object table byte 70. Hide clears the
                // whole element with the page back colour and returns before the frame or any LED
                // is drawn. A state not listed keeps byte 48.
                case en_ActiveElementOperands.Disable:
                    layerID = ParentPageEntity.DisableModeColorAsIndex;
                    txtColorIndex = ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    layerID = ParentPageEntity.MarkingViewColorAsIndex;
                    txtColorIndex = ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    layerID = ParentPageEntity.FocusColorAsIndex;
                    txtColorIndex = ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    layerID = touchColorID;
                    break;
                case en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(positionX, positionY, width, height,
                           ParentPageEntity.BackColor);
                    return;
            }

            // A gradient appearance casts the colour index to a gradient pivot colour and uses the
            // button state from byte 51. Any other appearance fills flat with the index.
            if (rectType == DrawingUtils.en_RectAppearance.Gradient)
            {
                DrawingUtils.DrawRectangleWithGradientEdges(positionX, positionY, width, height,
                              (DrawingUtils.en_GradientPivotColors)layerID,
                              buttonState);
            }
            else
            {
                DrawingUtils.DrawFlatRectangle(positionX, positionY, width, height, layerID);
            }

            BorderWidth = objectData[2];

            switch ((Utils.en_OperandTypes)operandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    MinValue = BitConverter.ToUInt32(objectData, 4);
                    MaxValue = BitConverter.ToUInt32(objectData, 8);
                    break;
                default:
                    MinValue = BitConverter.ToInt32(objectData, 4);
                    MaxValue = BitConverter.ToInt32(objectData, 8);
                    break;
            }

            // The frame has its own display address, size and colour at object data bytes 12, 16,
            // 18 and 20. These are separate from the outer rectangle drawn above, and the frame is
            // painted over it.
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 12),
                       out positionX, out positionY, ParentPageEntity.Width);

            width = BitConverter.ToUInt16(objectData, 16);
            height = BitConverter.ToUInt16(objectData, 18);

            BorderColor = objectData[20];

            DrawingUtils.DrawFlatRectangle(positionX, positionY, width, height, BorderColor);


            // LED records start at object data byte 24 and are 14 bytes each. Within a record:
            // threshold at +0, display address at +4, width at +8, height at +10, colour below the
            // threshold at +12, colour at or above it at +13. The count is a single byte, so at
            // most 255 LEDs; a count of zero draws only the frame.
            ItemCount = objectData[22];
            for (int item = 0; item < ItemCount; item++)
            {

                switch ((Utils.en_OperandTypes)operandType)
                {
                    case Utils.en_OperandTypes.DW:
                    case Utils.en_OperandTypes.SystemDW:
                    case Utils.en_OperandTypes.FastDW:
                        // The per-LED threshold is read into MinValue, with the signedness chosen
                        // by the linked operand's type.
                        MinValue = BitConverter.ToUInt32(objectData, 24 + item * 14);
                        break;
                    default:
                        MinValue = BitConverter.ToInt32(objectData, 24 + item * 14);
                        break;
                }

                DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 28 + item * 14),
                                    out positionX, out positionY, ParentPageEntity.Width);

                width = BitConverter.ToUInt16(objectData, 32 + item * 14);
                height = BitConverter.ToUInt16(objectData, 34 + item * 14);
                // Worked example: with a threshold of 50, a linked value of 30 takes the colour
                // byte at 36 + 14·i, while 50 or more takes the byte at 37 + 14·i. Every LED is
                // compared with the same linked value, so LEDs with ascending thresholds switch
                // colour one after another as the value rises.
                if (linkOperandValue < MinValue)
                {
                    BorderColor = objectData[36 + item * 14];
                }
                else
                {
                    BorderColor = objectData[37 + item * 14];
                }

                DrawingUtils.DrawFlatRectangle(positionX, positionY, width, height, BorderColor);
            }
        }
        #endregion

        #region Events Handlers

        #endregion
    }
}
