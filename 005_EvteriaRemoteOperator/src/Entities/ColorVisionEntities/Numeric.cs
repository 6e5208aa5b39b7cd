/*
 * Draws a numeric display element from its binary record. Draw splits the record into a 90-byte
 * object table and a data block, cuts the extended header out when the table marks the extended
 * form, and passes both to redraw. redraw paints the background in a color chosen by the entity's
 * mode, then builds one string: the value, optionally linearized through PLC operands, in hex,
 * binary, float or fixed-point decimal with sign and padding set by a flag byte, followed by fixed
 * or stored unit text. A touch on a shape-8 element switches the entity's ActiveElementOperands to
 * TouchColor.
 */
using System;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    /// <summary>
    /// Numeric entity.
    /// </summary>
	internal class Numeric : ColorVisionEntity
	{
		public override void Draw()
		{
		    // HmiElementBinaryData holds a fixed 90-byte object table followed by the element's
		    // data block; a record shorter than 90 bytes gives a negative array size and the
		    // allocation throws.
		    var objTable = new byte[90];
		    var objData = new byte[HmiElementBinaryData.Length - 90];
		    Array.Copy(HmiElementBinaryData, 0, objTable, 0, objTable.Length);
		    Array.Copy(HmiElementBinaryData, 90, objData, 0, objData.Length);

			// Remove Extended header from data.
			if (objTable[2] == (byte)Utils.en_VisionObjects.Numeric_Ext)
			{
                int screenTitleSize = objData[3];
				// For the extended form, objData[3] gives a title length s, and 14 + s bytes
				// starting at offset 2 are cut out. Example: a 200-byte block with s = 4 becomes
				// 182 bytes, with source bytes 20..199 copied to index 2 onward.
				var newObjData = new byte[objData.Length - 12 - 2 - screenTitleSize];
			    // Bytes 0 and 1 of the new block stay zero; redraw never reads them, so every
			    // later offset lines up with the short form.
			    Array.Copy(objData, 16 + screenTitleSize, newObjData, 2, 
					newObjData.Length - 2);
				objData = newObjData;
			}
			
			this.redraw(objTable, objData);
		}

		/// <summary>
		/// Draws the background rectangle, then builds and draws one text string at the data
		/// block's own display address. All offsets are fixed, so both arrays must reach the
		/// highest offset the chosen branch reads.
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
                // DW-type operands are read unsigned, so bytes FF FF FF FF become 4294967295 in
                // the long; every other operand is sign-extended to -1.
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
            // This position is used only for the background rectangle; the text position is read
            // again from the data block further down.
            DrawingUtils.GetPositionFromDisplayAddress(entityDisplayAddress, out entityX, out entityY, ParentPageEntity.Width);

			// change entity color when entity is pressed by touch
			if ((TouchStatus == (int)Utils.en_TouchActivityTypes.Activated) && (entityShape == 8))
			{
                // The assignment changes the entity's own ActiveElementOperands, and nothing in
                // this method resets it, so the touch colors stay selected on later draws until
                // other code changes the property.
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;
			}

			// Set color and mode
		    switch (ActiveElementOperands)
		    {
			    // Any mode not listed keeps the table's back color and leaves the text color at
			    // -1, so the data block's text color is used.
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
				    // Hide paints the element's area with the page background and returns before
				    // any text is built.
				    DrawingUtils.DrawFlatRectangle(entityX, entityY, entityWidth, entityHeight, ParentPageEntity.BackColor);
				    return;
		    }

            if (entityRectAppearance == DrawingUtils.en_RectAppearance.Gradient)
			{
                // In gradient mode the back color index is passed on as an en_GradientPivotColors
                // value.
                DrawingUtils.DrawRectangleWithGradientEdges(entityX, entityY, entityWidth, entityHeight, (DrawingUtils.en_GradientPivotColors)entityBackColor, entityButtonState);
			}
			else
			{
                DrawingUtils.DrawFlatRectangle(entityX, entityY, entityWidth, entityHeight, entityBackColor);
			}

			// Entity's data header objects
            int unitTextLength = objectData[66];
            int entityFontIndex = objectData[2];
            bool isOnlyAsterisks = objectData[5] == 1;
            int unitTextType = objectData[10];
            string unitText = "";
            int entitySizeX = objectData[12];
            int entitySizeY = objectData[13];
            var bits = new ByteBits(objectData[14]);
            int baseType = objectData[16];
		    string strHexBin = "";
		    bool addLeadingSpace = false;

			// Get color
            if (entityNewTextColor == -1)
			{
                // Reached only when no mode in the switch set a text color.
                entityNewTextColor = objectData[4];
			}

            // Get position
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 6), out entityX, out entityY, ParentPageEntity.Width);

            // Get Op struct parameters
            long minLimit = 0;
            long maxLimit = 0;
            long minVal = 0;
            long maxVal = 0;

            // When objectData[10] is 1, four 8-byte operand structs at offsets 34, 42, 50 and 58
            // are resolved through the PLC into the limits and values used for linearization
            // below; otherwise all four stay 0 and no linearization runs.
            if (unitTextType == 1)
			{
                byte[] opStructData = new byte[8];

                Array.Copy(objectData, 34, opStructData, 0, opStructData.Length);
			    OperandRequest req = Utils.GetOperandStructValue(opStructData, ParentPageEntity.Plc);
				minLimit = System.Convert.ToInt64(req.Values[0]);

                Array.Copy(objectData, 42, opStructData, 0, opStructData.Length);
                req = Utils.GetOperandStructValue(opStructData, ParentPageEntity.Plc);
				maxLimit = System.Convert.ToInt64(req.Values[0]);

                Array.Copy(objectData, 50, opStructData, 0, opStructData.Length);
                req = Utils.GetOperandStructValue(opStructData, ParentPageEntity.Plc);
				minVal = System.Convert.ToInt64(req.Values[0]);

                Array.Copy(objectData, 58, opStructData, 0, opStructData.Length);
                req = Utils.GetOperandStructValue(opStructData, ParentPageEntity.Plc);
				maxVal = System.Convert.ToInt64(req.Values[0]);
			}

			bool isStorageText = false;
			if (unitTextLength > 0)
			{
                var txtType = DrawingUtils.en_TextType.FixedText;

                txtType = (DrawingUtils.en_TextType)objectData[69];

				int plcOsVersion = ParentPageEntity.GetPlsOsVersion();

                switch (txtType)
                {
                    // Storage text
                    case DrawingUtils.en_TextType.StorageIdToTextDirect:
                    {
                        byte[] storageTextData = new byte[unitTextLength];
                        // The copy is clipped to the bytes left after offset 70; any shortfall
                        // stays zero in storageTextData.
                        int length = Math.Min(storageTextData.Length, objectData.Length - 70);
                        Array.Copy(objectData, 70, storageTextData, 0, length);

                        int[] storageTextXPos, storageTextYPos;
                        string[] textArr;
						int storageTextColor = 0;
                        Evteria.RemoteOperator.Fonts.FontDrawer.en_TextAlignment textAlignment;

						// The entity's own value picks the entry (false marks the direct form).
						// The call may replace entityFontIndex; the positions, alignment and color
						// it returns are not used, since only textArr[0] becomes unit text.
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
						// A first byte of 0 means no id operand, so no PLC request is made and id
						// 0 is used.
						if (id[0] != 0)
						{
							OperandRequest req = Utils.GetOperandStructValue(id, ParentPageEntity.Plc);
							idValue = System.Convert.ToInt64(req.Values[0]);
						}

                        // The first 8 bytes of the sized block are the id operand, so the storage
                        // struct is unitTextLength minus 8 bytes from offset 78.
                        byte[] storageTextData = new byte[unitTextLength - 8];
						// unitTextLength must be 8 or more here, or the allocation above gets a
						// negative size; the copy is clipped to the data left after offset 78.
						int length = Math.Min(storageTextData.Length, objectData.Length - 78);
						Array.Copy(objectData, 78, storageTextData, 0, length);

                        int[] storageTextXPos, storageTextYPos;
                        string[] textArr;
						int storageTextColor = 0;
                        Evteria.RemoteOperator.Fonts.FontDrawer.en_TextAlignment textAlignment;

						// Here the value read from the id operand, not the entity value, selects
						// the stored text.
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
                // Text-only mode: empty fixed text falls back to entitySizeX asterisks, while
                // stored text is drawn as is even when empty. The early return skips
                // linearization, number formatting and the isOnlyAsterisks mask.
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
                        // Int operands are linearized and then truncated to 16 bits, so a result
                        // of 40000 wraps to -25536.
                        entityValue = (short)entityValue;
                        break;

                    case Utils.en_OperandTypes.MemoryLong:
                    case Utils.en_OperandTypes.SystemLong:
                    case Utils.en_OperandTypes.FastLong:
                        // Long operands use the same signed call but keep the result without the
                        // 16-bit truncation.
                        entityValue = Utils.GetLinearizedValue((int)entityValue, (int)minLimit, (int)maxLimit, (int)minVal, (int)maxVal);
					    break;

                    case Utils.en_OperandTypes.DW:
                    case Utils.en_OperandTypes.SystemDW:
                    case Utils.en_OperandTypes.FastDW:
                        // DW operands use the unsigned variant so raw values above int.MaxValue
                        // keep their magnitude; operand types not listed here, such as
                        // MemoryFloat, are not linearized.
                        entityValue = Utils.GetLinearizedValueUnsigned((uint)entityValue, (uint)minLimit, (uint)maxLimit, (uint)minVal, (uint)maxVal);
                        break;
				}
			}
			
            if (baseType == 1)
			{
                // Hex and binary output longer than entitySizeX characters is replaced by
                // entitySizeX asterisks.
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
                // Float output comes from the helper as is and is never checked against the field
                // width.
                strHexBin = Utils.ConvertNumericToFloat(entityValue);
			}
			else
			{
                // Decimal output allows entitySizeX integer digits and entitySizeY fraction
                // digits. Example: -1234 with sizes 3 and 2 gives the digits 1234, which fit in 5,
                // and later becomes 12.34 with its sign.
                bool fNegative = false;
                if (entityValue < 0) fNegative = true;
                entityValue = Math.Abs(entityValue);
                strHexBin = entityValue.ToString();
                int unitTextSize = entitySizeX + entitySizeY;
                if (fNegative) unitTextSize++;
                if (entitySizeY > 0) unitTextSize++;

                if (strHexBin.Length > entitySizeX + entitySizeY)
                {
                    // Overflow example: 123456 with sizes 3 and 2 has 6 digits, more than 5, so
                    // unitTextSize asterisks are drawn: 5, plus 1 for the point, plus 1 when
                    // negative.
                    strHexBin = new string('*', unitTextSize);
                }
                else
                {
                    // Fill to the digit
                    int newStrLength = entitySizeX + entitySizeY;
                    // Padding to entitySizeY guarantees enough digits for the fraction split.
                    // Example: 5 with entitySizeY 2 becomes 05, then 0.05 below.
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

                        // The decimal point counts toward the width used by the padding branches
                        // below.
                        newStrLength++;
                    }

                    // Fix positive/negative units
                    if (bits[0] == 1)
                    {
                        // Zero padding runs before the minus sign, so -1234 with sizes 3 and 2
                        // ends as -012.34, one character wider than newStrLength.
                        strHexBin = strHexBin.PadLeft(newStrLength, '0');
                        if (fNegative)
                        {
                            strHexBin = '-' + strHexBin;
                        }
                        else if (bits[4] == 0)
                        {
							addLeadingSpace = true;
                        }
                    }
                    else if (bits[6] == 1)
                    {
                        if (fNegative)
                        {
                            strHexBin = '-' + strHexBin;
                            newStrLength++;
                        }
                        else if (bits[4] == 0)
                        {
							addLeadingSpace = true;
                        }

                        strHexBin = strHexBin.PadLeft(newStrLength, '\u0001');
                    }
                    else
                    {
                        // Without bits 0 and 6 the digits are not padded; only the sign or the
                        // leading-character flag is applied.
                        if (fNegative)
                        {
                            strHexBin = '-' + strHexBin;
                            newStrLength++;
                        }
                        else if (bits[4] == 0)
                        {
							addLeadingSpace = true;
                        }
                    }
                }
			}

			// Add storage text
            if (unitText.Length > 0)
			{
                // The unit text, fixed or stored, follows after one space in every format branch
                // that reaches here.
                strHexBin = strHexBin + ' ' + unitText;
			}

			// Only asterisks are shown
			if (isOnlyAsterisks) strHexBin = new string('*', strHexBin.Length);

			// The asterisk mask covers number and unit text alike, one asterisk per character;
			// this prefix is added after it and stays visible.
			if (addLeadingSpace) strHexBin = '\u0001' + strHexBin;
			
			// display entity
			ParentPageEntity.FontDrawer.DrawText(entityX, entityY, strHexBin, entityFontIndex, entityNewTextColor, entityBackColor, Evteria.RemoteOperator.Fonts.FontDrawer.en_TextAlignment.None, -1, false);
		}
	}
}
