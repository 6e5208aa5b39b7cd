/*
 * Display entity that holds raw image bytes plus a tag for their format; its Draw override is
 * empty, so drawing one has no visible effect.
 */
namespace Evteria.RemoteOperator
{
    class ImageEntity : DisplayEntity
    {
        #region Ctor

        public ImageEntity()
        {
        }

        #endregion

        #region Methods

        public override void Draw()
        {
        }

        #endregion

        #region Properties
        public byte[] ImageStream { get; set; }
        public en_ImageType ImageType { get; set; }

        #region Enums
        /// <summary>
        /// Each member has an explicit value, so the numbers stay fixed if members are reordered.
        /// </summary>
        internal enum en_ImageType
        {
            OneBitPerPixel = 0,
            ThirtyTwoBitPerPixel = 1,
            TrueImageStream = 2,
            TrueImageBitmap = 3
        };
        #endregion
        #endregion
    }
}
