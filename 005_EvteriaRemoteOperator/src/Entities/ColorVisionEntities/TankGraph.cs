/*
 * Renders a tank graph element: a background image plus a bar that fills upward in proportion to
 * the linked operand value between a minimum and a maximum, both resolved through operand
 * structures. Draw splits the 90-byte object table from the element data. redraw reads the
 * geometry, handles Hide, draws the image and computes a rounded percentage. It then paints the
 * whole bar in the tank fill color and the filled part from the bottom up. computeBarGraphParams
 * and drawBarGraph form a second percentage-then-draw pair that also applies active-state and
 * touch colors.
 */
using System;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
	internal class TankGraph : ColorVisionEntity
	{
		public override void Draw()
		{
			byte[] newobjData = new byte[base.HmiElementBinaryData.Length - 90];
			byte[] newobjTable = new byte[90];
			Array.Copy(base.HmiElementBinaryData, 0, newobjTable, 0, newobjTable.Length);
			Array.Copy(base.HmiElementBinaryData, 90, newobjData, 0, newobjData.Length);
			// redraw takes the data array first and the table second, the reverse of StaticText.
			this.redraw(newobjData, newobjTable);
		}

		private void redraw(byte[] objectData, byte[] objectTable)
		{
			int tankFillColor = objectTable[48];
			// A color byte of 255 is mapped to -1 before it is used for the empty bar.
			if (tankFillColor == 255)
			{
				tankFillColor = -1;
			}
			byte linkOperand = objectTable[54];
			long linkOperandValue;
			// DW-type operands are read unsigned 32-bit, and all others signed.
			if (linkOperand == (byte)Utils.en_OperandTypes.DW || linkOperand == (byte)Utils.en_OperandTypes.SystemDW || linkOperand == (byte)Utils.en_OperandTypes.FastDW)
			{
				linkOperandValue = BitConverter.ToUInt32(objectTable, 58);
			}
			else
			{
				linkOperandValue = BitConverter.ToInt32(objectTable, 58);
			}
			int width = BitConverter.ToUInt16(objectTable, 40);
			int height = BitConverter.ToUInt16(objectTable, 42);
			int left;
			int top;
			DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectTable, 44), out left, out top, this.ParentPageEntity.Width);
			// Hide clears the whole element area with the page background and skips all other
			// drawing. Other active states do not change the colors in this method.
			if (base.ActiveElementOperands == ColorVisionEntity.en_ActiveElementOperands.Hide)
			{
				DrawingUtils.DrawFlatRectangle(left, top, width, height, base.ParentPageEntity.BackColor);
				return;
			}
			// Data bytes 2–15 are the 14-byte image descriptor, drawn at the element's width and
			// height.
			byte[] imageBinaryData = new byte[14];
			Array.Copy(objectData, 2, imageBinaryData, 0, imageBinaryData.Length);
			base.ParentPageEntity.ImageDrawer.DrawImage(imageBinaryData, -1, width, height, 16777215, -1, -1);
			// Bar geometry in the data: width at 16, height at 18, display address at 20, and fill
			// color at 30.
			int barGraphWidth = BitConverter.ToUInt16(objectData, 16);
			int barGraphHeight = BitConverter.ToUInt16(objectData, 18);
			int barGraphFillColor = objectData[30];
			int XPosition;
			int YPosition;
			DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 20), out XPosition, out YPosition, this.ParentPageEntity.Width);

			int gaugeHeight = 0;
			int YGaugeFillTopPoint = 0;
			// Min and max are 8-byte operand structures at data offsets 32 and 40. Each is
			// resolved through the PLC, and its first value is converted to Int64.
			byte[] linkedDataoperands = new byte[8];
			Array.Copy(objectData, 32, linkedDataoperands, 0, linkedDataoperands.Length);
			OperandRequest minOperand = Utils.GetOperandStructValue(linkedDataoperands, 1, base.ParentPageEntity.Plc);
			long minValue = Convert.ToInt64(minOperand.Values[0].ToString());
			Array.Copy(objectData, 40, linkedDataoperands, 0, linkedDataoperands.Length);
			OperandRequest maxOperand = Utils.GetOperandStructValue(linkedDataoperands, 1, base.ParentPageEntity.Plc);
			long maxValue = Convert.ToInt64(maxOperand.Values[0].ToString());
			if (linkOperand == (byte)Utils.en_OperandTypes.DW || linkOperand == (byte)Utils.en_OperandTypes.SystemDW || linkOperand == (byte)Utils.en_OperandTypes.FastDW)
			{
				linkOperandValue = BitConverter.ToUInt32(objectTable, 58);
			}
			else
			{
				linkOperandValue = BitConverter.ToInt32(objectTable, 58);
			}
			// Rounds to the nearest percent. For example, min 0, max 200 and value 99 give (9900 +
			// 100) / 200 = 50. Values above max clamp to 100 and below min to 0. A value equal to
			// min gives 0 without dividing, so max equal to min never reaches the division.
			long numerator = linkOperandValue - minValue;
			long denominator = maxValue - minValue;
			int percentage;
			if (linkOperandValue > maxValue)
			{
				percentage = 100;
			}
			else if (linkOperandValue < minValue)
			{
				percentage = 0;
			}
			else if (numerator > 0L)
			{
				percentage = (int)((100L * numerator + denominator / 2L) / denominator);
			}
			else
			{
				percentage = 0;
			}
			// The filled height scales the bar height. For example, height 80 at 50% gives 40, so
			// the fill starts at YPosition + 40 and reaches the bar's bottom.
			gaugeHeight = barGraphHeight * percentage / 100;
			YGaugeFillTopPoint = YPosition + barGraphHeight - gaugeHeight;
			// The empty bar is painted first and the fill second, so the fill stays visible on
			// top.
			DrawingUtils.DrawFlatRectangle(XPosition, YPosition, barGraphWidth, barGraphHeight, tankFillColor);
			DrawingUtils.DrawFlatRectangle(XPosition, YGaugeFillTopPoint, barGraphWidth, gaugeHeight, barGraphFillColor);
		}
		
		/// <summary>
		/// Reads min and max with int.Parse from operand structures at data offsets 32 and 40, and
		/// reads the linked value as redraw does. Above max gives 100 and below min gives 0.
		/// Otherwise the result is value × 100 / (max − min) in long arithmetic; for example, min
		/// 0, max 200 and value 50 give 5000 / 200 = 25.
		/// </summary>
		private void computeBarGraphParams(out float percentage, out int minValue, out int maxValue, out long linkOperandValue, byte[] objectTable, byte[] objectData)
		{
			byte[] linkedDataoperands = new byte[8];
			byte linkOperand = objectTable[54];
			
			Array.Copy(objectData, 32, linkedDataoperands, 0, linkedDataoperands.Length);
			OperandRequest TankGraphMinimumValueOperand = Utils.GetOperandStructValue(linkedDataoperands, 1, base.ParentPageEntity.Plc);
			minValue = int.Parse(TankGraphMinimumValueOperand.Values[0].ToString());
			
			Array.Copy(objectData, 40, linkedDataoperands, 0, linkedDataoperands.Length);
			OperandRequest TankGraphMaximumValueOperand = Utils.GetOperandStructValue(linkedDataoperands, 1, base.ParentPageEntity.Plc);
			maxValue = int.Parse(TankGraphMaximumValueOperand.Values[0].ToString());
			
			if (linkOperand == (byte)Utils.en_OperandTypes.DW || linkOperand == (byte)Utils.en_OperandTypes.SystemDW || linkOperand == (byte)Utils.en_OperandTypes.FastDW)
				linkOperandValue = BitConverter.ToUInt32(objectTable, 58);
			else
				linkOperandValue = BitConverter.ToInt32(objectTable, 58);

			if (linkOperandValue > maxValue)
			{
				percentage = 100;
				return;
			}

			if (linkOperandValue < minValue)
			{
				percentage = 0;
				return;
			}
			
			percentage = ((linkOperandValue * 100) / (maxValue - minValue));
		}
		
		/// <summary>
		/// Takes the bar rectangle from the 8-byte structure at data offset 16. Touch and active
		/// state can override the tank and fill colors, and Hide clears that rectangle and returns.
		/// It then draws the image, the bar in the tank pivot color converted to RGB, and a fill of
		/// height × percentage / 100 starting at the bar's top.
		/// </summary>
		private void drawBarGraph(float percentage, int barGraphFillColor, byte[] objectTable, byte[] objectData)
		{
			byte[] barGraphStruct = new byte[8];
			int left, top, width, height;
			int frameEnabled = objectTable[4];
			int pushcolor = objectTable[70];
			int pushcolortext = objectTable[74];
			// The tank color is the table color byte read as a gradient pivot color, converted to
			// RGB when the bar is drawn.
			DrawingUtils.en_GradientPivotColors tankColor = (DrawingUtils.en_GradientPivotColors)objectTable[48];
			Array.Copy(objectData, 16, barGraphStruct, 0, barGraphStruct.Length);
			DrawingUtils.getLineStructParameter(barGraphStruct, out left, out top, out width, out height, this.ParentPageEntity.Width);
			
			// Touch colors apply only when the element is touched and the frame byte is 8.
			if (this.TouchStatus == 1 & frameEnabled == 8)
			{
				this.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.TouchColor;
			}
			
			switch (this.ActiveElementOperands)
			{
				case ColorVisionEntity.en_ActiveElementOperands.Disable:
					tankColor = (DrawingUtils.en_GradientPivotColors)this.ParentPageEntity.DisableModeColorAsIndex;
					barGraphFillColor = this.ParentPageEntity.DisableModeTextColorAsIndex;
					break;
				case ColorVisionEntity.en_ActiveElementOperands.Marking:
					tankColor = (DrawingUtils.en_GradientPivotColors)this.ParentPageEntity.MarkingViewColorAsIndex;
					barGraphFillColor = this.ParentPageEntity.MarkingViewTextColorAsIndex;
					break;
				case ColorVisionEntity.en_ActiveElementOperands.Focus:
					tankColor = (DrawingUtils.en_GradientPivotColors)this.ParentPageEntity.FocusColorAsIndex;
					barGraphFillColor = this.ParentPageEntity.FocusTextColorAsIndex;
					break;
				case ColorVisionEntity.en_ActiveElementOperands.TouchColor:
					tankColor = (DrawingUtils.en_GradientPivotColors)pushcolor;
					barGraphFillColor = pushcolortext;
					break;
				case ColorVisionEntity.en_ActiveElementOperands.Hide:
					DrawingUtils.DrawFlatRectangle(left, top, width, height, this.ParentPageEntity.BackColor);
					return;
			}
			
			byte[] imageBinaryData = new byte[14];
			Array.Copy(objectData, 2, imageBinaryData, 0, imageBinaryData.Length);
			this.ParentPageEntity.ImageDrawer.DrawImage(imageBinaryData, -1, width, height);
			
			int barGraphWidth = BitConverter.ToUInt16(objectData, 16);
			int barGraphHeight = BitConverter.ToUInt16(objectData, 18);
			int XPosition, YPosition;
			DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 20), out XPosition, out YPosition, this.ParentPageEntity.Width);
			int gaugeHeight = 0;
			
			gaugeHeight = ((int)(height * percentage / 100F));
			
			DrawingUtils.DrawFlatRectangle(XPosition, YPosition, barGraphWidth, barGraphHeight, DrawingUtils.GetRgbOfGradientPivotColor(tankColor));
			DrawingUtils.DrawFlatRectangle(XPosition, YPosition, barGraphWidth, gaugeHeight, barGraphFillColor);
		}
	}
}
