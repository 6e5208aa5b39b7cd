/*
 * Draws a numeric display element whose colors come from a table of value ranges. Draw splits the
 * record into a 90-byte object table and a data block, strips the extended header when marked, and
 * hands both to redraw. redraw scans the range table behind the unit-text block, resolving each
 * bound through the PLC, and takes the colors of the first range holding the raw value; the
 * entity's mode can then override them. The rest follows the numeric element: background, optional
 * unit text, optional linearization, hex, binary, float or decimal formatting and one text draw,
 * without an asterisk mask.
 */
using System;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
	/// <summary>
    /// Numeric range entity.
	/// </summary> 
	internal class NumericRange : ColorVisionEntity
	{
		public override void Draw()
		{
            // The first 90 bytes are the object table and the rest the data block, so the record
            // must hold at least 90 bytes.
            var objTable = new byte[90];
            var objData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objTable, 0, objTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objData, 0, objData.Length);

			// Remove Extended header from data.
            if (objTable[2] == (byte)Utils.en_VisionObjects.NumericRange_Ext)
			{
                int storageTextLength = objData[3];
				// For the extended form, with s = objData[3], 14 + s bytes from offset 2 are
				// removed. Example: a 200-byte block with s = 4 becomes 182 bytes, source bytes
				// 20..199 landing at index 2.
				var newObjData = new byte[objData.Length - 12 - 2 - storageTextLength];
                // Bytes 0 and 1 of the new block stay zero; redraw never reads them.
                Array.Copy(objData, 16 + storageTextLength, newObjData, 2, 
					newObjData.Length - 2);
				objData = newObjData;
			}
			
			this.redraw(objTable, objData);
		}

		/// <summary>
		/// Picks colors from the range table and the entity's mode, paints the background, then
		/// formats and draws the value and unit text at the data block's text address.
		/// </summary>
		private void redraw(byte[] objectTable, byte[] objectData)
		{
			// Entity properties
            int entityBackColor = objectTable[48];
            int entityTouchColor = objectTable[70];
            int entityTouchTextColor = objectTable[74];
            var entityOperand = (Utils.en_OperandTypes)objectTable[54];
			long entityValue;

			// Get value
            if (entityOperand == Utils.en_OperandTypes.DW || entityOperand == Utils.en_OperandTypes.SystemDW || entityOperand == Utils.en_OperandTypes.FastDW)
            {
                // DW-type operands are read unsigned; others are sign-extended, so FF FF FF FF
                // gives 4294967295 or -1.
                entityValue = BitConverter.ToUInt32(objectTable, 58);
            }
            else
            {
                // Entity is integer or long
                entityValue = BitConverter.ToInt32(objectTable, 58);
            }
			
			int entityNewTextColor = -1;
			int entityShape = objectTable[4];

			int entityX, entityY;
            int entityWidth = BitConverter.ToUInt16(objectTable, 40);
            int entityHeight = BitConverter.ToUInt16(objectTable, 42);
            var entityDisplayAddress = BitConverter.ToInt32(objectTable, 44);
            var entityRectAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            var entityButtonState = (DrawingUtils.en_ButtonState)objectTable[51];
            // Rectangle position only; the text position is read later from the data block.
            DrawingUtils.GetPositionFromDisplayAddress(entityDisplayAddress, out entityX, out entityY, ParentPageEntity.Width);

			// Get color
            int entityColorRangesLen = BitConverter.ToUInt16(objectData, 66 + objectData[66] + 1);
            int index = 1;
            // The first entry starts 2 + 20 bytes past the count's start, so at 95 for L = 5. Each
            // entry spans 20 bytes: two 8-byte operand structs, then a text color byte at +16 and
            // a back color byte at +18.
            int offset = 66 + objectData[66] + 1 + 2 + 20;
			// Entries are tried in order from 1 to the count; a count of 0 leaves the table colors
			// unchanged.
			while (index <= entityColorRangesLen)
			{
			    var rangeCoefficients = new byte[8];

				// Top cutoff
                long? topCutoff = null;
                long? bottomCutoff = null;
                Array.Copy(objectData, offset, rangeCoefficients, 0, rangeCoefficients.Length);
				// An operand struct whose first byte is 0 is treated as absent, and a range with
				// either bound absent never matches.
				if (rangeCoefficients[0] != 0)
				{
                    var opStructData = Utils.GetOperandStructValue(rangeCoefficients, ParentPageEntity.Plc);
                    topCutoff = Convert.ToInt64(opStructData.Values[0]);
				}
				offset += 8;

				// Bottom cutoff
				Array.Copy(objectData, offset, rangeCoefficients, 0, rangeCoefficients.Length);
				if (rangeCoefficients[0] != 0)
				{
                    var opStructData = Utils.GetOperandStructValue(rangeCoefficients, ParentPageEntity.Plc);
                    bottomCutoff = Convert.ToInt64(opStructData.Values[0]);
				}
				offset += 8;

				if (topCutoff.HasValue && bottomCutoff.HasValue)
				{
					// The first operand acts as the lower bound and the second as the upper, both
					// inclusive, tested against the raw value before linearization. Example:
					// bounds 10 and 20 match values 10 through 20.
					if (entityValue >= topCutoff.Value && entityValue <= bottomCutoff.Value)
					{
                        entityNewTextColor = objectData[offset];
                        offset += 2;
						entityBackColor = objectData[offset];
						// The first matching entry wins; a mode in the switch below still
						// overrides its colors.
						break;
					}
				}
				index++;

                // Skips the two color words of an unmatched entry, landing on the next 20-byte
                // entry.
                offset += 4;
			}

			// change entity color when entity is pressed by touch
            if ((TouchStatus == (int)Utils.en_TouchActivityTypes.Activated) && (entityShape == 8))
			{
                // Sets the entity's own ActiveElementOperands, which stays TouchColor after this
                // call since nothing here resets it.
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;
			}

			// Set color and mode
            switch (ActiveElementOperands)
            {
				// Modes not listed keep the range or table back color and whatever text color was
				// found so far.
				case en_ActiveElementOperands.Disable:
					entityBackColor = ParentPageEntity.DisableModeColorAsIndex;
					entityNewTextColor = ParentPageEntity.DisableModeTextColorAsIndex;
					break;
				case en_ActiveElementOperands.Marking:
					entityBackColor = ParentPageEntity.MarkingViewColorAsIndex;
					entityNewTextColor = ParentPageEntity.MarkingViewTextColorAsIndex;
					break;
                case en_ActiveElementOperands.Focus:
					entityBackColor = ParentPageEntity.FocusColorAsIndex;
					entityNewTextColor = ParentPageEntity.FocusTextColorAsIndex;
					break;
                case en_ActiveElementOperands.TouchColor:
					entityBackColor = entityTouchColor;
					entityNewTextColor = entityTouchTextColor;
					break;
                case en_ActiveElementOperands.Hide:
					// Hide paints the area with the page background and returns before any text is
					// drawn.
					DrawingUtils.DrawFlatRectangle(entityX, entityY, entityWidth, entityHeight, ParentPageEntity.BackColor);
					return;
			}

            if (entityRectAppearance == DrawingUtils.en_RectAppearance.Gradient)
			{
                // In gradient mode the back color index, possibly from a range, is passed on as an
                // en_GradientPivotColors value.
                DrawingUtils.DrawRectangleWithGradientEdges(entityX, entityY, entityWidth, entityHeight, (DrawingUtils.en_GradientPivotColors)entityBackColor, entityButtonState);
			}
			else
			{
                DrawingUtils.DrawFlatRectangle(entityX, entityY, entityWidth, entityHeight, entityBackColor);
			}

			// Entity's data header objects
            int entityFontIndex = objectData[2];
            int unitTextType = objectData[10];
            // Offset 66 holds the unit-text length here, the same byte used above to find the
            // range table.
            int unitTextLength = objectData[66];
            string unitText = "";
            int entitySizeX = objectData[12];
            int entitySizeY = objectData[13];
            var bits = new ByteBits(objectData[14]);
			int baseType = objectData[16];
            string strHexBin = "";

            // Get position
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 6), out entityX, out entityY, ParentPageEntity.Width);

            // A matched range sets the text color from a byte, never -1, so this fallback applies
            // only when no range matched and no mode set one.
            if (entityNewTextColor == -1)
            {
                entityNewTextColor = objectData[4];
            }

            // Get Op struct parameters
            long minLimit = 0;
            long maxLimit = 0;
            long minVal = 0;
            long maxVal = 0;

            // When objectData[10] is 1, four 8-byte operand structs at 34, 42, 50 and 58 supply
            // the linearization limits and values; otherwise they stay 0 and no linearization
            // runs.
            if (unitTextType == 1)
            {
                var messageOpStruct = new byte[8];

                Array.Copy(objectData, 34, messageOpStruct, 0, messageOpStruct.Length);
                var opStructData = Utils.GetOperandStructValue(messageOpStruct, ParentPageEntity.Plc);
                minLimit = Convert.ToInt64(opStructData.Values[0]);

                Array.Copy(objectData, 42, messageOpStruct, 0, messageOpStruct.Length);
                opStructData = Utils.GetOperandStructValue(messageOpStruct, ParentPageEntity.Plc);
                maxLimit = Convert.ToInt64(opStructData.Values[0]);

                Array.Copy(objectData, 50, messageOpStruct, 0, messageOpStruct.Length);
                opStructData = Utils.GetOperandStructValue(messageOpStruct, ParentPageEntity.Plc);
                minVal = Convert.ToInt64(opStructData.Values[0]);

                Array.Copy(objectData, 58, messageOpStruct, 0, messageOpStruct.Length);
                opStructData = Utils.GetOperandStructValue(messageOpStruct, ParentPageEntity.Plc);
                maxVal = Convert.ToInt64(opStructData.Values[0]);
            }

            bool isStorageText = false;
            // As in the numeric element, any unit text length above 0 is shown.
            if (unitTextLength > 0)
			{
                var txtType = DrawingUtils.en_TextType.FixedText;

                // Offset 69 selects stored text by direct id, stored text by id operand, or, for
                // any other value, fixed text from offset 67.
                txtType = (DrawingUtils.en_TextType)objectData[69];
				int plcOsVersion = ParentPageEntity.GetPlsOsVersion();

	            switch (txtType)
                {
					// Storage text
					case DrawingUtils.en_TextType.StorageIdToTextDirect:
						{
							byte[] storageTextData = new byte[unitTextLength];
                            // The copy is clipped to the bytes left after offset 70; any shortfall
                            // stays zero.
                            int length = Math.Min(storageTextData.Length, objectData.Length - 70);
                            Array.Copy(objectData, 70, storageTextData, 0, length);

							int[] storageTextXPos, storageTextYPos;
							string[] textArr;
							int storageTextColor = 0;
							Evteria.RemoteOperator.Fonts.FontDrawer.en_TextAlignment textAlignment;

							// The raw entity value selects the stored entry; the call may change
							// entityFontIndex, and only textArr[0] is kept as unit text.
							Utils.GetStorageTextStructParameters(storageTextData, ref entityFontIndex, ref storageTextColor, out storageTextXPos, out storageTextYPos, out textArr, out textAlignment, false, (int)entityValue, ParentPageEntity.Width, plcOsVersion, ParentPageEntity.Plc);

							unitText = textArr[0];
							isStorageText = true;
							break;
						}

					case DrawingUtils.en_TextType.StorageIdToTextIndirect:
						{
							byte[] id = new byte[8];
							Array.Copy(objectData, 70, id, 0, 8);
							long idValue = 0;
							// A first byte of 0 means no id operand, so id 0 is used without a PLC
							// request.
							if (id[0] != 0)
							{
								var req = Utils.GetOperandStructValue(id, ParentPageEntity.Plc);
								idValue = Convert.ToInt64(req.Values[0]);
							}

							// Needs unitTextLength of at least 8, since the stored struct follows
							// the 8-byte id operand and starts at offset 78.
							byte[] storageTextData = new byte[unitTextLength - 8];
							int length = Math.Min(storageTextData.Length, objectData.Length - 78);
							Array.Copy(objectData, 78, storageTextData, 0, length);

							int[] storageTextXPos, storageTextYPos;
							string[] textArr;
							int storageTextColor = 0;
							Evteria.RemoteOperator.Fonts.FontDrawer.en_TextAlignment textAlignment;

							// The id read from the operand, not the entity value, selects the
							// stored text here.
							Utils.GetStorageTextStructParameters(storageTextData, ref entityFontIndex, ref storageTextColor, out storageTextXPos, out storageTextYPos, out textArr, out textAlignment, true, (int)idValue, ParentPageEntity.Width, plcOsVersion, ParentPageEntity.Plc);

							unitText = textArr[0];
							isStorageText = true;
							break;
						}

					default:
						{
                            var unitTextData = new byte[unitTextLength];
                            // Fixed text is copied unclipped, so the data block must hold all
                            // unitTextLength bytes after offset 67.
                            Array.Copy(objectData, 67, unitTextData, 0, unitTextLength);
                            unitText = Utils.GetTextFromByteArray(unitTextData);
							isStorageText = false;
							break;
						}
                }
            }

            // Get value and type
            if (bits[3] == 1)
            {
                // Text-only mode: empty fixed text becomes entitySizeX asterisks, stored text is
                // drawn as is; the return skips all number formatting.
                if (unitText.Length == 0 && !isStorageText)
                {
                    strHexBin = new string('*', entitySizeX);
                }
                else
                {
                    strHexBin = unitText;
                }
                ParentPageEntity.FontDrawer.DrawText(entityX, entityY, strHexBin, entityFontIndex, entityNewTextColor, entityBackColor, Evteria.RemoteOperator.Fonts.FontDrawer.en_TextAlignment.None, -1, false);

                return;
            }

            // Get linearized value
            if (unitTextType == 1)
            {
                switch (entityOperand)
                {
                    case Utils.en_OperandTypes.MemoryInt:
                    case Utils.en_OperandTypes.SystemInt:
                    case Utils.en_OperandTypes.FastInt:
					    entityValue = Utils.GetLinearizedValue((int)entityValue, (int)minLimit, (int)maxLimit, (int)minVal, (int)maxVal);
                        // Int operands are truncated to 16 bits after linearization, so 40000
                        // wraps to -25536.
                        entityValue = (short)entityValue;
                        break;

                    case Utils.en_OperandTypes.MemoryLong:
                    case Utils.en_OperandTypes.SystemLong:
                    case Utils.en_OperandTypes.FastLong:
                        // Long operands keep the full result of the signed call.
                        entityValue = Utils.GetLinearizedValue((int)entityValue, (int)minLimit, (int)maxLimit, (int)minVal, (int)maxVal);
					    break;

                    case Utils.en_OperandTypes.DW:
                    case Utils.en_OperandTypes.SystemDW:
                    case Utils.en_OperandTypes.FastDW:
                        // DW operands use the unsigned variant; operand types not listed here are
                        // left unchanged.
                        entityValue = Utils.GetLinearizedValueUnsigned((uint)entityValue, (uint)minLimit, (uint)maxLimit, (uint)minVal, (uint)maxVal);
                        break;
                }
            }

            if (baseType == 1)
			{
                // Hex and binary output wider than entitySizeX becomes entitySizeX asterisks.
                strHexBin = Utils.ConvertNumericToHex(entityValue, entityOperand);
                if (strHexBin.Length > entitySizeX)
				{
                    strHexBin = new string('*', entitySizeX);
				}
			}
            else if (baseType == 2)
			{
                strHexBin = Utils.ConvertNumericToBinary(entityValue, entityOperand);
                if (strHexBin.Length > entitySizeX)
				{
                    strHexBin = new string('*', entitySizeX);
				}
			}
            else if (entityOperand == Utils.en_OperandTypes.MemoryFloat)
			{
                // Float output is taken as is, without a width check.
                strHexBin = Utils.ConvertNumericToFloat(entityValue);
			}
			else
			{
                // Decimal output allows entitySizeX integer and entitySizeY fraction digits.
                // Example: -1234 with sizes 3 and 2 becomes 12.34 plus its sign.
                bool fNegative = false;
                if (entityValue < 0) fNegative = true;
                entityValue = Math.Abs(entityValue);
                strHexBin = entityValue.ToString();
                int unitTextSize = entitySizeX + entitySizeY;
                if (fNegative) unitTextSize++;
                if (entitySizeY > 0) unitTextSize++;

                if (strHexBin.Length > entitySizeX + entitySizeY)
                {
                    // Overflow example: 123456 with sizes 3 and 2 exceeds 5 digits, so 6 asterisks
                    // are drawn (5 plus 1 for the point), 7 if negative.
                    strHexBin = new string('*', unitTextSize);
                }
                else
                {
                    // Fill to the digit
                    int newStrLength = entitySizeX + entitySizeY;
                    // Padding to entitySizeY leaves enough digits for the fraction split, so 5
                    // with entitySizeY 2 ends as 0.05.
                    strHexBin = strHexBin.PadLeft(entitySizeY, '0');
                    string strDecimalPlaces = "";
                    string strMajorPlace = "";

                    if (entitySizeY > 0)
                    {
                        strDecimalPlaces = strHexBin.Substring(strHexBin.Length - entitySizeY, entitySizeY);
                        strMajorPlace = strHexBin.Substring(0, strHexBin.Length - entitySizeY);

                        // Protects from non-divided numbers .2, 0.01 ...
                        if (strMajorPlace == "") strMajorPlace = "0";

                        strHexBin = strMajorPlace + '.' + strDecimalPlaces;

                        // The decimal point counts toward the width used by the padding below.
                        newStrLength++;
                    }

                    // Fix positive/negative units
                    if (bits[0] == 1)
                    {
                        // Zero padding runs before the sign, so -1234 with sizes 3 and 2 ends as
                        // -012.34.
                        strHexBin = strHexBin.PadLeft(newStrLength, '0');
                        if (fNegative)
                        {
                            strHexBin = '-' + strHexBin;
                        }
                        else if (bits[4] == 0)
                        {
                            strHexBin = '\u0001' + strHexBin;
                            newStrLength++;
                        }
                    }
                    else if (bits[6] == 1)
                    {
                        if (fNegative)
                        {
                            strHexBin = '-' + strHexBin;
                            newStrLength ++;
                        }
                        else if (bits[4] == 0)
                        {
                            strHexBin = '\u0001' + strHexBin;
                            newStrLength++;
                        }

                        strHexBin = strHexBin.PadLeft(newStrLength, '\u0001');
                    }
                    else
                    {
                        if (fNegative)
                        {
                            strHexBin = '-' + strHexBin;
                            newStrLength ++;
                        }
                        else if (bits[4] == 0)
                        {
                            strHexBin = '\u0001' + strHexBin;
                            newStrLength ++;
                        }
                    }
                }
			}

			// Add storage text
            if (unitText.Length > 0)
			{
                // The unit text follows after one space; the result is drawn with no asterisk
                // mask.
                strHexBin = strHexBin + ' ' + unitText;
			}

			// display entity
			ParentPageEntity.FontDrawer.DrawText(entityX, entityY, strHexBin, entityFontIndex, entityNewTextColor, entityBackColor, Evteria.RemoteOperator.Fonts.FontDrawer.en_TextAlignment.None, -1, false);
		}
	}
}
