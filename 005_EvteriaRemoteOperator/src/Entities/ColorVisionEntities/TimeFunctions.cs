/*
 * Renders a time-function element that shows the linked operand value either as four hex digits,
 * optionally split into two pairs by a colon, or as a grid of cells whose on/off state comes from
 * the value's bits. Draw splits the 90-byte object table from the data. When table byte 2 is 27,
 * it first rebuilds the data without an inner block. redraw picks colors from the active state,
 * paints the background, reads the layout from the data and draws according to the selector kind
 * in data byte 10.
 */
using System;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
	internal class TimeFunctions : ColorVisionEntity
	{
		public override void Draw()
		{
			byte[] objectTable = new byte[90];
			Array.Copy(base.HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
			byte[] objectData = new byte[base.HmiElementBinaryData.Length - 90];
			Array.Copy(base.HmiElementBinaryData, 90, objectData, 0, objectData.Length);
			
			// The rebuilt array has two leading zero bytes, then the data from offset 16 +
			// blockLength up to its end. For example, length 100 and blockLength 10 give 76 bytes,
			// with 74 copied from offset 26.
			if (objectTable[2] == 27)
			{
				byte[] newobjData;
				int blockLength = objectData[3];
				newobjData = new byte[objectData.Length - 12 - 2 - blockLength];
				Array.Copy(objectData, 16 + blockLength, newobjData, 2, newobjData.Length - 2);
				objectData = newobjData;
			}
			
			redraw(objectTable, objectData);
		}
		private void redraw(byte[] objectTable, byte[] objectData)
		{
			int colorIndex = objectTable[48];
			int pushcolor = objectTable[70];
			int pushcolortext = objectTable[74];
			byte linkOperand = objectTable[54];
			
			Int64 linkOperandValue;
			// DW-type operands are read unsigned 32-bit, and all others signed.
			if (linkOperand == (byte)Utils.en_OperandTypes.DW | linkOperand == (byte)Utils.en_OperandTypes.SystemDW | linkOperand == (byte)Utils.en_OperandTypes.FastDW)
				linkOperandValue = BitConverter.ToUInt32(objectTable, 58);
			else
				linkOperandValue = BitConverter.ToInt32(objectTable, 58);
			
			int textColorIndex = -1;
			int frameEnabled = objectTable[4];
			int top, left;
			int width = BitConverter.ToUInt16(objectTable, 40);
			int height = BitConverter.ToUInt16(objectTable, 42);
			int displayAddress = BitConverter.ToInt32(objectTable, 44);

			
			DrawingUtils.en_RectAppearance rectAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
			DrawingUtils.en_ButtonState rectButtonState = (DrawingUtils.en_ButtonState)objectTable[51];
			DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, this.ParentPageEntity.Width);
			
			// Touch colors apply only when the element is touched and the frame byte is 8.
			if (this.TouchStatus == 1 & frameEnabled == 8)
			{
				this.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.TouchColor;
			}

			// An active state overrides the fill and text colors. Hide clears the element area
			// with the page background and returns before anything else is drawn.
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
					DrawingUtils.DrawFlatRectangle(left, top, width, height, this.ParentPageEntity.BackColor);
					return;
			}
			
			if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)//Gradient
				DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height, (DrawingUtils.en_GradientPivotColors)colorIndex, rectButtonState);//Gradient
			else
				DrawingUtils.DrawFlatRectangle(left, top, width, height, colorIndex);
			
			int font = objectData[2];
			int Posx, Posy;
			int HeaderAndFunctionsOffset = 26;
			int cellWidth = 0;
			int cellHeight = 0;
			int cellsLeft = 0;
			int cellsTop = 0;
			int textSize = 0;
			string sout = "";
			int recordCount = 0;
			int xStep = 0;
			int yStep = 0;
			int cellColor = 0;
			int cellBorderColor = 0;
			
			// Data byte 4 supplies the text color only when no active state has set one.
			if (textColorIndex == -1)
				textColorIndex = objectData[4];
			
			DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 6), out Posx, out Posy, this.ParentPageEntity.Width);
			byte selectorKind = objectData[10];

			// Selector kinds 1, 2 and 3 are grids of 7, 31 and 12 cells, with 3, 7 and 3 cells per
			// row. Kinds 0 and 4 are text, and any other kind draws nothing beyond the background.
			switch (selectorKind)
			{
				case 1:
					recordCount = 7;
					xStep = 3;
					break;
				case 2:
					recordCount = 31;
					xStep = 7;
					break;
				case 3:
					recordCount = 12;
					xStep = 3;
					break;
			}

			// Cell width (12), height (14), origin (16), fill (20), border (21) and label size
			// (24) are read only for the grid kinds.
			if ((selectorKind >= 1 & selectorKind <= 3) == true)
			{
				cellWidth = BitConverter.ToUInt16(objectData, 12);
				cellHeight = BitConverter.ToUInt16(objectData, 14);
				DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 16), out cellsLeft, out cellsTop, this.ParentPageEntity.Width);
				cellColor = objectData[20];
				cellBorderColor = objectData[21];
				textSize = objectData[24];
				
			}
			
			switch (selectorKind)
			{
				case 0:
					
					// Kind 0 formats the value as upper-case hex padded to at least four digits,
					// keeps the last four and splits them with a colon. For example, 0x1230 gives
					// "12:30" and 0x5 gives "00:05".
					sout = linkOperandValue.ToString("X").PadLeft(4, '0');
					sout = sout.Substring(sout.Length - 4, 4);
					sout = sout.Substring(0, 2) + ":" + sout.Substring(2, 2);
					this.ParentPageEntity.FontDrawer.DrawText(Posx, Posy, sout, font, textColorIndex, colorIndex, FontDrawer.en_TextAlignment.None, -1, false);
					break;
					
				case 4:
					
					// Kind 4 draws the same four hex digits without the colon.
					sout = linkOperandValue.ToString("X").PadLeft(4, '0');
					sout = sout.Substring(sout.Length - 4, 4);
					this.ParentPageEntity.FontDrawer.DrawText(Posx, Posy, sout, font, textColorIndex, colorIndex, FontDrawer.en_TextAlignment.None, -1, false);
					break;
					
				case 1:
				case 2:
				case 3:
					
					// Bit index of the value decides whether cell index is set. Set cells use the
					// page focus colors.
					UIntBits IntegerToBits = new UIntBits((UInt32)(linkOperandValue));
					
					for (int index = 0; index < recordCount; index++)
					{
						// Cells fill each row left to right. The x offset is rowMod × cellWidth
						// and the y offset is column × cellHeight. For example, with xStep 7,
						// index 10 gives rowMod 3 and column 1.
						int rowMod = index % xStep;
						int column = (index - rowMod) / xStep;
						if (IntegerToBits[index] == 1)
						{
							// Gradient cells are shifted down one pixel and drawn Pressed when
							// set, Unpressed otherwise. Flat cells get a fill plus a 1-pixel
							// border one pixel smaller in each dimension.
							if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)
								DrawingUtils.DrawRectangleWithGradientEdges(cellsLeft + (cellWidth * rowMod), (cellsTop + (cellHeight * column)) + 1, cellWidth, cellHeight, (DrawingUtils.en_GradientPivotColors)this.ParentPageEntity.FocusColorAsIndex, DrawingUtils.en_ButtonState.Pressed);//Gradient
							else
							{
								DrawingUtils.DrawFlatRectangle(cellsLeft + (cellWidth * rowMod), cellsTop + (cellHeight * column), cellWidth, cellHeight, this.ParentPageEntity.FocusColorAsIndex);
								DrawingUtils.DrawHollowRectangle(cellsLeft + (cellWidth * rowMod), cellsTop + (cellHeight * column), cellWidth - 1, cellHeight - 1, cellBorderColor, 1);
							}
						}
						else
						{
							if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)
								DrawingUtils.DrawRectangleWithGradientEdges(cellsLeft + (cellWidth * rowMod), (cellsTop + (cellHeight * column)) + 1, cellWidth, cellHeight, (DrawingUtils.en_GradientPivotColors)cellColor, DrawingUtils.en_ButtonState.Unpressed);//Gradient
							else
							{
								DrawingUtils.DrawFlatRectangle(cellsLeft + (cellWidth * rowMod), cellsTop + (cellHeight * column), cellWidth, cellHeight, cellColor);
								DrawingUtils.DrawHollowRectangle(cellsLeft + (cellWidth * rowMod), cellsTop + (cellHeight * column), cellWidth - 1, cellHeight - 1, cellBorderColor, 1);
							}
						}
						
						// Cell labels start at data offset 26 as records of textSize bytes, each
						// followed by a 4-byte display address. For example, textSize 8 puts label
						// 1 at 38 and its address at 46.
						byte[] setString = new byte[textSize];
						Array.Copy(objectData, HeaderAndFunctionsOffset + (index * (textSize + 4)), setString, 0, textSize);
						sout = FontDrawer.GetStringFromBytes(setString);
						// The label text is cut at the first NUL character.
						sout = sout.Substring(0, sout.IndexOf('\0'));
						DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, HeaderAndFunctionsOffset + ((index + 1) * (textSize + 4)) - 4), out Posx, out Posy, this.ParentPageEntity.Width);
						// Label colors follow the cell state: focus text on the focus color when
						// the bit is set, otherwise the element text color on the cell color.
						if (IntegerToBits[index] == 1)
						{
							this.ParentPageEntity.FontDrawer.DrawText(Posx, Posy, sout, font, this.ParentPageEntity.FocusTextColorAsIndex, this.ParentPageEntity.FocusColorAsIndex, FontDrawer.en_TextAlignment.None, -1, false);
						}
						else
						{
							this.ParentPageEntity.FontDrawer.DrawText(Posx, Posy, sout, font, textColorIndex, cellColor, FontDrawer.en_TextAlignment.None, -1, false);
						}
					}
					break;
			}
		}
	}

}
