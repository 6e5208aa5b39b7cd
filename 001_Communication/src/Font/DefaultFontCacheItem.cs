/*
 * Holds one cached font texture's integer id and two width and height pairs, without setting or
 * checking them.
 */
namespace Communication.Font
{
    public class DefaultFontCacheItem
    {
        public int FontTextureId
        {
            get;
            set;
        }

        public float Width
        {
            get;
            set;
        }

        public float Height
        {
            get;
            set;
        }

        public float WidthL
        {
            get;
            set;
        }

        public float HeightL
        {
            get;
            set;
        }
    }
}
