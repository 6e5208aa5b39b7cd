/*
 * Renders a static text element from a binary HMI record. The first 90 bytes are an object table
 * holding geometry, colors, appearance and a linked operand value; the rest is text data. Draw
 * splits the record, and redraw parses the text layout, picks fill and text colors from the
 * element's active state, paints the background rectangle and then draws the text. Text comes
 * either from fixed strings in the record or from a stored text looked up by the linked operand
 * value, directly or indirectly. A touch can switch the active state to the touch colors before
 * the colors are chosen.
 */
using System;
using Evteria.RemoteOperator.Entities.ColorVisionEntities;
using Evteria.RemoteOperator.Fonts;
using Xamarin.Forms;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
	internal class StaticText : ColorVisionEntity
	{
		public override void Draw ()
		{
			// Split the record at byte 90: bytes 0–89 form the object table and everything after
			// is element data. A record shorter than 90 bytes gives a negative length for the
			// second array, and the allocation throws.
			byte[] newobjTable = new byte[90];
			byte[] newobjData = new byte[HmiElementBinaryData.Length - 90];
			Array.Copy(HmiElementBinaryData, 0, newobjTable, 0, newobjTable.Length);
			Array.Copy(HmiElementBinaryData, 90, newobjData, 0, newobjData.Length);
			redraw(newobjTable, newobjData);
		}
		
		void redraw(byte[] objectTable, byte[] objectData)
		{
			// Object table offsets: 48 is the normal fill color index, 70 and 74 are the fill and
			// text colors used in the TouchColor state, 54 is the operand type, and 6 is the
			// hidden flag.
			int colorIndex = objectTable[48];
			int pushcolor = objectTable[70];
			int pushcolortext = objectTable[74];
			byte linkOperand = objectTable[54];
			bool IsHidden = false;
			if (objectTable[6] == 1)
				IsHidden = true;
			Int64 linkOperandValue;
			// Double-word operand types are read as unsigned 32-bit so large values stay positive
			// in the Int64; other types are read signed. For example, bytes FF FF FF FF give
			// 4294967295 for DW and -1 otherwise.
			if (linkOperand == (byte)Utils.en_OperandTypes.DW | linkOperand == (byte)Utils.en_OperandTypes.SystemDW | linkOperand == (byte)Utils.en_OperandTypes.FastDW)
				linkOperandValue = BitConverter.ToUInt32(objectTable, 58);
			else
				linkOperandValue = BitConverter.ToInt32(objectTable, 58);
			// Stays -1 unless the text structure parse or an active state below sets it.
			int textColorIndex = -1;
			int frameEnabled = objectTable[4];
			int top, left;
			int width = BitConverter.ToUInt16(objectTable, 40);
			int height = BitConverter.ToUInt16(objectTable, 42);
			int displayAddress = BitConverter.ToInt32(objectTable, 44);
			DrawingUtils.en_RectAppearance RectAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
			DrawingUtils.en_ButtonState RectButtonState = (DrawingUtils.en_ButtonState)objectTable[51];
			DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, this.ParentPageEntity.Width);
			// Touch colors apply only when the element is touched and the frame byte is 8. This
			// assigns ActiveElementOperands, which the color switch below then reads.
			if (this.TouchStatus == 1 & frameEnabled == 8)
			{
				this.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.TouchColor;
			}

			int fontIndex = 0;
			// Data byte 2 selects the text source, and the text structure starts at data byte 4.
			DrawingUtils.en_TextType staticTextType = (DrawingUtils.en_TextType)objectData[2];
			byte[] textStruct = new byte[objectData.Length - 4];
			Array.Copy(objectData, 4, textStruct, 0, textStruct.Length);

			int[] xPositions = null;
			int[] yPositions = null;
			string[] texts = null;
			FontDrawer.en_TextAlignment textAlignment = FontDrawer.en_TextAlignment.None;
			int plcOsVersion = this.ParentPageEntity.GetPlsOsVersion();
			
			switch (staticTextType)
			{
				case DrawingUtils.en_TextType.False:
				case DrawingUtils.en_TextType.FixedText:
					// Fixed text yields parallel arrays of positions and strings, plus the font
					// and text color.
					Utils.GetTextStructParameters(textStruct, ref fontIndex, ref textColorIndex, out xPositions, out yPositions, out texts, this.ParentPageEntity.Width);
					break;
				case DrawingUtils.en_TextType.StorageIdToTextDirect:
					// Resolves the stored text identified by the linked operand value. The call is
					// the same as in the indirect case except for the boolean flag.
					Utils.GetStorageTextStructParameters(textStruct, ref fontIndex, ref textColorIndex, out xPositions, out yPositions, out texts, out textAlignment,  false, (int)linkOperandValue, this.ParentPageEntity.Width, plcOsVersion, this.ParentPageEntity.Plc);
					break;
				case DrawingUtils.en_TextType.StorageIdToTextIndirect:
					Utils.GetStorageTextStructParameters(textStruct, ref fontIndex, ref textColorIndex, out xPositions, out yPositions, out texts, out textAlignment, true, (int)linkOperandValue, this.ParentPageEntity.Width, plcOsVersion, this.ParentPageEntity.Plc);
					// For indirect text, the first line's position is replaced by the display
					// address in bytes 6–9 of the text structure.
					DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(textStruct, 6), out xPositions[0], out yPositions[0], this.ParentPageEntity.Width);
					break;
			}

			// An active state overrides both fill and text color; any other state keeps the
			// record's colors. Hide paints the element area with the page background, unless the
			// element is hidden, and returns before any text is drawn.
			switch (this.ActiveElementOperands)
			{
				case ColorVisionEntity.en_ActiveElementOperands.Disable:
					colorIndex = this.ParentPageEntity.DisableModeColorAsIndex;
					textColorIndex = this.ParentPageEntity.DisableModeTextColorAsIndex;
					break;
				case ColorVisionEntity.en_ActiveElementOperands.Marking:
					colorIndex = this.ParentPageEntity.MarkingViewColorAsIndex;
					textColorIndex = this.ParentPageEntity.MarkingViewTextColorAsIndex;
					break;
				case ColorVisionEntity.en_ActiveElementOperands.Focus:
					colorIndex = this.ParentPageEntity.FocusColorAsIndex;
					textColorIndex = this.ParentPageEntity.FocusTextColorAsIndex;
					break;
				case ColorVisionEntity.en_ActiveElementOperands.TouchColor:
					colorIndex = pushcolor;
					textColorIndex = pushcolortext;
					break;
				case ColorVisionEntity.en_ActiveElementOperands.Hide:
					if (!IsHidden)
						DrawingUtils.DrawFlatRectangle(left, top, width, height, this.ParentPageEntity.BackColor);
					return;
			}
			
			// A hidden element skips its background but still passes IsHidden on to DrawText.
			if (!IsHidden)
			{
				// With Gradient appearance, colorIndex is reinterpreted as a gradient pivot color.
				if (RectAppearance == DrawingUtils.en_RectAppearance.Gradient)
					DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height, (DrawingUtils.en_GradientPivotColors)colorIndex, RectButtonState);
				else
					DrawingUtils.DrawFlatRectangle(left, top, width, height, colorIndex);
			}

			switch (staticTextType)
			{
				case DrawingUtils.en_TextType.False:
				case DrawingUtils.en_TextType.FixedText:
					// Each parsed line is drawn at its own position with no alignment.
					for (int i = 0; i < texts.Length; i++)
						this.ParentPageEntity.FontDrawer.DrawText(xPositions[i], yPositions[i], texts[i], fontIndex, textColorIndex, colorIndex, FontDrawer.en_TextAlignment.None, -1, IsHidden);
					break;
				case DrawingUtils.en_TextType.StorageIdToTextDirect:
				case DrawingUtils.en_TextType.StorageIdToTextIndirect:
					// Stored texts draw only their first line. Below OS version 200200 the parsed
					// alignment is ignored and None is used instead.
					if (plcOsVersion < 200200)
						this.ParentPageEntity.FontDrawer.DrawText(xPositions[0], yPositions[0], texts[0], fontIndex, textColorIndex, colorIndex, FontDrawer.en_TextAlignment.None, -1, IsHidden);
					else
						this.ParentPageEntity.FontDrawer.DrawText(xPositions[0], yPositions[0], texts[0], fontIndex, textColorIndex, colorIndex, textAlignment, -1, IsHidden);
					break;
			}
		}
    }
}
