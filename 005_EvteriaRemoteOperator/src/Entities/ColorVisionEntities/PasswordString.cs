/*
 * Draws a password string element, which shows a text rather than the element's value as digits.
 * Draw always strips the extended header from the data block and passes it with the 90-byte object
 * table to redraw. redraw paints the background per the entity's mode, locates a text header
 * behind a struct whose size depends on the keypad entry type, and draws fixed text or a stored
 * text looked up either by the element's value or by a PLC operand.
 */
using System;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
	/// <summary>
    /// Password string entity.
	/// </summary>  
	internal class PasswordString : ColorVisionEntity
	{
		/// <summary>
		/// This record always has the extended header: a title of objData[3] bytes plus 2 more are
		/// dropped, and the first two bytes, which redraw never reads, are left zero.
		/// </summary>
		public override void Draw()
		{
            // The first 90 bytes are the object table and the rest the data block; the record must
            // be at least 90 bytes long.
            var objTable = new byte[90];
            var objData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objTable, 0, objTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objData, 0, objData.Length);

			// Remove Extended header from data.
            int screenTitleLength = objData[3];
			// With s = objData[3], 4 + s bytes from offset 2 are removed. Example: a 120-byte
			// block with s = 6 becomes 110 bytes, source bytes 12..119 landing at index 2.
			var newObjData = new byte[objData.Length - 2 - 2 - screenTitleLength];
			Array.Copy(objData, 6 + screenTitleLength, newObjData, 2, 
				newObjData.Length - 2);
			objData = newObjData;
			
			this.redraw(objTable, objData);
		}

		/// <summary>
		/// Paints the background, then draws at most one text; the entity's value is used only as
		/// the id for direct stored text.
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
                // DW-type operands are read unsigned; others are sign-extended before serving as a
                // stored-text id.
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
            // Rectangle position; text positions come later from the data block or the stored
            // struct.
            DrawingUtils.GetPositionFromDisplayAddress(entityDisplayAddress, out entityX, out entityY, ParentPageEntity.Width);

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
				// Modes not listed keep the table back color and leave the text color at -1 for
				// the data block fallback.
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
                // In gradient mode the back color index is passed on as an en_GradientPivotColors
                // value.
                DrawingUtils.DrawRectangleWithGradientEdges(entityX, entityY, entityWidth, entityHeight, (DrawingUtils.en_GradientPivotColors)entityBackColor, entityButtonState);
			}
			else
			{
                DrawingUtils.DrawFlatRectangle(entityX, entityY, entityWidth, entityHeight, entityBackColor);
			}

			// Entity's type objects sizeof
			int DataStructSizeOf = objectData[10];

            // objectData[10] sizes a struct starting at offset 11; keypad entry types 2 and 3 add
            // one byte, and type 4 fixes the size at 3 regardless of the stored byte. Example:
            // size 4 with type 2 puts dataOffset at 16.
            int keypadEntryType = objectData[13];
			if (keypadEntryType == 2 || keypadEntryType == 3)
			{
                DataStructSizeOf++;
			}
			else if (keypadEntryType == 4)
			{
                DataStructSizeOf = 3;
			}

			// Entity's data header objects
            int dataOffset = 11 + DataStructSizeOf;
            // Relative to dataOffset: font at +0, text color at +2, text display address at +4,
            // text length at +10, text type at +13 and text bytes from +14.
            int entityFontIndex = objectData[dataOffset];

			// Get color
            if (entityNewTextColor == -1)
			{
				entityNewTextColor = objectData[dataOffset + 2];
			}

            // Get Position
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, dataOffset + 4), out entityX, out entityY, ParentPageEntity.Width);

			// Get text
			if (objectData[dataOffset + 10] == 0)
			{
			    // A zero text length leaves only the background drawn.
			    return;
			}

            var txtType = DrawingUtils.en_TextType.FixedText;
            txtType = (DrawingUtils.en_TextType)objectData[dataOffset + 13];
            int plcOsVersion = ParentPageEntity.GetPlsOsVersion();
			int storageTextColor = 0;

			int[] storageTextXPos, storageTextYPos;
			string[] textArr;
			Evteria.RemoteOperator.Fonts.FontDrawer.en_TextAlignment textAlignment;
			byte[] storageTextData;
			int length;

            switch (txtType)
            {
				// Storage text
                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                    {
						storageTextData = new byte[objectData[dataOffset + 10]];
						// The copy is clipped to the bytes left after dataOffset + 14; any
						// shortfall stays zero.
						length = Math.Min(storageTextData.Length, objectData.Length - dataOffset - 14);
                        Array.Copy(objectData, dataOffset + 14, storageTextData, 0, length);

						Utils.GetStorageTextStructParameters(storageTextData, ref entityFontIndex, ref storageTextColor, out storageTextXPos, out storageTextYPos, out textArr, out textAlignment, false, (int)entityValue, ParentPageEntity.Width, plcOsVersion, ParentPageEntity.Plc);

						// Direct stored text is drawn at the first position and with the alignment
						// the struct supplies, not at the element's text address; the entity value
						// serves as the id.
						ParentPageEntity.FontDrawer.DrawText(storageTextXPos[0], storageTextYPos[0], textArr[0], entityFontIndex, entityNewTextColor, entityBackColor, textAlignment, -1, false);
						return;
                    }

                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    {
						byte[] storageTextOpValue = new byte[8];
						Array.Copy(objectData, dataOffset + 14, storageTextOpValue, 0, 8);
						long idValue = 0;
						// A first byte of 0 means no id operand, so id 0 is used without a PLC
						// request.
						if (storageTextOpValue[0] != 0)
						{
							OperandRequest req = Utils.GetOperandStructValue(storageTextOpValue, ParentPageEntity.Plc);
							idValue = Convert.ToInt64(req.Values[0]);
						}

						// Needs a text length of at least 8, since the stored struct follows the
						// 8-byte id operand and starts at dataOffset + 22.
						storageTextData = new byte[objectData[dataOffset + 10] - 8];
						length = Math.Min(storageTextData.Length, objectData.Length - dataOffset - 22);
						Array.Copy(objectData, dataOffset + 22, storageTextData, 0, length);

						Utils.GetStorageTextStructParameters(storageTextData, ref entityFontIndex, ref storageTextColor, out storageTextXPos, out storageTextYPos, out textArr, out textAlignment, true, (int)idValue, ParentPageEntity.Width, plcOsVersion, ParentPageEntity.Plc);

						// The first position is then replaced with the display address in bytes
						// 6..9 of the stored struct, so that struct must be at least 10 bytes
						// long.
						DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(storageTextData, 6), out storageTextXPos[0], out storageTextYPos[0], ParentPageEntity.Width);

						ParentPageEntity.FontDrawer.DrawText(storageTextXPos[0], storageTextYPos[0], textArr[0], entityFontIndex, entityNewTextColor, entityBackColor, textAlignment, -1, false);
						return;
                    }

                default:
                    {
                        int statementLength = objectData[dataOffset + 10];
		                // The copy below is unclipped, so the data block must hold all
		                // statementLength bytes after dataOffset + 14.
		                var statementData = new byte[statementLength];
			            // Fixed text starts after the text type byte, at dataOffset + 14, as stored text does.
			            Array.Copy(objectData, dataOffset + 14, statementData, 0, statementLength);

		                string[] statedText = new string[1];
                        statedText[0] = Utils.GetTextFromByteArray(statementData);
			            // Fixed text is drawn at the element's own text address with no alignment.
			            ParentPageEntity.FontDrawer.DrawText(entityX, entityY, statedText[0], entityFontIndex, entityNewTextColor, entityBackColor, Evteria.RemoteOperator.Fonts.FontDrawer.en_TextAlignment.None, -1, false);
                        return;
                    }
            }
		}
	}
}
