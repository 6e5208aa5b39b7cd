/*
 * Renders a thermometer graph: an optional gradient frame, an image, a fill bar whose height
 * follows the linked operand value between a minimum and a maximum, and a set of scale labels.
 * Draw splits off the 90-byte object table. redraw gets the rounded percentage and the limits from
 * computeThermometerGraphParams and passes them to drawThermometerGraph. Only Hide and the touch
 * override act on the active state here; every other state draws with the record's own colors.
 */
using System;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
	internal class ThermometerGraph : ColorVisionEntity
	{
		public override void Draw()
		{
			byte[] objectData = new byte[base.HmiElementBinaryData.Length - 90];
			byte[] objectTable = new byte[90];
			Array.Copy(base.HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
			Array.Copy(base.HmiElementBinaryData, 90, objectData, 0, objectData.Length);
			
			redraw(objectData, objectTable);
		}
		private void redraw(byte[] objectData, byte[] objectTable)
		{
			// Data byte 28 colors the fill, is passed to the image call, and serves as the label
			// background.
			int thermometerIndicatorsColor = objectData[28];
			int minValue;
			int maxValue;
			long linkOperandValue;
			
			int percentage = 0;
			computeThermometerGraphParams(out percentage, out minValue, out maxValue, out linkOperandValue, objectTable, objectData);
			drawThermometerGraph(percentage, thermometerIndicatorsColor, objectTable, objectData, minValue, maxValue);

		}

			
		/// <summary>
		/// Min and max come from 8-byte operand structures at data offsets 30 and 38, parsed as
		/// int. The percentage clamps to 0–100 and rounds to nearest: min 0, max 150 and value 100
		/// give (10000 + 75) / 150 = 67. A value equal to min returns 0 before dividing, so max
		/// equal to min never reaches the division.
		/// </summary>
		private void computeThermometerGraphParams(out int percentage, out int minValue, out int maxValue, out long linkOperandValue, byte[] objectTable, byte[] objectData)
		{
			byte[] linkedDataoperands = new byte[8];
			byte linkOperand = objectTable[54];
			
			Array.Copy(objectData, 30, linkedDataoperands, 0, linkedDataoperands.Length);
			OperandRequest ThermometerGraphMinimumValueOperand = Utils.GetOperandStructValue(linkedDataoperands, 1, base.ParentPageEntity.Plc);
			minValue = int.Parse(ThermometerGraphMinimumValueOperand.Values[0].ToString());
			
			Array.Copy(objectData, 38, linkedDataoperands, 0, linkedDataoperands.Length);
			OperandRequest ThermometerGraphMaximumValueOperand = Utils.GetOperandStructValue(linkedDataoperands, 1, base.ParentPageEntity.Plc);
			maxValue = int.Parse(ThermometerGraphMaximumValueOperand.Values[0].ToString());
			
			if (linkOperand == (byte)Utils.en_OperandTypes.DW || linkOperand == (byte)Utils.en_OperandTypes.SystemDW || linkOperand == (byte)Utils.en_OperandTypes.FastDW)
				linkOperandValue = BitConverter.ToUInt32(objectTable, 58);
			else
				linkOperandValue = BitConverter.ToInt32(objectTable, 58);

			long numerator = linkOperandValue - minValue;
			// max is cast to long before subtracting, so a span such as int.MinValue to
			// int.MaxValue is computed in long without overflowing int.
			long denominator = (long)maxValue - minValue;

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
			
			if (numerator > 0)
			{
				percentage = (int)((100 * numerator + denominator / 2) / denominator);
				return;
			}
			
			percentage = 0;
		}
		
		private void drawThermometerGraph(float percentage, int barGraphFillColor, byte[] objectTable, byte[] objectData, int minValue, int maxValue)
		{
			byte[] barGraphStruct = new byte[8];
			int left, top, width, height;
			int frameEnabled = objectTable[4];
			// Label settings in the data: font at 46, color at 47, label count at 48 and decimal
			// digits at 29. Label display addresses follow from offset 50, 4 bytes each.
			int textFont = objectData[46];
			int textColor = objectData[47];
			int pointerCount = objectData[48];
			int decimalPointLength = objectData[29];
			width = BitConverter.ToUInt16(objectTable, 40);
			height = BitConverter.ToUInt16(objectTable, 42);
			DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectTable, 44), out left, out top, this.ParentPageEntity.Width);
			
			DrawingUtils.en_RectAppearance rectAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
			DrawingUtils.en_GradientPivotColors thermometerRectColor = (DrawingUtils.en_GradientPivotColors)objectTable[48];
			DrawingUtils.en_ButtonState rectButtonState = (DrawingUtils.en_ButtonState)objectTable[51];
			

			if (this.TouchStatus == 1 & frameEnabled == 8)
			{
				this.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.TouchColor;
			}

			switch (this.ActiveElementOperands)
			{
				case ColorVisionEntity.en_ActiveElementOperands.Hide:
					DrawingUtils.DrawFlatRectangle(left, top, width, height, this.ParentPageEntity.BackColor);
					return;
			}
			
			
			// A non-zero appearance draws a gradient frame from the element rectangle, re-read as
			// a structure at table offset 40.
			if (rectAppearance != 0)
			{
				Array.Copy(objectTable, 40, barGraphStruct, 0, barGraphStruct.Length);
				DrawingUtils.getLineStructParameter(barGraphStruct, out left, out top, out width, out height, this.ParentPageEntity.Width);
				DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height, thermometerRectColor, rectButtonState);
			}
			// The fill area comes from the structure at data offset 16 and overwrites left, top,
			// width and height.
			Array.Copy(objectData, 16, barGraphStruct, 0, barGraphStruct.Length);
			DrawingUtils.getLineStructParameter(barGraphStruct, out left, out top, out width, out height, this.ParentPageEntity.Width);
			ushort barGraphWidth = BitConverter.ToUInt16(objectTable, 40);
			ushort barGraphHeight = BitConverter.ToUInt16(objectTable, 42);
			byte[] imageBinaryData = new byte[14];
			
			// Gradient appearance shrinks the image size by 8 in each dimension; for example,
			// 100×60 becomes 92×52.
			if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)
			{
				barGraphWidth -= 8; barGraphHeight -= 8;
			}
			
			Array.Copy(objectData, 2, imageBinaryData, 0, imageBinaryData.Length);
			this.ParentPageEntity.ImageDrawer.DrawImage(imageBinaryData, barGraphFillColor, barGraphWidth, barGraphHeight);
			
			int gaugeHeight = 0;
			int YGaugeFillTopPoint = 0;
			
			// The fill grows up from the bottom of the fill area. For example, height 120 at 25%
			// gives 30, so the fill starts at top + 90.
			gaugeHeight = ((int)(height * percentage / 100F));
			YGaugeFillTopPoint = top + height - gaugeHeight;
			
			DrawingUtils.DrawFlatRectangle(left, YGaugeFillTopPoint, width, gaugeHeight, barGraphFillColor);
			
			for (int i = 0; i < pointerCount; i++)
			{
				DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 50 + 4 * i), out left, out top, this.ParentPageEntity.Width);
				// Label i is interpolated from max (i = 0) to min (last); e.g. max 100, min 0, 5
				// labels give 100, 75, 50, 25, 0. A single label shows the max.
				decimal labelValue = (decimal)maxValue + (decimal)(minValue - maxValue) * i / Math.Max(pointerCount - 1, 1);
				// Formats the absolute value with no fraction digits, left-pads it with zeros to
				// the decimal count, then puts the last decimalPointLength digits after a point.
				// For example, 5 with two decimals becomes "05" and then "0.05", and 1234 becomes
				// "12.34".
				string strOut = Convert.ToDecimal(Math.Abs(labelValue)).ToString("0");
				
				strOut = strOut.PadLeft(decimalPointLength, '0');
				string strDecimalPlaces = "";
				string strMajorPlace = "";
				if(decimalPointLength > 0)
				{
					strDecimalPlaces = strOut.Substring(strOut.Length - decimalPointLength, decimalPointLength);
					strMajorPlace = strOut.Substring(0, strOut.Length - decimalPointLength);
					if(strMajorPlace == "")
						strMajorPlace = "0";
					strOut = strMajorPlace + "." + strDecimalPlaces;
				}
				

				// Every label gets a sign, and zero shows as "+".
				if (labelValue < 0)
					strOut = "-" + strOut;
				else
					strOut = "+" + strOut;
				
				// Each label is drawn at its own display address over the fill color.
				this.ParentPageEntity.FontDrawer.DrawText(left, top, strOut, textFont, textColor, barGraphFillColor, FontDrawer.en_TextAlignment.None, -1, true);
			}
		}

	}
	
}
