/*
 * Draws a single analog meter made of a background rectangle, a dial image and a pointer line.
 * redraw reads the rectangle, background colour and linked operand value from the 90-byte object
 * table. From the object data it reads the dial image record, pointer geometry, angles and limits.
 * It then interpolates the linked value between the limits to get an angle and draws the pointer
 * from the centre. ListOfMeters decodes each of its meter records at the same offsets and with the
 * same arithmetic.
 */
using Evteria.RemoteOperator.Entities;
using Xamarin.Forms;
using Evteria.RemoteOperator.Entities.ColorVisionEntities;
using Evteria.ComDriver;
using Evteria.RemoteOperator.Fonts;
using System;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class Meter : ColorVisionEntity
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
            //Object Table Data structure
            int layerID = objectTable[48];
            // A background byte of 0xFF becomes -1. That skips the background fill and passes -1
            // on to DrawImage.
            if (layerID == 0xFF)
                layerID = -1;

            int operandType = objectTable[54];

            int linkMassAddress = BitConverter.ToInt16(objectTable, 16);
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

            //Object Data structure
            byte[] pointerImageTable;
            int pointerColor, pointerSize, startAngle,
                pCenterX, pCenterY, pRadius,
                pEndAngle;
            long minValue, maxValue;
            double phi;
            int rotateClockwise;

            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out positionX, out positionY, ParentPageEntity.Width);

            // Only Hide is acted on, clearing the rectangle with the page back colour and
            // returning. Disable, Marking and Focus do not change this element.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(positionX, positionY, width, height, ParentPageEntity.BackColor);
                    return;
            }

            if (layerID > -1)
            {
                DrawingUtils.DrawFlatRectangle(positionX, positionY, width, height, layerID);
            }

            // The 14-byte dial image record at object data byte 2 is drawn before the pointer, so
            // the pointer line is painted on top of it.
            pointerImageTable = new byte[14];
            Array.Copy(objectData, 2, pointerImageTable, 0, pointerImageTable.Length);

            ParentPageEntity.ImageDrawer.DrawImage(pointerImageTable, layerID, width, height);

            // Pointer colour index, radius, line width and direction flag are single bytes, so the
            // radius is at most 255 pixels. The centre coordinates and the start and end angles in
            // degrees are unsigned 16-bit values at bytes 20, 22, 24 and 26.
            pointerColor = objectData[16];
            pRadius = objectData[17];
            pointerSize = objectData[18];
            rotateClockwise = objectData[19];

            pCenterX = BitConverter.ToUInt16(objectData, 20);
            pCenterY = BitConverter.ToUInt16(objectData, 22);

            startAngle = BitConverter.ToUInt16(objectData, 24);
            pEndAngle = BitConverter.ToUInt16(objectData, 26);

            switch ((Utils.en_OperandTypes)operandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    minValue = BitConverter.ToUInt32(objectData, 28);
                    maxValue = BitConverter.ToUInt32(objectData, 32);
                    break;
                default:
                    minValue = BitConverter.ToInt32(objectData, 28);
                    maxValue = BitConverter.ToInt32(objectData, 32);
                    break;
            }

            // Clockwise meters must end below the start angle and counter-clockwise meters must
            // start below the end angle, so 360 is subtracted when needed. For example,
            // counter-clockwise with start 300 and end 60 gives start -60, and a value at
            // mid-range points at 0.
            if (rotateClockwise != 0)
            {
                if (pEndAngle >= startAngle)
                    pEndAngle -= 360;
            }
            else if (startAngle >= pEndAngle)
                startAngle -= 360;

            // Equal limits give a fraction of 0 instead of dividing by zero. Clamping keeps
            // out-of-range values at the nearest end of the scale, so a value below the minimum
            // shows the start angle.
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
                // Both branches are identical; direction comes only from the angle adjustment
                // above. Example: limits 0 and 100, value 25, clockwise with start 90 and end 0.
                // The end stays 0 because it is below the start, giving 90 + 0.25·(0 - 90) = 67.5.
                phi = startAngle + phi * (pEndAngle - startAngle);
            }
            else
            {
                phi = startAngle + phi * (pEndAngle - startAngle);
            }

            // Continuing the example, 90 - 67.5 = 22.5, which Math.Round rounds to even as 22.
            // With radius 40 the tip lands (int)(40·sin 22°) = 14 pixels right of the centre and
            // (int)(40·cos 22°) = 37 pixels above it. The pointer direction is therefore measured
            // counterclockwise from the right with screen y growing downward.
            phi = 90 - phi;
            phi = Math.Round(phi, 0);

            DrawingUtils.DrawLine(pCenterX, pCenterY,
                                 pCenterX + (int)(pRadius * Math.Sin(phi * Math.PI / 180)),
                                 pCenterY - (int)(pRadius * Math.Cos(phi * Math.PI / 180)),
                                 pointerColor, pointerSize);
        }
        #endregion

        #region Events Handlers

        #endregion
    }
}
