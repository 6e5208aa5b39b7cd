namespace Evteria.RemoteOperator.Fonts
{
    partial class FontDrawer
    {
        /// <summary>
        /// Font indexes by text size.
        /// </summary>
        internal enum en_TextSize
        {
            Size36 = 3
        }
    }
}
