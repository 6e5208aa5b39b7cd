namespace Evteria.RemoteOperator.Presenters
{
    public partial class GraphicColorVisionPresenter : Presenter
    {
        /// <summary>
        /// Colour-table indexes of the system screens' text and backgrounds.
        /// </summary>
        private enum ColorIndexes
        {
            White = (int)DrawingUtils.en_ColorIndex.White,
            Black = (int)DrawingUtils.en_ColorIndex.Black,
            Teal = 0xF2
        }

        /// <summary>
        /// Colour-table index of the system screens' background fill.
        /// </summary>
        private enum FlatColors
        {
            LightGray = (int)DrawingUtils.en_ColorIndex.Silver
        }

        private static class Definitions
        {
            /// <summary>
            /// System images of the second alarm layout: indexes for DrawImageByIndex (the same
            /// images as SystemImages), and Indicator_000, a CRC for DrawSystemImage.
            /// </summary>
            internal enum en_SystemImageIndexes
            {
                W_SCR_AlarmsColor = (int)SystemImages.AlarmDetailsBackground,
                ButtonBlue_03 = (int)SystemImages.AlarmEscButton,
                ButtonYellowL_03 = (int)SystemImages.AlarmYellowBar,
                CircleWhite_01 = (int)SystemImages.AlarmInactiveBig,
                CircleRed_01 = (int)SystemImages.AlarmActiveBig,
                Indicator_000 = -576873733
            }
        }
    }
}
