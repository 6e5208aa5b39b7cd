/*
 * Draws one meter chosen from a list by the linked operand value. redraw reads the meter count and
 * the size of each meter record from object data, then uses the linked value from the 90-byte
 * object table as an index. The chosen meter's own 8-byte operand structure is resolved through
 * the parent page's Plc to get the value the pointer shows. That value, its operand type and the
 * meter's fields go to drawSingleMeter. drawSingleMeter paints the background, the dial image and
 * a pointer line whose angle interpolates the value between the meter's limits.
 */
using Evteria.RemoteOperator.Entities;
using Xamarin.Forms;
using Evteria.RemoteOperator.Entities.ColorVisionEntities;
using Evteria.ComDriver;
using Evteria.RemoteOperator.Fonts;
using System;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class ListOfMeters : ColorVisionEntity 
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
            #region Get Object Variables

            //Object Data structure parameters
            int meterCount = BitConverter.ToUInt16(objectData, 2);
            int singleMeterSize = BitConverter.ToUInt16(objectData, 4);
            int linkMassAddress = BitConverter.ToInt16(objectTable, 16);
            int operandType = objectTable[54];
            long linkOperandValue = 0;

            // DW-type operands are read as unsigned 32-bit and all others as signed. This value
            // only selects the meter; the pointer is driven by the value resolved from the meter
            // record.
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
            #endregion


            // An index outside 0 to meterCount - 1 draws nothing at all, not even the background
            // or the Hide clear, because those happen only inside drawSingleMeter.
            if (linkOperandValue > -1 && linkOperandValue < meterCount)
            {
                byte[] meterData = new byte[singleMeterSize - 6];
                byte[] linkVar = new byte[8];

                // Meter records start at object data byte 6 and are singleMeterSize bytes long.
                // The first 8 bytes of a record are the operand structure whose resolved value
                // drives the pointer.
                Array.Copy(objectData, 6 + (int)(singleMeterSize * linkOperandValue), linkVar, 0, linkVar.Length);

                OperandRequest pointerOperand = Utils.GetOperandStructValue(linkVar, 1, ParentPageEntity.Plc);
                // long.Parse throws if the resolved value's text is not an integer in the Int64
                // range.
                long operandValue = long.Parse(pointerOperand.Values[0].ToString());

                // The rest of the record is copied into meterData from index 2, so meterData uses
                // the same offsets as Meter's object data: image record at 2, pointer colour at
                // 16, angles at 24 and 26, limits at 28 and 32. For example, with singleMeterSize
                // 44 and index 1, the operand structure is bytes 50 to 57, the fields are bytes 58
                // to 93, and meterData is 38 bytes long.
                Array.Copy(objectData, 6 + (int)(singleMeterSize * linkOperandValue + 8), meterData, 2, meterData.Length - 2);

                drawSingleMeter(objectTable,
                                meterData, operandValue, pointerOperand.OperandType);
            }
        }

        private void drawSingleMeter(byte[] objectTable, byte[] meterData, long linkOperandValue,
                                                          Utils.en_OperandTypes operandType)
        {
            #region Get Object Variables
            //Object Table Data structure

            int layerID = objectTable[48];
            if (layerID == 0xFF)
                layerID = -1;

            int positionX, positionY;
            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            int displayAddress = BitConverter.ToInt32(objectTable, 44);


            //Object Data structure
            byte[] pointerImageTable;
            int pointerColor, pointerSize, startAngle,
                pCenterX, pCenterY, pRadius,
                pEndAngle;
            long minValue, maxValue;
            double phi;
            int rotateClockwise;
            #endregion


            #region Calculations
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out positionX, out positionY, ParentPageEntity.Width);

            // Only Hide is acted on here. Disable, Marking and Focus leave the object table
            // background unchanged.
            if (ActiveElementOperands == en_ActiveElementOperands.Hide)
            {
                DrawingUtils.DrawFlatRectangle(positionX, positionY, width, height,
                      ParentPageEntity.BackColor);
                return;
            }

            if (layerID > -1)
            {
                DrawingUtils.DrawFlatRectangle(positionX, positionY, width, height,
                            layerID);
            }

            pointerImageTable = new byte[14];
            Array.Copy(meterData, 2, pointerImageTable, 0, pointerImageTable.Length);

            ParentPageEntity.ImageDrawer.DrawImage(pointerImageTable, layerID, width, height);

            pointerColor = meterData[16];
            pRadius = meterData[17];
            pointerSize = meterData[18];
            rotateClockwise = meterData[19];

            pCenterX = BitConverter.ToUInt16(meterData, 20);
            pCenterY = BitConverter.ToUInt16(meterData, 22);

            startAngle = BitConverter.ToUInt16(meterData, 24);
            pEndAngle = BitConverter.ToUInt16(meterData, 26);

            // The limits take their signedness from the resolved operand's type, not from the
            // object table's operand byte. This keeps them consistent with the value they are
            // compared with.
            switch (operandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    minValue = BitConverter.ToUInt32(meterData, 28);
                    maxValue = BitConverter.ToUInt32(meterData, 32);
                    break;
                default:
                    minValue = BitConverter.ToInt32(meterData, 28);
                    maxValue = BitConverter.ToInt32(meterData, 32);
                    break;
            }

            // The angles are adjusted so that interpolation runs in the configured direction. For
            // example, clockwise with start 0 and end 90 becomes an end of -270.
            if (rotateClockwise != 0)
            {
                if (pEndAngle >= startAngle)
                    pEndAngle -= 360;
            }
            else if (startAngle >= pEndAngle)
                startAngle -= 360;

            // Equal limits give a fraction of 0 instead of dividing by zero. The clamp pins values
            // outside the limits to an end: with limits 0 and 200, a value of 250 gives 1.25,
            // which becomes 1.
            if (maxValue == minValue)
                phi = 0;
            else
                phi = (double)(linkOperandValue - minValue) / (double)(maxValue - minValue);
            if (phi > 1)
                phi = 1;
            else if (phi < 0)
                phi = 0;

            //up = clockwise
            //bottom = counterclockwise

            if (rotateClockwise == 0)
            {
                // Both branches interpolate the same way; the direction is already encoded by the
                // angle adjustment above.
                phi = startAngle + phi * (pEndAngle - startAngle);
            }
            else
            {
                phi = startAngle + phi * (pEndAngle - startAngle);
            }

            // Turning the angle into 90 - angle and using Sin for x and Cos for y puts the tip at
            // that angle counterclockwise from the positive x axis, with screen y growing
            // downward. So 0 points right and 90 points up. Math.Round rounds halves to even, and
            // the (int) casts truncate toward zero.
            phi = 90 - phi;
            phi = Math.Round(phi, 0);

            DrawingUtils.DrawLine(pCenterX, pCenterY,
                                 pCenterX + (int)(pRadius * Math.Sin(phi * Math.PI / 180)),
                                 pCenterY -
                                 (int)(pRadius * Math.Cos(phi * Math.PI / 180)),
                                 pointerColor, pointerSize);
            #endregion
        }

        #endregion

        #region Event Handlers

        #endregion
    }
}
