/*
 * Draws a trend chart element from its stored binary description, split into a 90-byte object
 * table and the object data that follows. redraw first paints the element background in a color
 * chosen by the element's active state. It then sends a request carrying the element guid to the
 * PLC and reads back status flags, a bit word, two sample indexes, a timestamp and per-curve
 * limits. With these it draws the axes, ticks, start and end times, buttons, limit labels and
 * curve label. Curve samples are read from PLC buffers into a TrendHmiData stored per guid in the
 * page's TrendsData, which outlives each call and holds the last read index and previous-cycle
 * flags, so later calls read only samples past that index. drawCurves then plots each visible
 * curve from that stored data as pixels or clipped line segments.
 */
using System;
using Evteria.ComDriver.Messages.DataRequest;
using Evteria.RemoteOperator.Trends;
using Evteria.RemoteOperator;
using Evteria.RemoteOperator.Fonts;
using System.Collections.Generic;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    /// <summary>
    /// A ColorVisionEntity that renders a trend object; it declares no fields, so everything that
    /// must survive between redraws is kept in the page's TrendsData under this element's guid.
    /// </summary>
    class Trend : ColorVisionEntity
    {
        /// <summary>
        /// Splits HmiElementBinaryData into the first 90 bytes (object table) and the rest (object
        /// data); every offset used in redraw is relative to one of these two arrays, not to the
        /// whole buffer. Data shorter than 90 bytes gives a negative array length, and creating
        /// that array throws.
        /// </summary>
        public override void Draw()
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            redraw(objectTable, objectData);
        }

        /// <summary>
        /// Runs the whole drawing pass in a fixed order: background, PLC status request, axes and
        /// ticks, time labels, buttons, limit and curve labels, sample reads into the stored
        /// TrendHmiData, optional grid lines, then drawCurves. Width, Height, Left, Top and
        /// gridColor are reused as scratch values by many of these steps, so each step sets them
        /// again before use.
        /// </summary>
        private void redraw(byte[] objectTable, byte[] objectData)
        {
            int drawingColor;       // Color
            long linkOperandValue;

            int Left, Top, Width, Height;
            // Fill, text and border colors are single-byte color indexes at object table offsets
            // 48, 70 and 74.
            int fillColor = objectTable[48];
            int textColor = objectTable[70];
            int borderColor = objectTable[74];
            // The operand type at offset 54 selects how the four bytes at 58 are read: the DW
            // types read them unsigned, all others signed. Example: bytes FF FF FF FF give
            // 4294967295 for DW and -1 otherwise.
            byte linkOperandType = objectTable[54];
            switch ((Utils.en_OperandTypes)linkOperandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    {
                        linkOperandValue = BitConverter.ToUInt32(objectTable, 58);
                        break;
                    }
                default:
                    {
                        linkOperandValue = BitConverter.ToInt32(objectTable, 58);
                        break;
                    }
            }
            int objectSubType = objectTable[4];
            // Element size as two unsigned 16-bit values at offsets 40 and 42, and its screen
            // position as a 32-bit display address at 44 that GetPositionFromDisplayAddress turns
            // into Left and Top using the page width.
            var tempWidth = BitConverter.ToUInt16(objectTable, 40);
            var tempHeight = BitConverter.ToUInt16(objectTable, 42);

            var tempDisplayAddress = BitConverter.ToInt32(objectTable, 44);
            var rectAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            var pressState = (DrawingUtils.en_ButtonState)objectTable[51];

            DrawingUtils.GetPositionFromDisplayAddress(tempDisplayAddress, out Left, out Top, ParentPageEntity.Width);
            Width = tempWidth;
            Height = tempHeight;

            // Only subtype 8 reacts to touch. While it is touched, it is drawn in its text
            // color instead of its fill color.
            if (TouchStatus == 1 && objectSubType == 8)
            {
                // This assigns the entity member, not a local, so every later check against
                // Disable in this call sees TouchColor instead and the buttons keep their own
                // colors while touched.
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            // States not listed keep the fill color from offset 48. Hide paints the element box in
            // the page back color and returns at once, so a hidden trend sends no PLC request and
            // leaves its stored TrendHmiData unchanged.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    fillColor = ParentPageEntity.DisableModeColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    fillColor = ParentPageEntity.MarkingViewColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    fillColor = ParentPageEntity.FocusColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    fillColor = textColor;
                    break;
                case en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(Left, Top, Width, Height, ParentPageEntity.BackColor);
                    return;
            }

            // Gradient appearance passes the color index as a gradient pivot color together with
            // the press state from offset 51; any other appearance gets a flat rectangle.
            if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)
            {
                DrawingUtils.DrawRectangleWithGradientEdges(Left, Top, Width, Height,
                    (DrawingUtils.en_GradientPivotColors)fillColor, pressState);
            }
            else
            {
                DrawingUtils.DrawFlatRectangle(Left, Top, Width, Height, fillColor);
            }

            bool stopRunOperandExists;
            bool clickEnabled;
            bool stopRun;
            ByteBits Word0Bits;
            int samplesToRead;
            long trendBufferDateTime;
            int trendNumber,
                trendIndexInList;
            bool drawLinesBetweenPoints;
            int samplingInterval;
            Xamarin.Forms.Point UpperLeftCorner;
            int maxLeft,
                    maxTop,
                    samplesOnScreen;
            int i;
            // Defaults to curve 0 when no curve id matches the linked value in the search loop
            // below.
            int selectedCurve = 0;
            int fontIndex;

            stopRunOperandExists = false;
            clickEnabled = false;
            stopRun = false;
            drawLinesBetweenPoints = false;
            var originalWidth = 0;
            string fontString = "";
            int buttonColor;


            byte NumberOfCurves;



            // The curve count at object data offset 220 sizes the limit arrays and bounds every
            // per-curve loop; a count of zero leaves the arrays empty and all curve loops skip.
            NumberOfCurves = objectData[220];

            var curveMin = new short[NumberOfCurves];
            var curveMax = new short[NumberOfCurves];
            short limitValue;


            // drawingColor holds the background fill and is passed as the text background to the
            // time, limit and label texts, so they blend with the chart area.
            drawingColor = fillColor;
            byte[] operandStruct = new byte[8];
            byte[] guidBytes = BitConverter.GetBytes(HmiElementGuid);


            // The request carries the 8 bytes of the element guid. After ReadWrite returns, the
            // reply in IncomingBuffer is parsed at fixed offsets: flags at 2 to 4, bit word at 5,
            // indexes at 6 and 8, timestamp at 10 and curve limits from 14.
            var binaryRequest = new BinaryRequest { CommandCode = 29, OutgoingBuffer = guidBytes };
            var messages = new ReadWriteRequest[] { binaryRequest };
            ParentPageEntity.Plc.ReadWrite(ref messages);

            if (binaryRequest.IncomingBuffer[2] != 0)
            {
                clickEnabled = true;
            }
            if (binaryRequest.IncomingBuffer[3] != 0)
            {
                stopRunOperandExists = true;
            }
            // Reversed sense: a zero byte at offset 4 means stopped.
            if (binaryRequest.IncomingBuffer[4] == 0)
            {
                stopRun = true;
            }

            // Each bit of this byte can hide one curve; the visibility loop further down tests it.
            Word0Bits = new ByteBits(binaryRequest.IncomingBuffer[5]);

            // maxLeft comes from offset 8 and maxTop from offset 6. maxLeft is used as the current
            // write position in the sample buffers and is stored as FifoOutIndex at the end of
            // each pass.
            maxLeft = System.BitConverter.ToUInt16(binaryRequest.IncomingBuffer, 8);
            maxTop = System.BitConverter.ToUInt16(binaryRequest.IncomingBuffer, 6);
            trendBufferDateTime = System.BitConverter.ToUInt32(binaryRequest.IncomingBuffer, 10);

            // Each curve has a 4-byte pair of signed 16-bit limits: curve 0 at 14 and 16, curve 1
            // at 18 and 20, and so on, so the reply must hold at least 14 + 4 × NumberOfCurves
            // bytes.
            for (i = 0; i < NumberOfCurves; i++)
            {
                curveMin[i] = System.BitConverter.ToInt16(binaryRequest.IncomingBuffer, 14 + (4 * i));
                curveMax[i] = System.BitConverter.ToInt16(binaryRequest.IncomingBuffer, 16 + (4 * i));
            }

            // The trend number at object data offset 22 is mapped to an index into
            // ParentPageEntity.TrendsData; that index selects the sampling interval, buffer
            // addresses and the stored TrendHmiData.
            trendNumber = objectData[22];
            trendIndexInList = ParentPageEntity.GetTrendIndexByTrendNumber(trendNumber);
            if (objectData[23] != 0)
            {
                drawLinesBetweenPoints = true;
            }
            samplingInterval = ParentPageEntity.TrendsData[trendIndexInList].SamplingInterval;


            // A stop reported by the reply counts only when the trend's own data says a stop/run
            // operand exists.
            stopRun = stopRun && ParentPageEntity.TrendsData[trendIndexInList].StopRunOperandExists;

            // This corner is used as the chart's lower-left point: the vertical axis is drawn
            // upward to Y - Height, and drawCurves receives Y - chartHeight as its top.
            DrawingUtils.GetPositionFromDisplayAddress(
                System.BitConverter.ToInt32(objectData, 24), out Left, out Top, ParentPageEntity.Width);
            UpperLeftCorner = new Xamarin.Forms.Point(Left, Top);

            // chartWidth and chartHeight keep the chart size from offsets 28 and 30, because Width
            // and Height are overwritten with button sizes further on. originalWidth is later used
            // to center storage-string labels.
            Width = System.BitConverter.ToUInt16(objectData, 28);
            Height = System.BitConverter.ToUInt16(objectData, 30);
            var chartWidth = Width;
            var chartHeight = Height;
            Width = System.BitConverter.ToUInt16(objectData, 28);
            originalWidth = Width;
            // Numbers of horizontal and vertical grid divisions at offsets 34 and 36, and the grid
            // color at 38.
            var gridHorizontalWidth = System.BitConverter.ToUInt16(objectData, 34);
            var gridVerticalHeight = System.BitConverter.ToUInt16(objectData, 36);
            var gridColor = objectData[38];

            // Horizontal axis along the chart's lower edge.
            DrawingUtils.DrawLine(
                UpperLeftCorner.X, UpperLeftCorner.Y, UpperLeftCorner.X + Width, UpperLeftCorner.Y, gridColor, 1);


            // Integer division, so the remainder is dropped: a width of 302 with 6 divisions gives
            // 50-pixel steps and ticks at 50 to 300. A division count of zero throws.
            int squareWidth = Width / gridHorizontalWidth;
            for (i = 1; i <= gridHorizontalWidth; i++)
            {
                // Each tick runs 4 pixels down from the axis, i.e. outside the chart area.
                DrawingUtils.DrawLine((int)UpperLeftCorner.X + (i * squareWidth), (int)UpperLeftCorner.Y,
                    (int)UpperLeftCorner.X + (i * squareWidth), (int)UpperLeftCorner.Y + 4, gridColor, 1);
            }

            // Finds the curve whose id matches the low byte of the linked value read from the object
            // table. That curve supplies the axis color, and its limits and label are shown. If no
            // curve matches, curve 0 is used.
            for (i = 0; i < NumberOfCurves; i++)
            {
                // Curve records are 54 bytes long starting at 222: the id byte sits at 222 + 54i
                // and the color at 232 + 54i. If several curves share the id, the last one found
                // wins.
                if (objectData[222 + (i * 54)] == (byte)linkOperandValue)
                {
                    gridColor = objectData[232 + (i * 54)];
                    selectedCurve = i;
                }
            }

            // Vertical lines
            DrawingUtils.DrawLine((int)UpperLeftCorner.X, (int)UpperLeftCorner.Y, (int)UpperLeftCorner.X,
                (int)UpperLeftCorner.Y - Height, gridColor, 1);
            // Same integer step for the vertical axis, with 4-pixel ticks to the left of it,
            // stepping upward from the baseline.
            int squareHeight = Height / gridVerticalHeight;
            for (i = 1; i <= gridVerticalHeight; i++)
            {
                DrawingUtils.DrawLine((int)UpperLeftCorner.X, (int)UpperLeftCorner.Y - i * squareHeight,
                    (int)UpperLeftCorner.X - 4, (int)UpperLeftCorner.Y - i * squareHeight, gridColor, 1);
            }

            // The chart width divided by the point spacing at offset 195 gives the number of
            // samples that fit on screen. Example: 300 pixels at 3 pixels per point gives 100
            // samples. A spacing of zero throws. samplesPerScreen keeps this full-screen
            // count, because the samplesOnScreen value itself may be reduced later.
            samplesOnScreen = Width / objectData[195];
            var samplesPerScreen = samplesOnScreen;

            // Draw Min & Max Values
            if (stopRunOperandExists)
            {
                // Draw Min Button
                Width = System.BitConverter.ToUInt16(objectData, 62);
                // The first button record spans offsets 62 to 80: width, height, display address,
                // color, then font index, text color and text position.
                Height = System.BitConverter.ToUInt16(objectData, 64);
                DrawingUtils.GetPositionFromDisplayAddress(System.BitConverter.ToInt32(objectData, 66), out Left, out Top, ParentPageEntity.Width);
                buttonColor = objectData[70];

                if (ActiveElementOperands == en_ActiveElementOperands.Disable)
                {
                    buttonColor = ParentPageEntity.DisableModeColorAsIndex;
                }

                // The ">>" button is drawn in the disable color when maxLeft has reached maxTop.
                // Example: maxLeft 500 and maxTop 500 grey it; 499 and 500 do not.
                if (maxLeft >= maxTop)
                {
                    buttonColor = ParentPageEntity.DisableModeColorAsIndex;
                }
                DrawingUtils.DrawRectangleWithGradientEdges(
                        Left, Top, Width, Height,
                        (DrawingUtils.en_GradientPivotColors)buttonColor,
                        DrawingUtils.en_ButtonState.Unpressed);

                // gridColor is reused here as the button text color; it is reloaded from the
                // object data before the grid color is needed again.
                fontIndex = System.BitConverter.ToUInt16(objectData, 74);
                gridColor = objectData[76];

                DrawingUtils.GetPositionFromDisplayAddress(System.BitConverter.ToInt32(objectData, 80), out Left, out Top, ParentPageEntity.Width);

                ParentPageEntity.FontDrawer.DrawText(Left, Top, ">>", fontIndex, gridColor, buttonColor, FontDrawer.en_TextAlignment.None, -1, false);

                // Draw Max Button
                Width = System.BitConverter.ToUInt16(objectData, 90);
                // The second button record repeats the same layout at offsets 90 to 108.
                Height = System.BitConverter.ToUInt16(objectData, 92);
                DrawingUtils.GetPositionFromDisplayAddress(System.BitConverter.ToInt32(objectData, 94), out Left, out Top, ParentPageEntity.Width);
                buttonColor = objectData[98];

                fontIndex = System.BitConverter.ToUInt16(objectData, 102);
                gridColor = objectData[104];
                DrawingUtils.GetPositionFromDisplayAddress(System.BitConverter.ToInt32(objectData, 108), out Left, out Top, ParentPageEntity.Width);
                if (ActiveElementOperands == en_ActiveElementOperands.Disable)
                {
                    buttonColor = ParentPageEntity.DisableModeColorAsIndex;
                }

                // When fewer samples exist than fit on the screen, the "<<" button is greyed and
                // the visible count is cut to maxLeft. Example: 100 samples per screen and maxLeft
                // 40 make samplesOnScreen 40, while samplesPerScreen stays 100.
                if ((maxLeft - samplesOnScreen) <= 0)
                {
                    buttonColor = ParentPageEntity.DisableModeColorAsIndex;
                    samplesOnScreen = maxLeft;
                }

                DrawingUtils.DrawRectangleWithGradientEdges(
                        Left, Top, Width, Height,
                        (DrawingUtils.en_GradientPivotColors)buttonColor,
                        DrawingUtils.en_ButtonState.Unpressed);

                ParentPageEntity.FontDrawer.DrawText(Left, Top, "<<", fontIndex, gridColor, buttonColor, FontDrawer.en_TextAlignment.None, -1, false);
            }
            else
            {
                // Without a stop/run operand, no buttons are drawn; "Stop" or "Run" is written
                // with font 0 at the same text position used by the second button (offset 108), in
                // the color at 104.
                DrawingUtils.GetPositionFromDisplayAddress(
                    System.BitConverter.ToInt32(objectData, 108), out Left, out Top, ParentPageEntity.Width);
                gridColor = objectData[104];

                if (stopRun)
                {
                    ParentPageEntity.FontDrawer.DrawText(Left, Top, "Stop", 0, gridColor, drawingColor, FontDrawer.en_TextAlignment.None, -1, false);
                }
                else
                {
                    ParentPageEntity.FontDrawer.DrawText(Left, Top, "Run", 0, gridColor, drawingColor, FontDrawer.en_TextAlignment.None, -1, false);
                }
            }



            string stringFromTime = "";



            // The end-time label uses the reply timestamp unchanged and sits at the display
            // address from offset 186.
            long epochTime = trendBufferDateTime;
            int DisplayAddress = System.BitConverter.ToInt32(objectData, 186); ;
            gridColor = objectData[38];

            DrawingUtils.GetPositionFromDisplayAddress(DisplayAddress, out Left, out Top, ParentPageEntity.Width);

            // Timestamps below this constant are raised to it before conversion.
            if (epochTime < 3281904000L)
            {
                epochTime = 3281904000L;
            }

            // The timestamp counts seconds from 1 January 1900. TimeSpan(0, 0, s) takes an int, so
            // the value is added in pieces of at most int.MaxValue. Example: 3,000,000,000 is
            // added as 2,147,483,647 and then 852,516,353.
            DateTime epochDateTime = new DateTime(1900, 1, 1);
            while (epochTime > 0)
            {
                int secondsToAdd = (int)Math.Min(2147483647, epochTime);
                epochTime -= secondsToAdd;
                epochDateTime = epochDateTime.Add(new TimeSpan(0, 0, secondsToAdd));
            }
            // Keeps the last two digits of the year: 2023 becomes "23".
            string Year = epochDateTime.Year.ToString().PadLeft(4, '0').Substring(2, 2);
            string Month = epochDateTime.Month.ToString().PadLeft(2, '0');
            string day = epochDateTime.Day.ToString().PadLeft(2, '0');
            int hour24 = epochDateTime.Hour;
            string timeHours = epochDateTime.Hour.ToString().PadLeft(2, '0');
            string timeMinutes = epochDateTime.Minute.ToString().PadLeft(2, '0');
            string timeSeconds = epochDateTime.Second.ToString().PadLeft(2, '0');


            // The date format byte at offset 194 chooses day-first or month-first. Any other value
            // leaves stringFromTime empty, so an empty text is drawn.
            Int32 DateDisplayFormat = objectData[194];
            switch (DateDisplayFormat)
            {
                case (int)en_DateFormats.fDD_MM_YY:
                    {
                        // Date and time go on two lines, e.g. "05/03/23" then "14:07:09".
                        stringFromTime = day + "/" + Month + "/" + Year + "\r\n" + timeHours + ":" + timeMinutes + ":" + timeSeconds;
                        break;
                    }
                case (int)en_DateFormats.fMM_DD_YY:
                    {
                        stringFromTime = Month + "/" + day + "/" + Year + "\r\n" + timeHours + ":" + timeMinutes + ":" + timeSeconds;
                        break;
                    }
            }


            ParentPageEntity.FontDrawer.DrawText(Left, Top, stringFromTime, 0, gridColor, drawingColor, FontDrawer.en_TextAlignment.None, -1, false);




            // The start-time label sits at the display address from offset 174 and shows the time
            // of the oldest visible sample.
            DisplayAddress = System.BitConverter.ToInt32(objectData, 174); ;
            gridColor = objectData[38];

            DrawingUtils.GetPositionFromDisplayAddress(DisplayAddress, out Left, out Top, ParentPageEntity.Width);
            epochTime = 0;
            // The start time is the end time minus (samples − 1) intervals, with the interval
            // scaled by 0.1 to get seconds. Example: interval 10 and 100 samples give 10 × 0.1 ×
            // 99 = 99 seconds earlier. The inner else-if is reached only when maxLeft equals
            // maxTop and then uses maxTop. If maxLeft is both below samplesOnScreen and above
            // maxTop, epochTime stays 0 and the clamp below raises it to the minimum.
            if (maxLeft < samplesOnScreen)
            {
                if (maxLeft < maxTop)
                {
                    epochTime = trendBufferDateTime - (long)Math.Round((float)samplingInterval * 0.1 * ((float)samplesOnScreen - 1.0));
                }
                else if (maxLeft <= maxTop)
                {
                    epochTime = trendBufferDateTime - (long)Math.Round((float)samplingInterval * 0.1 * ((float)maxTop - 1.0));
                }
            }

            else
            {
                epochTime = trendBufferDateTime - (long)Math.Round((float)samplingInterval * 0.1 * ((float)samplesOnScreen - 1.0));
            }


            // Same lower bound as for the end time; a start time computed before it is clamped.
            if (epochTime < 3281904000L)
            {
                epochTime = 3281904000L;
            }

            // Same chunked conversion from seconds to a date as for the end time.
            epochDateTime = new DateTime(1900, 1, 1);
            while (epochTime > 0)
            {
                int secondsToAdd = (int)Math.Min(2147483647, epochTime);
                epochTime -= secondsToAdd;
                epochDateTime = epochDateTime.Add(new TimeSpan(0, 0, secondsToAdd));
            }
            Year = epochDateTime.Year.ToString().PadLeft(4, '0').Substring(2, 2);
            Month = epochDateTime.Month.ToString().PadLeft(2, '0');
            day = epochDateTime.Day.ToString().PadLeft(2, '0');
            hour24 = epochDateTime.Hour;
            timeHours = epochDateTime.Hour.ToString().PadLeft(2, '0');
            timeMinutes = epochDateTime.Minute.ToString().PadLeft(2, '0');
            timeSeconds = epochDateTime.Second.ToString().PadLeft(2, '0');




            // If the format matched neither case, stringFromTime is still empty from the first
            // switch, so this label is empty as well.
            switch (DateDisplayFormat)
            {
                case (int)en_DateFormats.fDD_MM_YY:
                    {
                        stringFromTime = day + "/" + Month + "/" + Year + "\r\n" + timeHours + ":" + timeMinutes + ":" + timeSeconds;
                        break;
                    }
                case (int)en_DateFormats.fMM_DD_YY:
                    {
                        stringFromTime = Month + "/" + day + "/" + Year + "\r\n" + timeHours + ":" + timeMinutes + ":" + timeSeconds;
                        break;
                    }
            }


            ParentPageEntity.FontDrawer.DrawText(Left, Top, stringFromTime, 0, gridColor, drawingColor, FontDrawer.en_TextAlignment.None, -1, false);





            // Draw Cycle Button
            Width = System.BitConverter.ToUInt16(objectData, 118);
            // This button record spans offsets 118 to 136, in the same layout as the buttons
            // above, and is drawn with the text "M".
            Height = System.BitConverter.ToUInt16(objectData, 120);
            DrawingUtils.GetPositionFromDisplayAddress(System.BitConverter.ToInt32(objectData, 122), out Left, out Top, ParentPageEntity.Width);
            buttonColor = objectData[126];
            if (ActiveElementOperands == en_ActiveElementOperands.Disable)
            {
                buttonColor = ParentPageEntity.DisableModeColorAsIndex;
            }
            DrawingUtils.DrawRectangleWithGradientEdges(
                    Left, Top, Width, Height,
                    (DrawingUtils.en_GradientPivotColors)buttonColor,
                    DrawingUtils.en_ButtonState.Unpressed);
            fontIndex = System.BitConverter.ToUInt16(objectData, 130);
            gridColor = objectData[132];
            DrawingUtils.GetPositionFromDisplayAddress(System.BitConverter.ToInt32(objectData, 136), out Left, out Top, ParentPageEntity.Width);

            ParentPageEntity.FontDrawer.DrawText(Left, Top, "M", fontIndex, gridColor, buttonColor, FontDrawer.en_TextAlignment.None, -1, false);




            // Draw Samples Button
            Width = System.BitConverter.ToUInt16(objectData, 144);
            // This button record spans offsets 144 to 162 and is drawn with the text "G"; like the
            // previous button, it is greyed only in Disable state.
            Height = System.BitConverter.ToUInt16(objectData, 146);
            DrawingUtils.GetPositionFromDisplayAddress(System.BitConverter.ToInt32(objectData, 148), out Left, out Top, ParentPageEntity.Width);
            buttonColor = objectData[152];
            if (ActiveElementOperands == en_ActiveElementOperands.Disable)
            {
                buttonColor = ParentPageEntity.DisableModeColorAsIndex;
            }
            DrawingUtils.DrawRectangleWithGradientEdges(
                    Left, Top, Width, Height,
                    (DrawingUtils.en_GradientPivotColors)buttonColor,
                    DrawingUtils.en_ButtonState.Unpressed);
            fontIndex = System.BitConverter.ToUInt16(objectData, 156);
            gridColor = objectData[158];
            DrawingUtils.GetPositionFromDisplayAddress(System.BitConverter.ToInt32(objectData, 162), out Left, out Top, ParentPageEntity.Width);

            ParentPageEntity.FontDrawer.DrawText(Left, Top, "G", fontIndex, gridColor, buttonColor, FontDrawer.en_TextAlignment.None, -1, false);






            // Decimal count and color come from the selected curve's record, 223 + 54i and 232 +
            // 54i.
            int numberOfDecimalDigits = objectData[223 + selectedCurve * 54];
            gridColor = objectData[232 + selectedCurve * 54];

            // The lower-limit label is placed at the display address from offset 200.
            DrawingUtils.GetPositionFromDisplayAddress(
                System.BitConverter.ToInt32(objectData, 200), out Left, out Top, ParentPageEntity.Width);

            // The selected curve's 8-byte operand record for the lower limit starts at 234 + 54i.
            // When its first byte is 37, the limit is read from the PLC and the first returned
            // value is converted to a 16-bit integer; otherwise the minimum from the status reply
            // is used.
            Array.Copy(objectData, 234 + selectedCurve * 54, operandStruct, 0, operandStruct.Length);
            if (operandStruct[0] == 37)
            {
                limitValue = Convert.ToInt16(
                    Utils.GetOperandStructValue(operandStruct, ParentPageEntity.Plc).Values[0]);
            }
            else
            {
                limitValue = curveMin[selectedCurve];
            }

            // The short is widened to int before Math.Abs, so -32768 gives 32768 instead of
            // overflowing.
            fontString = Math.Abs((int)limitValue).ToString();
            // The magnitude is padded with zeros to at least the number of decimals, and the
            // decimal point is placed before the last numberOfDecimalDigits characters. Example: 5
            // with 2 decimals becomes "0.05". The sign is put in front afterwards.
            fontString = fontString.PadLeft(numberOfDecimalDigits, '0');
            var tempFontString =
                fontString.Substring(0, fontString.Length - numberOfDecimalDigits);
            // With no digits left of the point, a leading "0" is supplied. With 0 decimals the
            // whole number stays and neither a point nor a fraction is added: 1234 with 2 decimals
            // gives "12.34", with 0 gives "1234".
            if (tempFontString == "")
                tempFontString = "0";

            if (numberOfDecimalDigits > 0)
                tempFontString += ".";
            tempFontString += fontString.Substring(fontString.Length - numberOfDecimalDigits,
                numberOfDecimalDigits);
            fontString = tempFontString;

            // Zero counts as positive and gets "+".
            if (limitValue >= 0)
                fontString = ("+" + fontString);
            else
                fontString = ("-" + fontString);

            // Texts shorter than five characters are filled on the left with character code 1;
            // longer texts stay as they are. Example: "+5" gets three fill characters.
            fontString = fontString.PadLeft(5, (char)1); // Padding is needed only in systems with digits up to 4

            ParentPageEntity.FontDrawer.DrawText(Left, Top, fontString, 0, gridColor, drawingColor, FontDrawer.en_TextAlignment.None, -1, false);


            // The upper-limit label uses the position at offset 212 and the operand record at 244
            // + 54i, falling back to the curve maximum from the reply.
            DrawingUtils.GetPositionFromDisplayAddress(
                System.BitConverter.ToInt32(objectData, 212), out Left, out Top, ParentPageEntity.Width);

            Array.Copy(objectData, 244 + selectedCurve * 54, operandStruct, 0, operandStruct.Length);
            if (operandStruct[0] == 37)
            {
                limitValue = Convert.ToInt16(
                    Utils.GetOperandStructValue(operandStruct, ParentPageEntity.Plc).Values[0]);
            }
            else
            {
                limitValue = curveMax[selectedCurve];
            }

            // Same number formatting as for the lower limit: magnitude, zero padding, decimal
            // point.
            fontString = Math.Abs((int)limitValue).ToString();
            fontString = fontString.PadLeft(numberOfDecimalDigits, '0');
            tempFontString =
                fontString.Substring(0, fontString.Length - numberOfDecimalDigits);
            if (tempFontString == "")
                tempFontString = "0";

            if (numberOfDecimalDigits > 0)
                tempFontString += ".";
            tempFontString += fontString.Substring(fontString.Length - numberOfDecimalDigits,
                numberOfDecimalDigits);
            fontString = tempFontString;

            // As for the lower limit, the sign is put in front of the magnitude.
            if (limitValue >= 0)
                fontString = ("+" + fontString);
            else
                fontString = ("-" + fontString);

            // Same five-character fill as for the lower limit.
            fontString = fontString.PadLeft(5, (char)1); // Padding is needed only in systems with digits up to 4

            ParentPageEntity.FontDrawer.DrawText(
            Left, Top, fontString, 0, gridColor, drawingColor, FontDrawer.en_TextAlignment.None, -1, false);




            // Color Selection Buttons
            DrawingUtils.GetPositionFromDisplayAddress(
                System.BitConverter.ToInt32(objectData, 54), out Left, out Top, ParentPageEntity.Width);
            // The label is shifted right by the selected curve's offset byte at 275 + 54i.
            Left = Left + objectData[275 + (selectedCurve * 54)];



            // The label source byte at 254 + 54i selects where the text comes from: 0 is an inline
            // 18-byte string at 256 + 54i, 1 is a storage address at that same offset, and 2 is an
            // operand record at 258 + 54i whose value gives the storage address. Any other value
            // draws no label.
            byte labelSource = objectData[254 + (selectedCurve * 54)];
            switch (labelSource)//what type of display
            {
                case 0://string
                    byte[] stringBytes = new byte[18];
                    Array.Copy(objectData, 256 + (selectedCurve * 54), stringBytes, 0, stringBytes.Length);
                    // The string is cut at the first NUL, so unused trailing bytes of the field
                    // are not drawn.
                    fontString = FontDrawer.GetStringFromBytes(stringBytes);
                    int nullTerminator = fontString.IndexOf('\0');
                    if (nullTerminator >= 0)
                        fontString = fontString.Substring(0, nullTerminator);
                    ParentPageEntity.FontDrawer.DrawText(Left, Top, fontString, 0, gridColor, drawingColor, FontDrawer.en_TextAlignment.None, -1, false);
                    break;
                case 1://string storage
                    ushort addr = System.BitConverter.ToUInt16(objectData, 256 + (selectedCurve * 54));
                    Utils.ReadStorageStringParamsFromPlc(addr, out fontString, out fontIndex, ParentPageEntity.Plc);
                    // Storage strings are limited to 18 characters, matching the inline field
                    // size.
                    if (fontString.Length > 18)
                        fontString = fontString.Substring(0, 18);
                    // Centers the text in the chart width: a 300-pixel chart and a 100-pixel text
                    // add (300 − 100) / 2 = 100 to Left. Inline strings (case 0) are not centered.
                    var length = originalWidth - ParentPageEntity.FontDrawer.CalculateLineLength(fontString, fontIndex);
                    var buttonX = Left + length / 2;
                    ParentPageEntity.FontDrawer.DrawText(buttonX, Top, fontString, fontIndex, gridColor, drawingColor, FontDrawer.en_TextAlignment.None, -1, false);
                    break;
                case 2://indirect
                    Array.Copy(objectData, 258 + (selectedCurve * 54), operandStruct, 0, operandStruct.Length);
                    // The operand's value, converted to a 16-bit integer, is used as the storage
                    // address; the text and its font index are then read as in case 1.
                    Utils.ReadStorageStringParamsFromPlc(Convert.ToInt16(Utils.GetOperandStructValue(operandStruct, ParentPageEntity.Plc).Values[0]), out fontString, out fontIndex, ParentPageEntity.Plc);
                    if (fontString.Length > 18)
                        fontString = fontString.Substring(0, 18);
                    length = originalWidth - ParentPageEntity.FontDrawer.CalculateLineLength(fontString, fontIndex);
                     buttonX = Left + length / 2;
                    ParentPageEntity.FontDrawer.DrawText(buttonX, Top, fontString, fontIndex, gridColor, drawingColor, FontDrawer.en_TextAlignment.None, -1, false);
                    break;


            }











            #region curve graph                     ................................... curve graph            ...........................................................            curve graph






            // The first draw of this guid for this trend creates its TrendHmiData with
            // FifoOutIndex -1, meaning nothing read yet, and curve storage sized from the current
            // samplesOnScreen. Later calls reuse the stored object and its indexes.
            if (!ParentPageEntity.TrendsData[trendIndexInList].TrendHmiDataList.ContainsKey(HmiElementGuid))
            {
                TrendHmiData newTrendHmiData = new TrendHmiData();
                newTrendHmiData.FifoOutIndex = -1;
                newTrendHmiData.Guid = HmiElementGuid;
                newTrendHmiData.ResetCurveData(NumberOfCurves, samplesOnScreen);
                ParentPageEntity.TrendsData[trendIndexInList].TrendHmiDataList.Add(HmiElementGuid, newTrendHmiData);
            }



            TrendHmiData trendHmiData = ParentPageEntity.TrendsData[trendIndexInList].TrendHmiDataList[HmiElementGuid];

            // SetMaximum receives the upper-limit operand or curveMax, and SetMinimum receives the
            // lower one or curveMin. drawCurves scales using these stored values as given. In the
            // non-37 branch, the operand is still read but its result is not used.
            for (i = 0; i < NumberOfCurves; i++)
            {
                // Each curve's color is taken from byte 232 of its record, so drawCurves paints
                // the curve in the same color as its axis.
                trendHmiData.SetColor(i, objectData[232 + i * 54]);

                Array.Copy(objectData, 244 + (i * 54), operandStruct, 0, operandStruct.Length);
                if (operandStruct[0] == 37)
                {
                    limitValue = Convert.ToInt16(Utils.GetOperandStructValue(operandStruct, ParentPageEntity.Plc).Values[0]);
                }
                else
                {
                    Utils.GetOperandStructValue(operandStruct, ParentPageEntity.Plc);
                    limitValue = curveMax[i];
                }
                trendHmiData.SetMaximum(i, limitValue);

                Array.Copy(objectData, 234 + i * 54, operandStruct, 0, operandStruct.Length);
                if (operandStruct[0] == 37)
                {
                    limitValue = Convert.ToInt16(Utils.GetOperandStructValue(operandStruct, ParentPageEntity.Plc).Values[0]);
                }
                else
                {
                    Utils.GetOperandStructValue(operandStruct, ParentPageEntity.Plc);
                    limitValue = curveMin[i];
                }
                trendHmiData.SetMinimum(i, limitValue);
            }
            for (i = 0; i < NumberOfCurves; i++)
            {
                // If byte 224 of a record is zero, the curve is always drawn. Otherwise its id
                // byte picks a bit of Word0Bits at id − 1, and a set bit hides the curve. Example:
                // id 3 tests bit 2.
                byte validationByte = objectData[222 + i * 54];
                if (objectData[224 + i * 54] == 0)
                {
                    trendHmiData.SetDraw(i, true);
                }
                else
                {
                    if (Word0Bits[validationByte - 1] == 0)
                        trendHmiData.SetDraw(i, true);
                    else
                        trendHmiData.SetDraw(i, false);
                }
            }

            // When there is no stop/run operand and the trend was stopped last pass but runs now,
            // the stored curves are cleared to a full screen's worth so the restarted trend does
            // not join old samples.
            if (!stopRunOperandExists && trendHmiData.StopOnPreviousCycle && !stopRun)
            {
                trendHmiData.SoftResetCurvesData(samplesPerScreen);
            }




            // Each entry describes one PLC memory block (address and length); MultiMemoryRead
            // fills each entry's ResultBuffer.
            List<Utils.MultiReadStruct> structs = new List<Utils.MultiReadStruct>();


            // Without a stop/run operand, samples are read from the live buffers at
            // BufferAddresses. With one, they are read from the history area further down. Either
            // way, FifoOutIndex is set to maxLeft at the end, so the next pass reads only what was
            // added since.
            if (!stopRunOperandExists)
            {
                // Samples are 2 bytes each, so every address offset and length below is a sample
                // count times 2.
                if (maxLeft < samplesOnScreen)
                {
                    if (maxLeft < maxTop)
                    {
                        // Coming back from history mode clears the index and the curves once, so
                        // history and live samples are not mixed on screen.
                        if (trendHmiData.HistoryOnPreviousCycle == true)
                        {
                            trendHmiData.FifoOutIndex = -1;
                            trendHmiData.SoftResetCurvesData(samplesPerScreen);
                            trendHmiData.HistoryOnPreviousCycle = false;
                        }

                        // Example: FifoOutIndex 90 and maxLeft 95 give 5 new samples. The count is
                        // capped at one screen, and a first read (index -1) asks for a full
                        // screen.
                        samplesToRead = maxLeft - trendHmiData.FifoOutIndex; // number of samples to draw from history table
                        if (samplesToRead > samplesOnScreen)
                        {
                            samplesToRead = samplesOnScreen;
                        }
                        if (trendHmiData.FifoOutIndex == -1)
                        {
                            samplesToRead = samplesPerScreen;
                        }

                        // draw curves +
                        if (samplesToRead > 0)
                        {
                            // Reads one block per curve that ends at maxLeft. Example: base 1000,
                            // maxLeft 95 and 5 samples give address 1000 + 90 × 2 = 1180 and 10
                            // bytes.
                            if (trendHmiData.FifoOutIndex > -1)
                            {
                                structs.Clear();

                                for (i = 0; i < NumberOfCurves; i++)
                                {
                                    Utils.MultiReadStruct structure = new Utils.MultiReadStruct();
                                    structure.Address = ParentPageEntity.TrendsData[trendIndexInList].BufferAddresses[i] + ((maxLeft - samplesToRead) * 2);

                                    structure.Length = Convert.ToUInt16(samplesToRead * 2);

                                    structs.Add(structure);
                                }
                            }
                            else
                            {

                                // On a first read, the buffer is treated as a ring: the older part
                                // comes from its end, the newer part from its start. Example: 1000
                                // history samples, 100 to read and maxLeft 30 read 70 samples from
                                // sample 930, then 30 from sample 0.
                                structs.Clear();
                                for (i = 0; i < NumberOfCurves; i++)
                                {
                                    Utils.MultiReadStruct structure = new Utils.MultiReadStruct();
                                    structure.Address = ParentPageEntity.TrendsData[trendIndexInList].BufferAddresses[i] +
                                                                 (ParentPageEntity.TrendsData[trendIndexInList].NumberOfHistorySamples - (samplesToRead - maxLeft)) * 2;
                                    structure.Length = (ushort)((samplesToRead - maxLeft) * 2);
                                    structs.Add(structure);

                                    structure = new Utils.MultiReadStruct();
                                    structure.Address = ParentPageEntity.TrendsData[trendIndexInList].BufferAddresses[i];
                                    structure.Length = (ushort)(maxLeft * 2);
                                    structs.Add(structure);


                                }

                            }

                            // All blocks are read in one call, sized by the page's PlcBufferSize.
                            Utils.MultiMemoryRead(ref structs, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);
                            // Results are joined in list order, so the data holds curve 0's
                            // samples, then curve 1's, and so on. In the ring case, each curve's
                            // two blocks are adjacent, keeping its samples in time order.
                            var curveData = new List<byte>();
                            for (i = 0; i < structs.Count; i++)
                            {
                                curveData.AddRange(structs[i].ResultBuffer);
                            }


                            if ((samplesOnScreen < samplesPerScreen))
                            {
                                trendHmiData.SetCurveData(curveData.ToArray(), samplesToRead, true);
                            }
                            else
                            {
                                trendHmiData.SetCurveData(curveData.ToArray(), samplesToRead, false);
                            }

                        }
                        else if (samplesToRead < 0)
                        {
                            structs.Clear();
                            for (i = 0; i < NumberOfCurves; i++)
                            {
                                Utils.MultiReadStruct structure = new Utils.MultiReadStruct();
                                structure.Address = ParentPageEntity.TrendsData[trendIndexInList].BufferAddresses[i] +
                                                             (ParentPageEntity.TrendsData[trendIndexInList].NumberOfHistorySamples - (samplesOnScreen - maxLeft)) * 2;
                                structure.Length = (ushort)((samplesOnScreen - maxLeft) * 2);
                                structs.Add(structure);

                                structure = new Utils.MultiReadStruct();
                                structure.Address = ParentPageEntity.TrendsData[trendIndexInList].BufferAddresses[i];
                                structure.Length = (ushort)(maxLeft * 2);
                                structs.Add(structure);
                            }
                            Utils.MultiMemoryRead(ref structs, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);
                            var curveData = new List<byte>();
                            for (i = 0; i < structs.Count; i++)
                            {
                                curveData.AddRange(structs[i].ResultBuffer);
                            }
                            if ((samplesOnScreen < samplesPerScreen))
                            {
                                trendHmiData.SetCurveData(curveData.ToArray(), samplesOnScreen, true);
                            }
                            else
                            {
                                trendHmiData.SetCurveData(curveData.ToArray(), samplesOnScreen, false);
                            }
                        }
                    }

                    else if (maxLeft <= maxTop)
                    {
                        // Reached only when maxLeft equals maxTop. The screen shows exactly
                        // maxLeft samples, and all reads start at or after the buffer start, so
                        // there is no wrap read.
                        samplesOnScreen = maxLeft;
                        if (trendHmiData.HistoryOnPreviousCycle == true)
                        {
                            trendHmiData.FifoOutIndex = -1;
                            trendHmiData.SoftResetCurvesData(samplesPerScreen);
                            trendHmiData.HistoryOnPreviousCycle = false;
                        }

                        samplesToRead = maxLeft - trendHmiData.FifoOutIndex; // number of samples to draw from history table
                        if (samplesToRead > samplesOnScreen)
                        {
                            samplesToRead = samplesOnScreen;
                        }
                        if (trendHmiData.FifoOutIndex == -1)
                        {
                            samplesToRead = samplesOnScreen;
                        }

                        // draw curves +
                        if (samplesToRead > 0)
                        {
                            structs.Clear();
                            for (i = 0; i < NumberOfCurves; i++)
                            {
                                Utils.MultiReadStruct structure = new Utils.MultiReadStruct();
                                structure.Address = ParentPageEntity.TrendsData[trendIndexInList].BufferAddresses[
                                                i] + ((maxLeft - samplesToRead) * 2);
                                structure.Length = Convert.ToUInt16(samplesToRead * 2);
                                structs.Add(structure);

                            }
                            Utils.MultiMemoryRead(ref structs, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);
                            var curveData = new List<byte>();
                            for (i = 0; i < structs.Count; i++)
                            {
                                curveData.AddRange(structs[i].ResultBuffer);
                            }
                            // Unlike the other branches, the flag passed to SetCurveData also
                            // requires fewer visible samples than maxTop.
                            if ((samplesOnScreen < samplesPerScreen) && (samplesOnScreen < maxTop))
                            {
                                trendHmiData.SetCurveData(curveData.ToArray(), samplesToRead, true);
                            }
                            else
                            {
                                trendHmiData.SetCurveData(curveData.ToArray(), samplesToRead, false);
                            }

                        }
                        else if (samplesToRead < 0)
                        {
                            //this shouldn't happen
                            structs.Clear();
                            // samplesOnScreen equals maxLeft here, so this block starts at the
                            // curve's buffer base and spans all maxLeft samples.
                            for (i = 0; i < NumberOfCurves; i++)
                            {
                                Utils.MultiReadStruct structure = new Utils.MultiReadStruct();
                                structure.Address = ParentPageEntity.TrendsData[trendIndexInList].BufferAddresses[
                    i] + ((maxLeft - samplesOnScreen) * 2);
                                structure.Length = Convert.ToUInt16(samplesOnScreen * 2);
                                structs.Add(structure);
                            }
                            Utils.MultiMemoryRead(ref structs, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);
                            var curveData = new List<byte>();
                            for (i = 0; i < structs.Count; i++)
                            {
                                curveData.AddRange(structs[i].ResultBuffer);
                            }
                            if (samplesOnScreen < maxTop && samplesOnScreen < samplesPerScreen)
                            {
                                trendHmiData.SetCurveData(curveData.ToArray(), samplesOnScreen, true);
                            }
                            else
                            {
                                trendHmiData.SetCurveData(curveData.ToArray(), samplesOnScreen, false);
                            }
                        }
                    }
                }
                else // (maxLeft >= samplesOnScreen)
                {
                    // set mode of trends presentation to FIFO
                    if (trendHmiData.HistoryOnPreviousCycle == true)
                    {
                        trendHmiData.FifoOutIndex = -1;
                        trendHmiData.SoftResetCurvesData(samplesPerScreen);
                        trendHmiData.HistoryOnPreviousCycle = false;
                    }

                    // Once at least a full screen exists, reads never wrap: the block ending at
                    // maxLeft always starts at or after the buffer base.
                    samplesToRead = maxLeft - trendHmiData.FifoOutIndex; // number of samples to draw from history table
                    if (samplesToRead > samplesOnScreen)
                    {
                        samplesToRead = samplesOnScreen;
                    }
                    if (trendHmiData.FifoOutIndex == -1)
                    {
                        samplesToRead = samplesPerScreen;
                    }

                    // draw curves +
                    if (samplesToRead > 0)
                    {
                        structs.Clear();
                        for (i = 0; i < NumberOfCurves; i++)
                        {
                            Utils.MultiReadStruct structure = new Utils.MultiReadStruct();

                            structure.Address = ParentPageEntity.TrendsData[trendIndexInList].BufferAddresses[i] + ((maxLeft - samplesToRead) * 2);
                            structure.Length = Convert.ToUInt16(samplesToRead * 2);

                            structs.Add(structure);
                        }
                        Utils.MultiMemoryRead(ref structs, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);
                        var curveData = new List<byte>();
                        for (i = 0; i < structs.Count; i++)
                        {
                            curveData.AddRange(structs[i].ResultBuffer);
                        }
                        if ((samplesOnScreen < samplesPerScreen))
                        {
                            trendHmiData.SetCurveData(curveData.ToArray(), samplesToRead, true);
                        }
                        else
                        {
                            trendHmiData.SetCurveData(curveData.ToArray(), samplesToRead, false);
                        }

                    }
                    else if (samplesToRead < 0)
                    {
                        // After the index runs ahead of maxLeft, the last full screen ending at
                        // maxLeft is reread.
                        structs.Clear();
                        for (i = 0; i < NumberOfCurves; i++)
                        {
                            Utils.MultiReadStruct structure = new Utils.MultiReadStruct();
                            structure.Address = ParentPageEntity.TrendsData[trendIndexInList].BufferAddresses[i] + ((maxLeft - samplesOnScreen) * 2);
                            structure.Length = Convert.ToUInt16(samplesOnScreen * 2);
                            structs.Add(structure);
                        }
                        Utils.MultiMemoryRead(ref structs, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);
                        var curveData = new List<byte>();
                        for (i = 0; i < structs.Count; i++)
                        {
                            curveData.AddRange(structs[i].ResultBuffer);
                        }
                        if ((samplesOnScreen < samplesPerScreen))
                        {
                            trendHmiData.SetCurveData(curveData.ToArray(), samplesOnScreen, true);
                        }
                        else
                        {
                            trendHmiData.SetCurveData(curveData.ToArray(), samplesOnScreen, false);
                        }
                    }
                }





                // Stores the current write position so the next pass computes its new-sample count
                // from here.
                trendHmiData.FifoOutIndex = maxLeft;

            }
            else //(stopRunOperandExists)
            {
                // set mode of trends presentation to Fill up + HISTORY
                if (trendHmiData.HistoryOnPreviousCycle == false)
                {
                    // Entering history mode clears the index and curves once and sets the flag, so
                    // the live branch clears again when the operand goes away.
                    trendHmiData.FifoOutIndex = -1;
                    trendHmiData.SoftResetCurvesData(samplesPerScreen);
                    trendHmiData.HistoryOnPreviousCycle = true;
                }

                // draw curves after FifoOutIndex & before maxLeft
                if (maxLeft >= samplesOnScreen)
                {
                    if (trendHmiData.FifoOutIndex == -1)
                    {
                        samplesToRead = samplesPerScreen;
                    }
                    // Same delta-from-last-index count as in live mode, capped at one screen. When
                    // maxLeft is below samplesOnScreen, this block is skipped and nothing is read,
                    // but the index is still updated below.
                    samplesToRead = maxLeft - trendHmiData.FifoOutIndex; // number of samples to draw from history table
                    if (samplesToRead > samplesOnScreen)
                    {
                        samplesToRead = samplesOnScreen;
                    }
                    if (samplesToRead > 0)
                    {
                        structs.Clear();
                        for (i = 0; i < NumberOfCurves; i++)
                        {
                            Utils.MultiReadStruct structure = new Utils.MultiReadStruct();

                            // Moves the live buffer address into the history area at the same
                            // relative offset. Example: history area 5000, live area 1000 and
                            // curve buffer 1200 give 5200, plus the sample offset.
                            structure.Address = ParentPageEntity.TrendsHistoryAddress + ParentPageEntity.TrendsData[trendIndexInList].BufferAddresses[i] + ((maxLeft - samplesToRead) * 2) - ParentPageEntity.TrendsBufferAddress;
                            structure.Length = Convert.ToUInt16(samplesToRead * 2);

                            structs.Add(structure);
                        }
                        Utils.MultiMemoryRead(ref structs, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);
                        var curveData = new List<byte>();
                        for (i = 0; i < structs.Count; i++)
                        {
                            curveData.AddRange(structs[i].ResultBuffer);
                        }
                        if ((samplesOnScreen < samplesPerScreen))
                        {
                            trendHmiData.SetCurveData(curveData.ToArray(), samplesToRead, true);
                        }
                        else
                        {
                            trendHmiData.SetCurveData(curveData.ToArray(), samplesToRead, false);
                        }
                    }
                    else if (samplesToRead < 0)
                    {
                        // A negative count rereads the last full screen ending at maxLeft, using
                        // the same history address translation.
                        structs.Clear();
                        for (i = 0; i < NumberOfCurves; i++)
                        {
                            Utils.MultiReadStruct structure = new Utils.MultiReadStruct();
                            structure.Address = ParentPageEntity.TrendsHistoryAddress + ParentPageEntity.TrendsData[trendIndexInList].BufferAddresses[i] + ((maxLeft - samplesOnScreen) * 2) - ParentPageEntity.TrendsBufferAddress;
                            structure.Length = Convert.ToUInt16(samplesOnScreen * 2);
                            structs.Add(structure);
                        }
                        Utils.MultiMemoryRead(ref structs, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);
                        var curveData = new List<byte>();
                        for (i = 0; i < structs.Count; i++)
                        {
                            curveData.AddRange(structs[i].ResultBuffer);
                        }
                        if ((samplesOnScreen < samplesPerScreen))
                        {
                            trendHmiData.SetCurveData(curveData.ToArray(), samplesOnScreen, true);
                        }
                        else
                        {
                            trendHmiData.SetCurveData(curveData.ToArray(), samplesOnScreen, false);
                        }
                    }
                }
                // The index is updated even when nothing was read, so the next delta starts from
                // the current maxLeft.
                trendHmiData.FifoOutIndex = maxLeft;

            }


            // Grid lines use the color byte at object data offset 48.
            gridColor = objectData[48];
            // Horizontal grid lines are drawn only when the reply's click flag is set. The loop
            // runs from 0 to the division count, so it also redraws the baseline. Example: height
            // 200 and 4 divisions give lines at 0, 50, 100, 150 and 200 pixels above the baseline.
            if (clickEnabled)
            {
                squareHeight = chartHeight / gridVerticalHeight;
                for (i = 0; i <= gridVerticalHeight; i++)
                {
                    DrawingUtils.DrawLine((int)UpperLeftCorner.X, (int)UpperLeftCorner.Y - i * squareHeight,
                        (int)UpperLeftCorner.X + chartWidth, (int)UpperLeftCorner.Y - i * squareHeight, gridColor, 1);
                }
            }

            // Curves are drawn last so they sit on top of the grid; point spacing comes from
            // offset 195.
            drawCurves(trendIndexInList, UpperLeftCorner.X, UpperLeftCorner.Y - chartHeight, chartWidth,
                chartHeight, drawLinesBetweenPoints, objectData[195]);

            // Saved after all reads so the next pass can tell a stop-to-run change in its reset
            // check.
            trendHmiData.StopOnPreviousCycle = stopRun;
            #endregion curve graph
        }

        /// <summary>
        /// Plots each curve in the stored TrendHmiData, which redraw creates beforehand, relative
        /// to the chart's top-left corner. Without lines, each sample becomes a pixel. With lines,
        /// each sample is joined to the previous one, and segments crossing the top or bottom edge
        /// are cut at the edge by linear interpolation.
        /// </summary>
        private void drawCurves(int trendIndex, double left, double top, int width, int height,
            bool drawLinesBetweenPoints, int distanceBetweenPoints)
        {
            TrendHmiData trendHmiData = ParentPageEntity.TrendsData[trendIndex].TrendHmiDataList[HmiElementGuid];
            // lastY starts each curve at -32768 to mark "no previous point". lastValue carries the
            // previous sample so that a segment touching a flat-range sample is not drawn.
            int lastX = 0;
            int lastY = 0;
            int lastValue = 0;

            for (int curveIndex = 0; curveIndex < trendHmiData.GetNumOfCurves(); curveIndex++)
            {
                if (trendHmiData.GetDraw(curveIndex))
                {
                    var drawCol = trendHmiData.GetColor(curveIndex);

                    lastX = 0;
                    lastY = -32768;
                    short min = trendHmiData.GetMinimum(curveIndex);
                    short max = trendHmiData.GetMaximum(curveIndex);

                    // draw points of curve
                    for (int pointIndex = 0; pointIndex < trendHmiData.GetNumOfSamplesInCurve(curveIndex); pointIndex++)
                    {
                        int value = trendHmiData.GetCurveData(curveIndex, pointIndex);
                        if (!drawLinesBetweenPoints)
                        {
                            // A curve whose maximum equals its minimum has no range to scale over
                            // and is skipped in pixel mode.
                            if (max == min)
                                continue;
                            Xamarin.Forms.Point point = new Xamarin.Forms.Point();
                            // Example: spacing 3 puts sample 10 at X = 30.
                            point.X = distanceBetweenPoints * pointIndex;
                            // Example: with height 100, min 0, max 200 and value 50, Y = 99 -
                            // (99 * 50) / 200 = 75. The minimum maps to row 99 and the maximum
                            // to row 0.
                            point.Y = height - 1 - ((height - 1) * (value - min)) / (max - min);
                            // Sample 0 is moved to X = 1 so it is not drawn on the vertical axis
                            // line.
                            if (point.X == 0)
                                point.X = 1;

                            // Pixels scaled outside 0 to height, from values outside the curve
                            // limits, are not drawn.
                            if ((point.Y <= height) && (point.Y >= 0))
                                DrawingUtils.DrawPixel((int)(point.X + left),
                                                            (int)(point.Y + top), drawCol);
                        }
                        else
                        {
                            Xamarin.Forms.Point point1 = new Xamarin.Forms.Point();
                            Xamarin.Forms.Point point2 = new Xamarin.Forms.Point();

                            // The segment runs from the previous sample's unclipped position to
                            // the current one.
                            point1.X = lastX;
                            point1.Y = lastY;
                            point2.X = distanceBetweenPoints * pointIndex;
                            // Line mode scales over the full height: the minimum maps to height
                            // and the maximum to 0. The integer division truncates: height 100,
                            // min 0, max 200 and value 33 give 100 − 3300 / 200 = 100 − 16 = 84.
                            if (max != min)
                                point2.Y = height - ((height * (value - min)) / (max - min));
                            else
                                value = -32768;

                            if (point2.X == 0)
                                point2.X = 1;

                            //	***************************************************************************	clipping
                            bool clip2 = (point2.Y > height) || (point2.Y < 0);
                            bool clip1 = (point1.Y > height) || (point1.Y < 0);
                            // Both ends beyond the same edge means the segment never enters the
                            // chart and is dropped completely.
                            bool clipWhole = (clip2 && clip1 && ((lastY > height && point2.Y > height) || (point2.Y < 0 && lastY < 0)));

                            // The unclipped end is kept as the next segment's start, so clipping
                            // one segment does not bend the next.
                            lastX = (int)point2.X;
                            lastY = (int)point2.Y;

                            // The first sample of a curve has no predecessor (Y is the sentinel)
                            // and draws nothing.
                            if (!clipWhole && point1.Y != (-32768))
                            {
                                // Both ends lie outside, on opposite edges, so both are replaced
                                // by the edge crossings. Example: height 100, spacing 3, point1
                                // (30, −20), point2 (33, 130): p1 = (33 − 3 × 30/150, 100) =
                                // (32.4, 100), and p2 = (33 − 3 × 130/150, 0) = (30.4, 0).
                                if (clip2 && clip1)
                                {
                                    Xamarin.Forms.Point p1 = new Xamarin.Forms.Point();
                                    Xamarin.Forms.Point p2 = new Xamarin.Forms.Point();
                                    p1.Y = ((point2.Y > height) ? height : 0);
                                    p1.X = point2.X - (distanceBetweenPoints * ((p1.Y - point2.Y) / (point1.Y - point2.Y)));

                                    p2.Y = ((point1.Y > height) ? height : 0);
                                    p2.X = point1.X + distanceBetweenPoints - (distanceBetweenPoints * ((p2.Y - point2.Y) / (point1.Y - point2.Y)));
                                    //	Now I have 2 new point p1,p2. One is close to point1 and the the other is close to point2
                                    point2 = p1;
                                    point1 = p2;
                                }
                                else if (clip2)
                                {
                                    // Only the new end lies outside, so it is moved back along the
                                    // segment to the edge it crosses.
                                    Xamarin.Forms.Point p1 = new Xamarin.Forms.Point();
                                    p1.Y = ((point2.Y > height) ? height : 0);
                                    p1.X = point2.X - (distanceBetweenPoints * ((p1.Y - point2.Y) / (point1.Y - point2.Y)));
                                    //	Now I have 2 new point p1,p2. One is close to point1 and the the other is close to point2
                                    point2 = p1;
                                }
                                else if (clip1)
                                {
                                    // Only the previous end lies outside, so it is moved forward
                                    // along the segment to the edge it crosses.
                                    Xamarin.Forms.Point p1 = new Xamarin.Forms.Point();
                                    p1.Y = ((point1.Y > height) ? height : 0);
                                    p1.X = point1.X + (distanceBetweenPoints - (distanceBetweenPoints * ((p1.Y - point2.Y) / (point1.Y - point2.Y))));
                                    point1 = p1;
                                }
                                // A segment is drawn only when neither of its samples came from a
                                // flat-range curve.
                                if ((lastValue != (-32768)) && value != (-32768) && (point1.Y != (-32768)))
                                    DrawingUtils.DrawLine(
                                        point1.X + left, point1.Y + top,
                                        point2.X + left, point2.Y + top, drawCol, 1);
                            }
                            // Stored after drawing, so the next segment's check sees this sample's
                            // value.
                            lastValue = value;
                        }
                    }
                }
            }
        }


    }
}
