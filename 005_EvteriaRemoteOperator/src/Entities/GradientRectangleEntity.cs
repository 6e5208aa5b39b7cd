/*
 * Paints a rectangle with gradient edges at the entity's position and size, using the pivot
 * colours and button state set on its properties.
 */
#region Imports

using Xamarin.Forms;

#endregion

namespace Evteria.RemoteOperator.Entities
{
    class GradientRectangleEntity : DisplayEntity
    {
        #region Properties

        public DrawingUtils.en_ButtonState ButtonState { get; set; }
        public DrawingUtils.en_GradientPivotColors GradientPivotColors { get; set; }

        #endregion

        #region Constructors

        public GradientRectangleEntity()
        {
        }

        /// <summary>
        /// Copies the bounds of a Xamarin.Forms rectangle, truncating each value in the int cast,
        /// so 10.7 becomes 10.
        /// </summary>
        public GradientRectangleEntity(Rectangle rectangle)
        {
            Left = (int)rectangle.Left;
            Top = (int)rectangle.Top;
            Width = (int)rectangle.Width;
            Height = (int)rectangle.Height;
        }

        #endregion

        #region Public Methods
        public override void Draw()
        {
            DrawingUtils.DrawRectangleWithGradientEdges(Left, Top, Width, Height, GradientPivotColors, ButtonState);
        }

        #endregion
    }
}
