/*
 * Abstract base for drawable items: each subclass supplies Draw, and every item carries position,
 * size and foreground and background colors as plain settable properties.
 */
using Xamarin.Forms;

namespace Evteria.RemoteOperator
{
    public abstract class DisplayEntity
    {
        public abstract void Draw();

        // automatic properties: mimic fields; are public
        #region visible

        public int Left { get; set; }
        public int Top { get; set; }

        #endregion

        #region hidden
        /// <summary>
        /// Sizes and colors are stored as given, with no checks.
        /// </summary>
        public int Width { get; set; }
        public int Height { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        #endregion
    }
}
