/*
 * Draws one rectangle element of a page from its raw binary record, and plans the multi-read
 * requests that keep that record current. GetFirstTimeGetMultiReadRequests lists the byte windows
 * to fetch for a new element from its start address and length. GetMultiReadRequests lists a
 * smaller refresh set, chosen from flags inside the loaded record. SetMultiReadResponses copies
 * each returned window back into HmiElementBinaryData at its offset from Address. Draw then reads
 * fixed offsets of that record, lets the active operand state override the fill colour, and paints
 * a gradient or flat rectangle at a position derived from the page width.
 */
#region Imports

using Evteria.RemoteOperator;
using System.Collections.Generic;
using Xamarin.Forms;
using System;
using Evteria.RemoteOperator.Entities;

#endregion

namespace Evteria.RemoteOperator.Entities
{
    partial class ColorVisionEntity : DisplayEntity
    {
        #region Types

        /// <summary>
        /// Display state that overrides the stored fill: Disable, Marking and Focus use the parent
        /// page's colours, TouchColor uses the record's touch colour, Hide paints the page
        /// background instead, and None keeps the normal colour.
        /// </summary>
        internal enum en_ActiveElementOperands { None = 0, Hide = 1, Disable = 2, Marking = 3, TouchColor = 4, Focus = 5 }

        #endregion
        
        #region Properties
        
        public int HmiElementGuid { get; set; }
        public int Address { get; set; }
        public int Length { get; set; }
        /// <summary>
        /// Draw reads bytes up to offset 74, so a record shorter than 75 bytes throws there;
        /// GetMultiReadRequests needs at least 90 bytes.
        /// </summary>
        public byte[] HmiElementBinaryData { get; set; }
        public en_ActiveElementOperands ActiveElementOperands { get; set; }
        public PageEntity ParentPageEntity { get; set; }
        /// <summary>
        /// A value of 1, when byte 4 of the record is 0x08, makes Draw switch ActiveElementOperands
        /// to TouchColor.
        /// </summary>
        public int TouchStatus { get; set; }

        #endregion
        
        #region Public Methods
        
        public override void Draw()
        {
            // Fill colour indexes: byte 48 holds the normal-state colour and byte 70 the
            // touched-state colour.
            int normalStateFillColor = HmiElementBinaryData[48];
            int touchStateFillColor = HmiElementBinaryData[70];
            int bkColor = HmiElementBinaryData[74];
            Utils.en_OperandTypes operandType = (Utils.en_OperandTypes)HmiElementBinaryData[54];
            UInt16 valueDigitCount = BitConverter.ToUInt16(HmiElementBinaryData, 16);
            int displayAddress = BitConverter.ToInt32(HmiElementBinaryData, 58);
            int rectAppearance = HmiElementBinaryData[4];
            int x;
            int y;
            
            UInt16 width = BitConverter.ToUInt16(HmiElementBinaryData, 40);
            UInt16 height = BitConverter.ToUInt16(HmiElementBinaryData, 42);
            Int32 pos = BitConverter.ToInt32(HmiElementBinaryData, 44);
            DrawingUtils.en_RectAppearance appearance = (DrawingUtils.en_RectAppearance)HmiElementBinaryData[50];
            DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)HmiElementBinaryData[51];
            // Unpacks the packed position into x and y using the page width, so ParentPageEntity
            // must be set before drawing.
            DrawingUtils.GetPositionFromDisplayAddress(pos, out x, out y, ParentPageEntity.Width);
            
            // The touch override is written into the property itself, so it stays the state for
            // later draws until the caller changes it.
            if ((TouchStatus == 1) && (rectAppearance == 0x08))
            {
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            // None, and any value outside the listed cases, keeps the byte-48 colour.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    normalStateFillColor = ParentPageEntity.DisableModeColorAsIndex;
                    break;

                case en_ActiveElementOperands.Marking:
                    normalStateFillColor = ParentPageEntity.MarkingViewColorAsIndex;
                    break;

                case en_ActiveElementOperands.Focus:
                    normalStateFillColor = ParentPageEntity.FocusColorAsIndex;
                    break;

                case en_ActiveElementOperands.TouchColor:
                    normalStateFillColor = touchStateFillColor;
                    break;

                case en_ActiveElementOperands.Hide:
                    // Erases the element's area with the page back colour and returns before the
                    // appearance test, so nothing else is drawn.
                    DrawingUtils.DrawFlatRectangle(x, y, width, height, ParentPageEntity.BackColor);
                    return;
            }

