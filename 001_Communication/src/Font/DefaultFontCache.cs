using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Communication.Font
{
    public class DefaultFontCache
    {
        /// <summary>
        /// Three-level lookup: text, then size, then colour. Size keys are floats, so 12f and
        /// 12.0001f are separate entries.
        /// </summary>
        public Dictionary<string, Dictionary<float, Dictionary<Color, DefaultFontCacheItem>>> TextureCache
        {
            get;
            set;
        }

        public DefaultFontCache()
        {
            TextureCache = new Dictionary<string, Dictionary<float, Dictionary<Color, DefaultFontCacheItem>>>();
        }

        /// <summary>
        /// Returns null when any of the three keys is absent; a null pText throws from ContainsKey.
        /// </summary>
        public DefaultFontCacheItem GetFontTextureId(string pText, float pTextSize, Color pTextColor)
        {
            DefaultFontCacheItem i = null;
            if (this.TextureCache.ContainsKey(pText))
            {
                Dictionary<float, Dictionary<Color, DefaultFontCacheItem>> s = this.TextureCache[pText];
                if (s.ContainsKey(pTextSize))
                {
                    Dictionary<Color, DefaultFontCacheItem> x = s[pTextSize];
                    if (x.ContainsKey(pTextColor))
                    {
                        i = x[pTextColor];
                    }
                }
            }

            return i;
        }

        /// <summary>
        /// Flattens every level into one list; returns an empty list when nothing is cached.
        /// </summary>
        public List<DefaultFontCacheItem> GetAllFontTextureId()
        {
            return (from textCache in this.TextureCache.Values
                    from sizeCache in textCache.Values
                    from colorCache in sizeCache.Values
                    select colorCache).ToList();
        }

        /// <summary>
        /// Creates the missing text and size levels on demand, then adds or replaces the item for
        /// the colour, so a second call with the same keys overwrites.
        /// </summary>
        public void SetFontTextureId(string pText, float pTextSize, Color pTextColor, DefaultFontCacheItem pDefaultFontCacheItem)
        {
            Dictionary<float, Dictionary<Color, DefaultFontCacheItem>> i;
            if (TextureCache.ContainsKey(pText))
            {
                i = TextureCache[pText];
            }
            else
            {
                i = new Dictionary<float, Dictionary<Color, DefaultFontCacheItem>>();
                TextureCache.Add(pText, i);
            }

            Dictionary<Color, DefaultFontCacheItem> s;
            if (i.ContainsKey(pTextSize))
            {
                s = i[pTextSize];
            }
            else
            {
                s = new Dictionary<Color, DefaultFontCacheItem>();
                i.Add(pTextSize, s);
            }

            if (s.ContainsKey(pTextColor))
            {
                s[pTextColor] = pDefaultFontCacheItem;
            }
            else
            {
                s.Add(pTextColor, pDefaultFontCacheItem);
            }
        }

        /// <summary>
        /// Prunes empty inner dictionaries so that lookups and GetAllFontTextureId never meet empty
        /// branches; missing keys are ignored.
        /// </summary>
        public void RemoveFontTextureId(string pText, float pTextSize, Color pTextColor)
        {
            if (TextureCache.ContainsKey(pText))
            {
                Dictionary<float, Dictionary<Color, DefaultFontCacheItem>> i = TextureCache[pText];
                if (i.ContainsKey(pTextSize))
                {
                    Dictionary<Color, DefaultFontCacheItem> s = i[pTextSize];
                    if (s.ContainsKey(pTextColor))
                    {
                        s.Remove(pTextColor);
                    }

                    if (s.Keys.Count == 0)
                    {
                        i.Remove(pTextSize);
                    }
                }

                // Runs even when the size was not found, so a text entry left empty is still
                // removed.
                if (i.Keys.Count == 0)
                {
                    TextureCache.Remove(pText);
                }
            }
        }

        /// <summary>
        /// Only drops the cache entries; the texture ids in the items are not released here.
        /// </summary>
        public void RemoveAllFontTextureId()
        {
            foreach (var x in TextureCache.Values)
            {
                foreach (var xx in x.Values)
                {
                    xx.Clear();
                }

                x.Clear();
            }

            TextureCache.Clear();
        }
    }
}
