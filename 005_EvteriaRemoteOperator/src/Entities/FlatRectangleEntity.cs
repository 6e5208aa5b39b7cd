/*
 * Paints a solid rectangle at the entity's own Left, Top, Width and Height, filled with the colour
 * at table index FlatColorIndex.
 */
#region Imports

using Xamarin.Forms;

#endregion

namespace Evteria.RemoteOperator.Entities
{
    class FlatRectangleEntity : DisplayEntity
    {
        #region Properties
        public int FlatColorIndex { get; set; }
        #endregion

        #region Public Methods
        public override void Draw()
        {
            DrawingUtils.DrawFlatRectangle(Left, Top, Width, Height, FlatColorIndex);
        }
        #endregion
    }
}
