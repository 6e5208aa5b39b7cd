namespace Evteria.RemoteOperator.Entities
{
    partial class ColorVisionEntity
    {
        /// <summary>
        /// Length of the element table that starts every element; the element's data follows it.
        /// </summary>
        protected const int ObjectTableLegth = 90;

        /// <summary>
        /// Offsets in the element table.
        /// </summary>
        internal enum en_CVObjectTableIndexes
        {
            objFirst = 4,
            objWidth = 40,
            objHeight = 42,
            objPosistion = 44,
            objBackColor = 48,
            objRectAppearance = 50,
            objButtonState = 51,
            objLinkOperandType = 54,
            objLinkOperandValue = 58,
            objTouchTextColor = 70,
            objTextColor = 74
        }

        /// <summary>
        /// Positions of the clock values in the five MIs read from MI 30.
        /// </summary>
        internal enum en_RtcOpreands
        {
            sec = 0,
            min = 1,
            dayOfWeek = 2,
            day = 3,
            year = 4
        }

        /// <summary>
        /// Clock formats, data byte 10 of a clock element: the time formats as the presenter's
        /// en_TimeFormat, the date formats as its en_DateFormat, then the AM/PM formats.
        /// </summary>
        internal enum en_DateFormats
        {
            fHH_MM = 0,
            fHH_MM_SS = 1,
            fDAY_SHORT = 2,
            fDAY_LONG = 3,
            fDD_MM = 4,
            fMM_DD = 5,
            fDD_MM_YY = 6,
            fMM_DD_YY = 7,
            fAP_TIME_BR_HH_MM = 8,
            fAP_TIME_BR_HH_MM_SS = 9
        }

        /// <summary>
        /// Offsets in an SD browser's data, laid out as a button's: the image flag and the 14-byte
        /// image record.
        /// </summary>
        internal enum en_SdBrowserOffsets
        {
            fImage = 2,
            imagePathOffset = 4
        }

        /// <summary>
        /// Offsets in a rectangle's data, as in a line's: colour, thickness, then four line
        /// structs from 4.
        /// </summary>
        internal enum en_RectangleTableIndexes
        {
            lineColor = 2,
            LinksQty = 3
        }

        internal enum en_RoundRectangleTableIndexes
        {
            lineColor = 2,
            lineStructureOffset = 4
        }

        internal static class TextUtils
        {
            /// <summary>
            /// No colour chosen yet.
            /// </summary>
            public const int NoColor = -1;
        }

        internal static class HmiTouch
        {
            public const int Pressed = (int)Utils.en_TouchActivityTypes.Activated;
        }
    }
}
