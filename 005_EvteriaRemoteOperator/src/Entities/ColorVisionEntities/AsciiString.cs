/*
 * Draws an ASCII string element by splitting its stored binary data into a 90-byte object table
 * and an object-data tail. Draw trims the tail for NoAction_Ascii objects and passes both parts to
 * redraw. redraw paints the element box in the colour chosen by the element's active state, then
 * reads a block of controller operands and turns their bytes into characters. It masks them with
 * asterisks when that flag is set, and draws the text over the box. The active state and
 * TouchStatus it reads are set by PageEntity.updateHmiElementBinaryData.
 */
namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    using Fonts;
    using System;
    using Xamarin.Forms;

    /// <summary>
    /// Entity for ASCII string elements; PageEntity creates it for both the Ascii and
    /// NoAction_Ascii object types.
    /// </summary>
    internal class AsciiString : ColorVisionEntity
    {
        public override void Draw()
        {
            byte[] objectTable = new byte[90];
            // Throws if HmiElementBinaryData is shorter than 90 bytes, because the length of the
            // tail would be negative.
            byte[] objData = new byte[this.HmiElementBinaryData.Length - 90];

            Array.Copy(this.HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(this.HmiElementBinaryData, 90, objData, 0, objData.Length);

            // For NoAction_Ascii, the byte at index 3 of the tail is a length, and that many bytes
            // plus four more are removed. Everything from offset 6 + pwdLen is shifted to start at
            // index 2. Example: a 40-byte tail with pwdLen 3 gives a 33-byte array, and bytes 9 to
            // 39 land at indexes 2 to 32.
            if (objectTable[2] == (int)Utils.en_ObjectsType.NoAction_Ascii)
            {
                int pwdLen = objData[3];
                byte[] cutObjData = new byte[objData.Length - 2 - 2 - pwdLen];

                // Indexes 0 and 1 of cutObjData stay zero, so the fields redraw reads from index 2
                // onward line up with those of an Ascii object.
                Array.Copy(objData, 6 + pwdLen, cutObjData, 2, cutObjData.Length - 2);

                objData = cutObjData;
            }

            this.redraw(objectTable, objData);
        }

        //check hide object
        private void redraw(byte[] objectTable, byte[] objectData)
        {
            // Default brush comes from byte 48 of the table; fontColorIndex stays -1 unless an
            // active state overrides it, and -1 later means use the text colour in the object
            // data.
            int brushIndex = objectTable[48];
            int fontColorIndex = -1;

            int objectSubType = objectTable[4];
            int dispX, dispY;

            int width, height, displayAddress;
            DrawingUtils.en_RectAppearance borderStyle;
            DrawingUtils.en_ButtonState buttonState;

            #region Retrieve common parmas

            width = BitConverter.ToUInt16(objectTable, 40);
            height = BitConverter.ToUInt16(objectTable, 42);
            // Width, height and display address are little fields at fixed offsets 40, 42 and 44;
            // the address is converted to x/y using the parent page width.
            displayAddress = BitConverter.ToInt32(objectTable, 44);
            borderStyle = (DrawingUtils.en_RectAppearance)objectTable[50];
            // Byte 51 is the copy of the byte that updateHmiElementBinaryData toggles when
            // TouchStatus is 1, so a touched element is drawn with the opposite button state.
            buttonState = (DrawingUtils.en_ButtonState)objectTable[51];
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out dispX, out dispY, this.ParentPageEntity.Width);

            #endregion

            int blinkBrush = objectTable[70];
            int blinkTextColor = objectTable[74];
            // The new state stays on the entity until PageEntity recomputes it from the binary
            // data, for example through ResyncColorVisionEntitiesStatus.
            if (TouchStatus == 1 && objectSubType == 8)
                this.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.TouchColor;
            // None falls through every case, which keeps the table's brush and leaves
            // fontColorIndex at -1.
            switch (this.ActiveElementOperands)
            {
                case ColorVisionEntity.en_ActiveElementOperands.Disable:
                    brushIndex = this.ParentPageEntity.DisableModeColorAsIndex;
                    fontColorIndex = this.ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case ColorVisionEntity.en_ActiveElementOperands.Marking:
                    brushIndex = this.ParentPageEntity.MarkingViewColorAsIndex;
                    fontColorIndex = this.ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case ColorVisionEntity.en_ActiveElementOperands.Focus:
                    brushIndex = this.ParentPageEntity.FocusColorAsIndex;
                    fontColorIndex = this.ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case ColorVisionEntity.en_ActiveElementOperands.TouchColor:
                    brushIndex = blinkBrush;
                    fontColorIndex = blinkTextColor;
                    break;
                // A hidden element is painted over in the page back colour and the method returns
                // without drawing any text.
                case ColorVisionEntity.en_ActiveElementOperands.Hide:
                    {
                        DrawingUtils.DrawFlatRectangle(dispX, dispY, width, height, this.ParentPageEntity.BackColor);
                        return;
                    }
            }
            //if we are in a mode where the object should be drawn, draw.
            if (borderStyle == DrawingUtils.en_RectAppearance.Gradient)
                DrawingUtils.DrawRectangleWithGradientEdges(dispX, dispY, width, height, (DrawingUtils.en_GradientPivotColors)brushIndex, buttonState);
            else
                DrawingUtils.DrawFlatRectangle(dispX, dispY, width, height, brushIndex);

            //Pressed or unpressed, we now draw the text
            int fontIndex = BitConverter.ToUInt16(objectData, 2);

            string txtString = "";

            int symbolIter = 0;
            bool shouldBreak = false;

            // This only applies in the None state, because every other state that reaches this
            // point has set fontColorIndex from the page or from the blink bytes.
            if (fontColorIndex == -1)
                fontColorIndex = objectData[4]; //if not colors override - from parmas

            bool asterisk = objectData[5] == 1;

            // The text has its own display address at offset 6, so dispX and dispY are reused and
            // now hold the text position instead of the box position.
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 6), out dispX, out dispY, this.ParentPageEntity.Width);
            byte operandCount = objectData[10];
            // Byte 10 is the maximum number of characters; operandCount is then converted to the
            // number of operands needed to hold that many bytes.
            int maxCharacters = operandCount;

            byte[] addressStruct = new byte[8];
            Array.Copy(objectData, 12, addressStruct, 0, addressStruct.Length);
            Utils.en_OperandTypes addressType = (Utils.en_OperandTypes)addressStruct[0];

            switch (addressType)
            {
                case Utils.en_OperandTypes.SystemInt:
                case Utils.en_OperandTypes.FastInt:
                case Utils.en_OperandTypes.MemoryInt:
                    {
                        // Two characters fit in each int operand, so this is a rounded-up
                        // division: 5 characters gives (4 / 2) + 1 = 3 operands. For 0 characters,
                        // -1 / 2 truncates to 0, so one operand is still requested.
                        operandCount = (byte)((operandCount - 1) / 2 + 1);
                        break;
                    }
                case Utils.en_OperandTypes.SystemLong:
                case Utils.en_OperandTypes.FastLong:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                case Utils.en_OperandTypes.MemoryLong:
                case Utils.en_OperandTypes.DW:
                    // Four characters per operand: 5 characters gives (4 / 4) + 1 = 2 operands.
                    // Any operand type not listed here keeps one operand per character.
                    operandCount = (byte)((operandCount - 1) / 4 + 1);
                    break;
            }

            OperandRequest operandValueStruct = Utils.GetOperandStructValue(addressStruct, operandCount, this.ParentPageEntity.Plc);

            // Each operand is split into bytes in BitConverter order, and each byte becomes one
            // char. Reading stops at the first zero byte or once maxCharacters chars have been
            // added. For operand types without a case below, no characters are added and the text
            // stays empty.
            for (int iter = 0; iter < operandCount; iter++)
            {
                byte[] stringBytes;

                switch (addressType)
                {
                    case Utils.en_OperandTypes.SystemInt:
                    case Utils.en_OperandTypes.FastInt:
                    case Utils.en_OperandTypes.MemoryInt:
                        {
                            stringBytes = BitConverter.GetBytes(Convert.ToInt16(operandValueStruct.Values[iter]));
                            for (int i = 0; i <= 1; i++)
                            {
                                // With maxCharacters 3 and two int operands, the loop adds two
                                // chars from the first operand and one from the second, then stops
                                // on the limit check.
                                if (stringBytes[i] == 0 || symbolIter >= maxCharacters)
                                {
                                    shouldBreak = true;//break from external loop as well
                                    break;
                                }
                                symbolIter++;
                                txtString += ((char)stringBytes[i]).ToString();
                            }
                            break;
                        }

                    case Utils.en_OperandTypes.MemoryLong:
                    case Utils.en_OperandTypes.SystemLong:
                    case Utils.en_OperandTypes.FastLong:
                        {
                            stringBytes = BitConverter.GetBytes(Convert.ToInt32(operandValueStruct.Values[iter]));
                            for (int i = 0; i <= 3; i++)
                            {
                                if (stringBytes[i] == 0 || symbolIter >= maxCharacters)
                                {
                                    shouldBreak = true;//break from external loop as well
                                    break;
                                }
                                symbolIter++;
                                txtString += ((char)stringBytes[i]).ToString();
                            }
                            break;
                        }
                    case Utils.en_OperandTypes.DW:
                    case Utils.en_OperandTypes.SystemDW:
                    case Utils.en_OperandTypes.FastDW:
                        {
                            stringBytes = BitConverter.GetBytes(Convert.ToUInt32(operandValueStruct.Values[iter]));
                            for (int i = 0; i <= 3; i++)
                            {
                                if (stringBytes[i] == 0 || symbolIter >= maxCharacters)
                                {
                                    shouldBreak = true; //break from external loop as well
                                    break;
                                }
                                symbolIter++;
                                txtString += ((char)stringBytes[i]).ToString();
                            }
                            break;
                        }
                }

                //external loop break if needed
                if (shouldBreak)
                    break;
            }
            // Masking keeps the length, so 4 read characters are drawn as 4 asterisks.
            if (asterisk)
                txtString = new string('*', txtString.Length);
            // The brush index is passed as the text background, so the text background matches the
            // box colour chosen above.
            this.ParentPageEntity.FontDrawer.DrawText(dispX, dispY, txtString, fontIndex, fontColorIndex, brushIndex, Fonts.FontDrawer.en_TextAlignment.None, -1, false);
        }
    }
}
