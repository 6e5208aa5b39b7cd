/*
 * Renders a timer element from its binary record. The first 90 bytes are a fixed table holding
 * colors, geometry, operand type and the raw value, and the rest holds the text settings. Draw
 * splits the record, cuts out an embedded text block when the operand type marks a text pointer,
 * and passes both parts to redraw. redraw picks colors from the element's active state, fills the
 * rectangle, then splits the raw value into time parts and draws it in one of nine formats.
 * Records shorter than 90 bytes draw nothing.
 */
using System;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class Timer : ColorVisionEntity
    {
        public override void Draw()
        {
            if (HmiElementBinaryData == null || HmiElementBinaryData.Length < 90)
                return;

            byte[] bytArr_Tab = new byte[90];
            byte[] bytArr_Data = new byte[HmiElementBinaryData.Length - 90];

            Array.Copy(HmiElementBinaryData, 0, bytArr_Tab, 0, bytArr_Tab.Length);
            Array.Copy(HmiElementBinaryData, 90, bytArr_Data, 0, bytArr_Data.Length);

            // For a text pointer, data byte 3 holds a text length, and the text plus its 16 lead
            // bytes are removed. For example, a 30-byte data block with a length of 5 keeps its
            // last 9 bytes after two zero bytes. The result is 11 bytes long, which redraw then
            // treats as too short for text.
            if (bytArr_Tab[2] == (byte)Utils.en_OperandTypes.DW_TEXTPTR)
            {
                if (bytArr_Data.Length < 4)
                    return;

                int nTextLength = bytArr_Data[3];

                if (bytArr_Data.Length < (12 + 4) + nTextLength)
                    return;

                byte[] bytArr_NewData = new byte[bytArr_Data.Length - 12 - 2 - nTextLength];

                Array.Copy(bytArr_Data, (12 + 4) + nTextLength, bytArr_NewData, 2, bytArr_NewData.Length - 2);

                bytArr_Data = bytArr_NewData;
            }

            redraw(bytArr_Tab, bytArr_Data);
        }
        void redraw(byte[] objectTable, byte[] objectData)
        {
            // The offsets are fixed positions in the 90-byte table. The raw value at offset 58 is
            // read unsigned for the DW operand types, so their full 32-bit range stays positive.
            int nColorIndex = objectTable[48];
            int nTouchColorIndex = objectTable[70];
            int nMarkingTextColorIndex = objectTable[74];

            byte typeAddr = objectTable[54];

            short shortAddr = BitConverter.ToInt16(objectTable, 16);
            Int64 nValue;

            switch ((Utils.en_OperandTypes)typeAddr)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    nValue = BitConverter.ToUInt32(objectTable, 58);
                    break;
                default:
                    nValue = BitConverter.ToInt32(objectTable, 58);
                    break;
            }

            int nTextColorIndex = TextUtils.NoColor;
            int nLeft, nTop;
            int nWidth = BitConverter.ToUInt16(objectTable, 40);
            int nHeight = BitConverter.ToUInt16(objectTable, 42);
            int nAddr = BitConverter.ToInt32(objectTable, 44);

            DrawingUtils.en_RectAppearance nRectBorderAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState nState = (DrawingUtils.en_ButtonState)objectTable[51];
            DrawingUtils.GetPositionFromDisplayAddress(nAddr, out nLeft, out nTop, ParentPageEntity.Width);

            // A press on a touch-enabled element sets the element's ActiveElementOperands to
            // TouchColor, and that value stays on the element after the draw.
            if (TouchStatus == HmiTouch.Pressed && objectTable[4] == (byte)Utils.en_OperandTypes.TOUCH)
            {
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            // Disable, Marking and Focus take both colors from the parent page. TouchColor uses
            // the table's touch color with its marking text color. Hide only clears the area with
            // the page background.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    nColorIndex = ParentPageEntity.DisableModeColorAsIndex;
                    nTextColorIndex = ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    nColorIndex = ParentPageEntity.MarkingViewColorAsIndex;
                    nTextColorIndex = ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    nColorIndex = ParentPageEntity.FocusColorAsIndex;
                    nTextColorIndex = ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    nColorIndex = nTouchColorIndex;
                    nTextColorIndex = nMarkingTextColorIndex;
                    break;
                case en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(nLeft, nTop, nWidth, nHeight, ParentPageEntity.BackColor);
                    return;
            }

            if (nRectBorderAppearance != DrawingUtils.en_RectAppearance.Gradient)
                DrawingUtils.DrawFlatRectangle(nLeft, nTop, nWidth, nHeight, nColorIndex);
            else
                DrawingUtils.DrawRectangleWithGradientEdges(nLeft, nTop, nWidth, nHeight, (DrawingUtils.en_GradientPivotColors)nColorIndex, nState);

            // The rectangle is already drawn at this point, so data shorter than 12 bytes leaves
            // an empty box with no text.
            if (objectData == null || objectData.Length < 12)
                return;

            int nFontIndex = objectData[2];

            string strValue = "";

            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 6), out nLeft, out nTop, ParentPageEntity.Width);

            byte nFormat = objectData[10],
                nWholeNumberLength = objectData[11];

            // When no state override applies, the text color comes from data byte 4.
            if (nTextColorIndex == TextUtils.NoColor)
                nTextColorIndex = objectData[4];


            // Negative values are shifted by 2^32 into unsigned form, and large values are reduced
            // by a fixed step until they fit. The modulo then keeps the count below 36,000,000
            // hundredths, so hours stay within 0 to 99.
            while (nValue < 0)
                nValue += 0x100000000;

            while (nValue > 2147483648)
                nValue -= 2145600000;

            nValue %= 36000000L;

            int nCentiSecond = 0,
                nSeconds = 0,
                nMinutes = 0,
                nHours = 0;

            // The count is split into hundredths, then seconds and minutes by 60, with the rest as
            // hours. For example, 366123 gives 23 hundredths, 1 second, 1 minute and 1 hour.
            if (nFormat != 8)
            {
                nCentiSecond = (int)(nValue % 100);
                nValue /= 100;
                nSeconds = (int)(nValue % 60);
                nValue /= 60;
                nMinutes = (int)(nValue % 60);
                nValue /= 60;
                nHours = (int)nValue;
            }

            switch (nFormat)
            {
                case 0:
                    strValue = nSeconds.ToString().PadLeft(2, '0');
                    break;
                case 1:
                    strValue = nMinutes.ToString().PadLeft(2, '0');
                    break;
                case 2:
                    strValue = nSeconds.ToString().PadLeft(2, '0') + "." + nCentiSecond.ToString().PadLeft(2, '0');
                    break;
                case 3:
                    strValue = nMinutes.ToString().PadLeft(2, '0') + "." + nSeconds.ToString().PadLeft(2, '0');
                    break;
                case 4:
                    strValue = nHours.ToString().PadLeft(2, '0') + "." + nMinutes.ToString().PadLeft(2, '0');
                    break;
                case 5:
                    strValue = nMinutes.ToString().PadLeft(2, '0') + "." + nSeconds.ToString().PadLeft(2, '0') + "." + nCentiSecond.ToString().PadLeft(2, '0');
                    break;
                case 6:
                    strValue = nHours.ToString().PadLeft(2, '0') + "." + nMinutes.ToString().PadLeft(2, '0') + "." + nSeconds.ToString().PadLeft(2, '0');
                    break;
                case 7:
                    strValue = nHours.ToString().PadLeft(2, '0') + "." + nMinutes.ToString().PadLeft(2, '0') + "." + nSeconds.ToString().PadLeft(2, '0') + "." + nCentiSecond.ToString().PadLeft(2, '0');
                    break;
                // The whole count is shown with two decimals and the integer part padded to
                // nWholeNumberLength. With a length of 3, 12345 gives "123.45", while 123456 gives
                // "1234.56", which is longer than 6 characters and becomes six asterisks.
                case 8:
                    nCentiSecond = (int)(nValue % 100);
                    nValue /= 100;

                    strValue = nValue.ToString().PadLeft(nWholeNumberLength, '0') + "." + nCentiSecond.ToString().PadLeft(2, '0');

                    if (strValue.Length > nWholeNumberLength + 3)
                        strValue = new string('*', nWholeNumberLength + 3);
                    break;
            }

            // The text is drawn at the position given by data bytes 6 to 9, over the background
            // color chosen above.
            ParentPageEntity.FontDrawer.DrawText(nLeft, nTop, strValue, nFontIndex, nTextColorIndex, nColorIndex, FontDrawer.en_TextAlignment.None, -1, false);

        }
    }
}
