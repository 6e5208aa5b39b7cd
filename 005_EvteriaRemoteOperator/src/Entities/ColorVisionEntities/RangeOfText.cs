/*
 * Draws a text element whose text and background colour depend on which configured numeric range
 * holds the link value stored in the object table. The data block lists range entries. Each entry
 * has two operand structures, whose bounds are read through the PLC, and a relative pointer to a
 * text structure. The first range whose inclusive bounds contain the link value supplies the
 * background colour and, according to the text type, either fixed text lines or a stored text. The
 * active state then overrides the colours, the frame is drawn unless the table's hide byte is set,
 * and text is drawn only when a range matched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class RangeOfText : ColorVisionEntity
    {
        #region Implementation of abstract method

        /// <summary>
        /// Splits the blob into copies of the fixed-size table and the trailing data block and
        /// passes both to redraw.
        /// </summary>
        public override void Draw()
        {

            byte[] objectTable = new byte[ObjectTableLegth];
            var objectData = new byte[HmiElementBinaryData.Length - ObjectTableLegth];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, ObjectTableLegth, objectData, 0, objectData.Length);
            redraw(objectTable, objectData);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Works in this order: table fields are read, the ranges are parsed and matched, state
        /// colours are applied, the frame is drawn and the text is drawn. The range match must come
        /// before the state switch, because the state colours have to override the range's
        /// background colour.
        /// </summary>
        void redraw(byte[] objectTable, byte[] objectData)
        {

            var backColor = (int)(objectTable[(int)en_CVObjectTableIndexes.objBackColor]);
            var textColor = (int)(objectTable[(int)en_CVObjectTableIndexes.objTextColor]);
            var touchTextColor = (int)(objectTable[(int)en_CVObjectTableIndexes.objTouchTextColor]);

            Int16 localizationTableStrNum = BitConverter.ToInt16(objectTable, 16);

            var hide = false;
            // When byte 6 of the table is 1, the frame fill and the Hide-state clearing are
            // skipped, and the same flag is passed to every DrawText call.
            if (objectTable[6] == 1)
            {
                hide = true;
            }
            Utils.en_OperandTypes linkOperandType = (Utils.en_OperandTypes)objectTable[(int)en_CVObjectTableIndexes.objLinkOperandType];
            long linkOperandValue;
            // DW, SystemDW and FastDW values are read unsigned into a long, so values above
            // Int32.MaxValue stay positive: bytes FF FF FF FF give 4294967295 rather than -1.
            // Other types are read as signed 32-bit values.
            switch (linkOperandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    linkOperandValue = BitConverter.ToUInt32(objectTable, (int)en_CVObjectTableIndexes.objLinkOperandValue);
                    break;
                default:
                    linkOperandValue = BitConverter.ToInt32(objectTable, (int)en_CVObjectTableIndexes.objLinkOperandValue);
                    break;
            }

            var objTextColor = -1;


            var objectType = objectTable[(int)en_CVObjectTableIndexes.objFirst];

            var objectWidth = BitConverter.ToUInt16(objectTable, (int)en_CVObjectTableIndexes.objWidth);
            var objectHeight = BitConverter.ToUInt16(objectTable, (int)en_CVObjectTableIndexes.objHeight);
            var position = BitConverter.ToInt32(objectTable, (int)en_CVObjectTableIndexes.objPosistion);

            var rectAppearance = (DrawingUtils.en_RectAppearance)(objectTable[(int)en_CVObjectTableIndexes.objRectAppearance]);
            var buttonState = (DrawingUtils.en_ButtonState)(objectTable[(int)en_CVObjectTableIndexes.objButtonState]);
            int X, Y;  // X - left top x coordinate; Y - left top y coordinate;

            DrawingUtils.GetPositionFromDisplayAddress(position, out X, out Y, ParentPageEntity.Width);

            // The switch to touch mode is stored on the entity, so it lasts beyond this call.
            if (TouchStatus == 1 && objectType == 8) //buttons
            {
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            int fontIndex = 0;


            // In the data layout, byte 2 is the text type, bytes 4 and 5 hold the range count, and
            // range entries start at offset 6.
            var textType = (DrawingUtils.en_TextType)(objectData[2]);
            int textsQty = BitConverter.ToUInt16(objectData, 4);
            string[] text = new string[] { };
            int[] textX_AfterPlsTranslation = null;
            int[] textY_AfterPlsTranslation = null;
            FontDrawer.en_TextAlignment textAlignment = FontDrawer.en_TextAlignment.None;

            int plsOsVersion = ParentPageEntity.GetPlsOsVersion();
            // checking which in-range we are in

            var wasInRange = false;

            List<Range> rangesList = new List<Range>();
            
            // Each entry is 18 bytes: an 8-byte operand structure for the lower bound, another for
            // the upper bound, then a 2-byte offset to the entry's text structure.
            int offset = 6;
            for (var s = 0; s < textsQty; s++)
            {
                Range range = new Range();
                var badOperand = false;

                var operandStruct = new byte[8];
                Array.Copy(objectData, offset, operandStruct, 0, operandStruct.Length);
                // A zero first byte marks an operand structure as absent. The entry is still
                // stepped over so that later entries stay aligned, but it is not added to the
                // list.
                if (operandStruct[0] != 0)
                {
                    // The bound is fetched through the PLC on every redraw and parsed from the
                    // string form of the first returned value, so a value that is not an integer
                    // makes Int32.Parse throw.
                    var operand = Utils.GetOperandStructValue(operandStruct, 1, ParentPageEntity.Plc);
                    range.FromValue = Int32.Parse(operand.Values[0].ToString());
                }
                else badOperand = true;
                offset += 8;

                Array.Copy(objectData, offset, operandStruct, 0, operandStruct.Length);
                if (operandStruct[0] != 0)
                {
                    var operand = Utils.GetOperandStructValue(operandStruct, 1, ParentPageEntity.Plc);
                    range.ToValue = Int32.Parse(operand.Values[0].ToString());
                }
                else badOperand = true;
                offset += 8;

                // The stored offset is relative to the position of this 2-byte field. For the
                // first entry the field sits at 22, so a stored 40 gives an absolute offset of 62
                // into objectData.
                range.TextStructOffset = BitConverter.ToUInt16(objectData, offset);
                range.TextStructOffset += offset;
                offset += 2;
                
                if (!badOperand)
                    rangesList.Add(range);
                


                }

            // The bounds are inclusive. When ranges overlap, the earliest entry in data order
            // wins, because only ranges[0] is used.
            Range [] ranges = rangesList.Where(range => range.FromValue <= linkOperandValue && linkOperandValue <= range.ToValue)
                .ToArray();

            if (ranges.Length > 0)
            {
                wasInRange = true;
                // The text structure starts with 8 bytes of style properties. The next byte is the
                // range's background colour, and the 4 colour bytes are skipped before the text
                // data begins.
                int at = ranges[0].TextStructOffset;
                at += 8; // skip the style props
                backColor = objectData[at];
                at += 4; // then 4 bytes of color
                var textStruct = new byte[objectData.Length - at];

                Array.Copy(objectData, at, textStruct, 0, textStruct.Length);

                // Fixed text gives one string per line, each with its own coordinates. Stored
                // texts give a single string with an alignment, looked up using the link value.
                switch (textType)
                {
                    case DrawingUtils.en_TextType.False:
                    case DrawingUtils.en_TextType.FixedText:
                        Utils.GetTextStructParameters(textStruct, ref fontIndex, ref objTextColor, out textX_AfterPlsTranslation, out textY_AfterPlsTranslation,
                            out text, ParentPageEntity.Width);
                        break;
                    case DrawingUtils.en_TextType.StorageIdToTextDirect:
                        Utils.GetStorageTextStructParameters(textStruct, ref fontIndex, ref objTextColor, out textX_AfterPlsTranslation, out textY_AfterPlsTranslation,
                       out text, out textAlignment, false, (int)linkOperandValue, ParentPageEntity.Width, plsOsVersion, ParentPageEntity.Plc);
                        break;
                    case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                        Utils.GetStorageTextStructParameters(textStruct, ref fontIndex, ref objTextColor, out textX_AfterPlsTranslation, out textY_AfterPlsTranslation,
                        out text, out textAlignment, true, (int)linkOperandValue, ParentPageEntity.Width, plsOsVersion, ParentPageEntity.Plc);
                        // For the indirect variant, the position of the first text is replaced by
                        // the display address in bytes 6 to 9 of the text structure.
                        DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(textStruct, 6), out textX_AfterPlsTranslation[0],
                            out textY_AfterPlsTranslation[0], ParentPageEntity.Width);
                        break;
                }
            }


            // State colours override the range's background colour as well as the table's. With no
            // state, the range colour is kept, or the table colour when no range matched.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    backColor = ParentPageEntity.DisableModeColorAsIndex;
                    objTextColor = ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    backColor = ParentPageEntity.MarkingViewColorAsIndex;
                    objTextColor = ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    backColor = ParentPageEntity.FocusColorAsIndex;
                    objTextColor = ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    backColor = touchTextColor;
                    objTextColor = textColor;
                    break;
                // Hide clears the box only when the hide byte is off; in both cases nothing else
                // is drawn.
                case en_ActiveElementOperands.Hide:
                    if (!hide)
                    {
                        DrawingUtils.DrawFlatRectangle(X, Y, objectWidth, objectHeight, ParentPageEntity.BackColor);
                    }
                    return;
            }


            if (!hide)
            {
                if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)
                {
                    DrawingUtils.DrawRectangleWithGradientEdges(X, Y, objectWidth, objectHeight,
                        (DrawingUtils.en_GradientPivotColors)backColor, buttonState);
                }
                else
                {
                    DrawingUtils.DrawFlatRectangle(X, Y, objectWidth, objectHeight, backColor);
                }
            }

            // When no range matched, only the frame is drawn and the text is left out.
            if (wasInRange)
            {
                switch (textType)
                {
                    case DrawingUtils.en_TextType.False:
                    case DrawingUtils.en_TextType.FixedText:
                        // return string with \r\n
                        for (int i = 0; i < text.Length; i++)
                        {

                            ParentPageEntity.FontDrawer.DrawText(textX_AfterPlsTranslation[i],
                                textY_AfterPlsTranslation[i], text[i], fontIndex, objTextColor, backColor,
                                FontDrawer.en_TextAlignment.None, -1, hide);
                        }
                        break;
                    // Stored texts draw only their first string, and a controller OS version below
                    // 200200 forces the alignment to None.
                    case DrawingUtils.en_TextType.StorageIdToTextDirect:
                    case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                        // return string with the needed alignment
                        if (plsOsVersion < 200200) // alignment-ignored version
                            ParentPageEntity.FontDrawer.DrawText(textX_AfterPlsTranslation[0],
                                textY_AfterPlsTranslation[0], text[0], fontIndex, objTextColor, backColor,
                                FontDrawer.en_TextAlignment.None, -1, hide);
                        else ParentPageEntity.FontDrawer.DrawText(textX_AfterPlsTranslation[0],
                                textY_AfterPlsTranslation[0], text[0], fontIndex, objTextColor, backColor,
                                textAlignment, -1, hide);
                        break;
                }
            }
        }
        #endregion

        /// <summary>
        /// Holds one parsed range entry; the bounds come from PLC operand values.
        /// </summary>
        struct Range
        {
            /// <summary>
            /// Inclusive lower bound.
            /// </summary>
            public int FromValue;
            /// <summary>
            /// Inclusive upper bound.
            /// </summary>
            public int ToValue;
            /// <summary>
            /// Absolute offset of the entry's text structure within objectData, already adjusted
            /// from the relative value stored in the entry.
            /// </summary>
            public int TextStructOffset;
        }
    }
}
