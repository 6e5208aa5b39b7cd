/*
 * Draws a straight line element from its object data, the bytes after the 90-byte object table.
 * The colour index is at byte 2 and the width at byte 3. An 8-byte endpoint structure at byte 4 is
 * decoded by DrawingUtils.getLineStructParameter into a start point and an end offset. A hidden
 * line is redrawn in the entity's BackColor instead of being skipped, so it paints over its
 * earlier image.
 */
using Evteria.RemoteOperator.Entities;
using Xamarin.Forms;
using Evteria.RemoteOperator.Entities.ColorVisionEntities;
using Evteria.ComDriver;
using System.Linq;
using Evteria.RemoteOperator.Fonts;
using System;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class Line : ColorVisionEntity
    {
        #region Public Methods

        public override void Draw()
        {
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];

            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            redraw(objectData);
        }

        #endregion

        #region Private Methods
        private void redraw(byte[] objectData)
        {
            byte[] point = new byte[8];
            int lineWidth = Convert.ToInt32(objectData[3]);
            int epStartX, epStartY, epEndX, epEndY;
            Xamarin.Forms.Color lineColor;

            if (ActiveElementOperands.Equals(en_ActiveElementOperands.Hide))
            {
                lineColor = BackColor;
            }
            else
            {
                lineColor = DrawingUtils.GetRgbFromColorTable(Convert.ToInt32(objectData[2]));
            }

            Array.Copy(objectData, 4, point, 0, point.Length);

            // Get Endpoint parameters
            DrawingUtils.getLineStructParameter(point, out epStartX, out epStartY, out epEndX, out epEndY, ParentPageEntity.Width);
            
            // In an inclined line the second Point of coordinates will be absent from the line object,
            // and will be passed by address from Object Table
            if (epEndX == 0xFFFF && epEndY == 0xFFFF)
            {
                // The absolute end position, taken from the display address at object data byte
                // 12, is turned into an offset from the start. This lets the addition below treat
                // both forms alike. For example, start (10, 20) and an address resolving to (40,
                // 25) give the offset (30, 5).
                DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 12),
                            out epEndX, out epEndY, ParentPageEntity.Width);

                epEndX = epEndX - epStartX;
                epEndY = epEndY - epStartY;
            }

            Point startPoint = new Point(epStartX, epStartY);
            // The end point is the start plus the decoded offset, so an offset of (0, 0) means a
            // zero-length line.
            Point endPoint = new Point(epStartX + epEndX, epStartY + epEndY);

            // A zero-length line of width 1 becomes a single pixel. A zero-length line with a
            // greater width still goes through DrawLine.
            if (startPoint.X == endPoint.X &&
                startPoint.Y == endPoint.Y &&
                lineWidth == 1)
            {
                DrawingUtils.DrawPixel(startPoint, lineColor);
            }
            else
            {
                DrawingUtils.DrawLine(startPoint, endPoint, lineColor, lineWidth);
            }
        }

        #endregion
    }
}
