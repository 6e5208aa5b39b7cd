/*
 * Draws a list-of-text element that shows one text entry selected by the linked operand value.
 * redraw reads the outer rectangle, colours, appearance and hidden flag from the 90-byte object
 * table. It uses the linked value to find the entry through an offset table in the object data and
 * takes the entry's own background colour. The entry's text is decoded either as fixed captions or
 * as storage text through Utils. The active-element state can then override the colours or clear
 * the element. The background is painted unless the element is hidden, and the text is drawn last
 * with FontDrawer.
 */
using Evteria.ComDriver;
using Evteria.RemoteOperator.Entities.ColorVisionEntities;
using System;
using System.Linq;
using Xamarin.Forms;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class ListOfText : ColorVisionEntity
    {
        #region Properties

        #endregion

        #region Public methods
        public override void Draw()
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];

            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            redraw(objectTable, objectData);
        }
        #endregion

        #region Private methods
        private void redraw(byte[] objectTable, byte[] objectData)
        {
            #region Get objectTable Parameters
            int layerID = objectTable[48];
            int touchColorID = objectTable[70];
            int touchTextColorID = objectTable[74];
            int operand = objectTable[54];
            int linkMassAddress = BitConverter.ToInt16(objectTable, 16);
            bool textIsHidden = false;

            // Object table byte 6 equal to 1 marks the element as hidden. Backgrounds are then not
            // painted, Hide does not clear the area, and the flag is forwarded to every DrawText
            // call.
            if (objectTable[6] == 1)
                textIsHidden = true;

            long linkOperandValue = 0;
            // DW, SystemDW and FastDW operands are read as unsigned 32-bit and all others as
            // signed. A negative signed value fails the entry bounds check below.
            switch ((Utils.en_OperandTypes)operand)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    linkOperandValue = BitConverter.ToUInt32(objectTable, 58);
                    break;
                default:
                    linkOperandValue = BitConverter.ToInt32(objectTable, 58);
                    break;
            }

            int txtColor = -1;


            int width;
            int height;
            int objectSubType = objectTable[4];

            int positionX, positionY;
            width = BitConverter.ToUInt16(objectTable, 40);
            height = BitConverter.ToUInt16(objectTable, 42);
            int displayAddress = BitConverter.ToInt32(objectTable, 44);
            DrawingUtils.en_RectAppearance rectType = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)objectTable[51];

            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out positionX, out positionY, ParentPageEntity.Width);

            //If Touched color 
            if (TouchStatus == 1 && objectSubType == 8)//Touch event //Set touch color
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;


            int fontIndex = 0;
            DrawingUtils.en_TextType txtType = (DrawingUtils.en_TextType)objectData[2];
            byte[] textTable;
            int itemOffset;
            // The entry count is an unsigned 16-bit value at object data byte 4, and the entry
            // offset table begins at byte 6.
            int amountOfItems = BitConverter.ToUInt16(objectData, 4);
            string[] itemTextCaptions = new string[] { };
            bool validateLink = false;
            int[] itemXPosition = null;
            int[] itemYPosition = null;
            FontDrawer.en_TextAlignment textAlignment = FontDrawer.en_TextAlignment.None;
            #endregion

            int osVersion = ParentPageEntity.GetPlsOsVersion();
            // Get list item
            if (linkOperandValue > -1 && linkOperandValue < amountOfItems)
            {
                // Each entry has a 2-byte offset at object data byte 6 + 2·index, counted from the
                // position of that offset word itself. For example, a value of 1 with a stored
                // offset of 20 gives 6 + 2 + 20 = 28. The entry's background colour byte is then
                // at 36 and its text structure starts at 40.
                itemOffset = BitConverter.ToUInt16(objectData, 6 + (int)(2 * linkOperandValue));
                itemOffset = 6 + (int)(2 * linkOperandValue) + itemOffset;  // At point of loading List of text from version 2.3, 
                                                                        // 6 is missing(6 bytes blank before a Text object definition)
                itemOffset += 8;
                // The entry's background colour replaces object table byte 48, and this happens
                // before any state colour override.
                layerID = objectData[itemOffset];
                itemOffset += 4;//Remove backcolor 2 bytes and empty character 2 bytes
                textTable = new byte[objectData.Length - itemOffset];
                Array.Copy(objectData, itemOffset, textTable, 0, textTable.Length);

                // This flag is set only when the value indexes an existing entry. Otherwise the
                // background is still painted, but the method returns before drawing text.
                validateLink = true;

                // False and FixedText parse captions and positions straight from the text
                // structure. The storage types look text up with the linked value, OS version and
                // the page's Plc, and also yield an alignment. Any other type leaves the captions
                // empty.
                switch (txtType)
                {
                    case DrawingUtils.en_TextType.False:
                    case DrawingUtils.en_TextType.FixedText:
                        Utils.GetTextStructParameters(textTable, ref fontIndex, ref txtColor, out itemXPosition, out itemYPosition,
                                    out itemTextCaptions, ParentPageEntity.Width);
                        break;
                    case DrawingUtils.en_TextType.StorageIdToTextDirect:
                    case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                        bool isIndirect = false;
                        if (txtType == DrawingUtils.en_TextType.StorageIdToTextIndirect)
                            isIndirect = true;

                        Utils.GetStorageTextStructParameters(textTable, ref fontIndex, ref txtColor,
                                         out itemXPosition, out itemYPosition,
                                         out itemTextCaptions, out textAlignment,
                                         isIndirect, (int)linkOperandValue, ParentPageEntity.Width,
                                         osVersion, ParentPageEntity.Plc);

                        // If text defined to indirect(address stored at table), Coordinates are given as absolute Address
                        if (isIndirect)
                        {
                            // For indirect storage text only the first position is replaced, using
                            // the absolute display address at text structure byte 6.
                            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(textTable, 6),
                                        out itemXPosition[0], out itemYPosition[0], ParentPageEntity.Width);
                        }
                        break;
                }
            }

            // States override both the entry's background colour and the text colour. TouchColor
            // uses object table bytes 70 and 74. Hide clears the rectangle unless the element is
            // hidden, and returns before any text is drawn.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    layerID = ParentPageEntity.DisableModeColorAsIndex;
                    txtColor = ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    layerID = ParentPageEntity.MarkingViewColorAsIndex;
                    txtColor = ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    layerID = ParentPageEntity.FocusColorAsIndex;
                    txtColor = ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    layerID = touchColorID;
                    txtColor = touchTextColorID;
                    break;
                case en_ActiveElementOperands.Hide:
                    if (!textIsHidden)
                        DrawingUtils.DrawFlatRectangle(positionX, positionY, width, height,
                                        ParentPageEntity.BackColor);
                    return;
            }

            if (!textIsHidden)
            {
                if (rectType == DrawingUtils.en_RectAppearance.Gradient)
                {
                    DrawingUtils.DrawRectangleWithGradientEdges(positionX, positionY, width, height,
                              (DrawingUtils.en_GradientPivotColors)layerID,
                              buttonState);
                }
                else
                {
                    DrawingUtils.DrawFlatRectangle(positionX, positionY, width, height, layerID);
                }
            }


            if (!validateLink)
                return;

            // Fixed text draws every caption at its own position without alignment. Storage text
            // falls through and draws only the first caption. Any other type stops here with only
            // the background drawn.
            switch (txtType)
            {
                case DrawingUtils.en_TextType.False:
                case DrawingUtils.en_TextType.FixedText:
                    for (int item = 0; item < itemTextCaptions.Length; item++)
                    {
                        ParentPageEntity.FontDrawer.DrawText(
                            itemXPosition[item], itemYPosition[item],
                            itemTextCaptions[item], fontIndex, txtColor, layerID,
                            FontDrawer.en_TextAlignment.None, -1, textIsHidden);
                    }
                    return;
                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    break;
                default:
                    return;
            }

            // When the OS version is below 200200, the alignment decoded from the storage
            // structure is ignored and None is used.
            if (osVersion < 200200)
            {
                //plc version 2.0.0
                // Draw single string
                ParentPageEntity.FontDrawer.DrawText(
                    itemXPosition[0], itemYPosition[0],
                    itemTextCaptions[0], fontIndex, txtColor, layerID,
                    FontDrawer.en_TextAlignment.None, -1, textIsHidden);
            }
            else
            {
                //plc version => 2.3.0               
                ParentPageEntity.FontDrawer.DrawText(
                    itemXPosition[0], itemYPosition[0],
                    itemTextCaptions[0], fontIndex, txtColor, layerID,
                    textAlignment, -1, textIsHidden);
            }
        }

        #endregion
    }
}
