namespace Evteria.RemoteOperator
{
    public static partial class DrawingUtils
    {
        /// <summary>
        /// A colour byte that means no colour (transparent).
        /// </summary>
        internal const int TRANSPARENT = 0xFF;

        /// <summary>
        /// Colour-table indexes of the alarm screens.
        /// </summary>
        internal enum en_ColorIndex
        {
            Green = (int)en_FlatColors.Green,
            Yellow = (int)en_FlatColors.Yellow,
            White = (int)en_FlatColors.White,
            Black = (int)en_FlatColors.Black,
            Silver = (int)en_GradientPivotColors.GrayLight,
            Grey = (int)en_GradientPivotColors.GrayNormal,
            Grey1 = (int)en_GradientPivotColors.GrayDark
        }

        /// <summary>
        /// CRCs of the system icons drawn with ImageDrawer.DrawSystemImage.
        /// </summary>
        internal static class en_SystemIcons
        {
            public const int CriticalAlarm = -314660852;
            public const int NonCriticalAlarm = 1517961004;
            public const int Refresh = 1141083806;
            public const int Down = 277698850;
        }
    }
}