            // actual drawing
            if (appearance == DrawingUtils.en_RectAppearance.Gradient)
            {
                DrawingUtils.DrawRectangleWithGradientEdges(x, y, width, height, (DrawingUtils.en_GradientPivotColors)normalStateFillColor, buttonState);
            }
            else // DrawingUtils.enRectAppearance.FLAT
            {
                // Fill rectangle with color
                DrawingUtils.DrawFlatRectangle(x, y, width, height, normalStateFillColor);
            }
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Ten windows covering the parts of the record read on first load; the last runs from
        /// offset 90 to the end, so address 1000 and length 120 give a last read at 1090 of 30
        /// bytes. The length is expected to be at least 90.
        /// </summary>
        public static IEnumerable<Utils.MultiReadStruct> GetFirstTimeGetMultiReadRequests(int address, int length)
        {
            yield return new Utils.MultiReadStruct() { Address = address + 2, Length = 6 };
            yield return new Utils.MultiReadStruct() { Address = address + 14, Length = 8 };
            yield return new Utils.MultiReadStruct() { Address = address + 28, Length = 4 };
            yield return new Utils.MultiReadStruct() { Address = address + 40, Length = 12 };
            yield return new Utils.MultiReadStruct() { Address = address + 54, Length = 2 };
            yield return new Utils.MultiReadStruct() { Address = address + 58, Length = 4 };
            yield return new Utils.MultiReadStruct() { Address = address + 70, Length = 2 };
            yield return new Utils.MultiReadStruct() { Address = address + 74, Length = 2 };
            yield return new Utils.MultiReadStruct() { Address = address + 80, Length = 2 };
            yield return new Utils.MultiReadStruct() { Address = address + 90, Length = (ushort)(length - 90) };
        }        

        public IEnumerable<Utils.MultiReadStruct> GetMultiReadRequests()
        {
            // Yields nothing until a record of at least 90 bytes has been loaded.
            if ((this.HmiElementBinaryData == null) || (this.HmiElementBinaryData.Length < 90))
                yield break;

            // dynamic color adress
            if ((this.HmiElementBinaryData[12] != 0xFF) && (this.HmiElementBinaryData[13] != 0xFF))
            {
                // Each optional field is refreshed only when both bytes of its marker pair differ
                // from 0xFF: bytes 12 and 13 holding 0x00 and 0x10 add this 2-byte read at offset
                // 14, while 0xFF in either byte skips it.
                yield return new Utils.MultiReadStruct() { Address = this.Address + 14, Length = 2 };
            }

            // Hide-Disable-Marking option
            if ((this.HmiElementBinaryData[16] != 0xFF) && (this.HmiElementBinaryData[17] != 0xFF))
            {
                yield return new Utils.MultiReadStruct() { Address = this.Address + 18, Length = 2 };
            }

            // out-of-focus color adress
            if ((this.HmiElementBinaryData[20] != 0xFF) && (this.HmiElementBinaryData[21] != 0xFF))
            {
                yield return new Utils.MultiReadStruct() { Address = this.Address + 22, Length = 2 };
            }

            // value address
            int element_update_type = this.HmiElementBinaryData[2];
            // Update type 21 or 24 with byte 4 equal to 0x08 reads offsets 30, 58 and 80. Type 1
            // or 3 with byte 6 equal to 0x08 reads 30 and 58. Any other record reads 28 to 31 and
            // 58.
            if (((element_update_type == 21) || (element_update_type == 24)) && (this.HmiElementBinaryData[4] == 0x08)) // gradient rectangle
            {
                yield return new Utils.MultiReadStruct() { Address = this.Address + 30, Length = 2 };
                yield return new Utils.MultiReadStruct() { Address = this.Address + 58, Length = 4 };
                yield return new Utils.MultiReadStruct() { Address = this.Address + 80, Length = 2 };
            }
            else if (((element_update_type == 1) || (element_update_type == 3)) && (this.HmiElementBinaryData[6] == 0x08)) // flat rectangle
            {
                yield return new Utils.MultiReadStruct() { Address = this.Address + 30, Length = 2 };
                yield return new Utils.MultiReadStruct() { Address = this.Address + 58, Length = 4 };
            }
            else
            {
                yield return new Utils.MultiReadStruct() { Address = this.Address + 28, Length = 4 };
                yield return new Utils.MultiReadStruct() { Address = this.Address + 58, Length = 4 };
            }
            
            // get ON or OFF status
            yield return new Utils.MultiReadStruct() { Address = this.Address + 50, Length = 2 };
        }

        public void SetMultiReadResponses(IEnumerable<Utils.MultiReadStruct> responses)
        {
            // Each response lands at response.Address - Address, so a 4-byte read at Address + 58
            // overwrites bytes 58 to 61. The result buffer must hold Length bytes and the window
            // must lie inside the record, or BlockCopy throws.
            foreach (var response in responses)
            {
                System.Buffer.BlockCopy(response.ResultBuffer, 0, this.HmiElementBinaryData, response.Address - this.Address, response.Length);
            }
        }

        #endregion
    }
}
