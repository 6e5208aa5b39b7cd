/*
 * Draws a single piece of text at a fixed position with one call to a FontDrawer, using the stored
 * font index, text colour, back colour, keypad cursor index and transparency flag. Draw can be
 * called any number of times, and each call uses the current property values.
 */
namespace Evteria.RemoteOperator.Entities
{
    using Fonts;

    internal class SimpleTextEntity : DisplayEntity
    {
        public string Text { get; set; }
        public int FontIndex { get; set; }
        public int TextColorIndex { get; set; }
        public int BackColorIndex { get; set; }
        public bool IsTransparent { get; set; }
        public int KeypadCursorIndex { get; set; }

        /// <summary>
        /// Given in the constructor; no property exposes it, so it cannot be replaced afterwards.
        /// </summary>
        private FontDrawer m_FontDrawer;

        public SimpleTextEntity(int left, int top, string text, FontDrawer fontDrawer, int fontIndex, int textColorIndex, int backColorIndex, int keypadCursorIndex, bool isTransparent)
        {
            this.Left = left;
            this.Top = top;
            this.Text = text;
            this.FontIndex = fontIndex;
            this.m_FontDrawer = fontDrawer;
            this.TextColorIndex = textColorIndex;
            this.BackColorIndex = backColorIndex;
            this.IsTransparent = isTransparent;
            this.KeypadCursorIndex = keypadCursorIndex;
        }

        /// <summary>
        /// Coordinates are truncated toward zero by the int casts, so 12.7 becomes 12 and -0.5
        /// becomes 0.
        /// </summary>
        public SimpleTextEntity(double left, double top, string text, FontDrawer fontDrawer, int fontIndex, int textColorIndex, int backColorIndex, int keypadCursorIndex, bool isTransparent)
            : this((int)left, (int)top, text, fontDrawer, fontIndex, textColorIndex, backColorIndex, keypadCursorIndex, isTransparent)
        { }
        public override void Draw()
        {
            // Alignment is always None; KeypadCursorIndex and IsTransparent go to DrawText
            // unchanged.
            this.m_FontDrawer.DrawText(Left, Top, this.Text, this.FontIndex, this.TextColorIndex, this.BackColorIndex, Fonts.FontDrawer.en_TextAlignment.None, this.KeypadCursorIndex, this.IsTransparent);
        }
    }
}
