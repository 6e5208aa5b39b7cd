/*
 * Caches font texture entries in a three-level dictionary keyed by text, then size, then color, so
 * one string can have several entries. A lookup returns null when any level misses. Setting an
 * entry creates any missing levels and overwrites an existing entry. Removing an entry deletes it
 * and prunes levels left empty, so no empty inner dictionaries remain. GetAllFontTextureId
 * flattens every entry, and RemoveAllFontTextureId only clears the maps and does nothing with the
 * texture ids themselves.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Communication.Font
{
    public class DefaultFontCache
    {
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
        /// Walks text, then size, then color, and returns null at the first missing key instead of
        /// throwing.
        /// </summary>
        public DefaultFontCacheItem GetFontTextureId(string pText, float pTextSize, Color pTextColor)
        {
            DefaultFontCacheItem item = null;
            if (this.TextureCache.ContainsKey(pText))
            {
                Dictionary<float, Dictionary<Color, DefaultFontCacheItem>> sizes = this.TextureCache[pText];
                if (sizes.ContainsKey(pTextSize))
                {
                    Dictionary<Color, DefaultFontCacheItem> colors = sizes[pTextSize];
                    if (colors.ContainsKey(pTextColor))
                    {
                        item = colors[pTextColor];
                    }
                }
            }

            return item;
        }

        public List<DefaultFontCacheItem> GetAllFontTextureId()
        {
            // Builds a new list of every entry across all three levels; the order follows
            // dictionary enumeration.
            return (from textCache in this.TextureCache.Values
                    from sizeCache in textCache.Values
                    from colorCache in sizeCache.Values
                    select colorCache).ToList();
        }

        /// <summary>
        /// Size keys match only by exact float equality, so 12f and 12.0001f end up as separate
        /// entries.
        /// </summary>
        public void SetFontTextureId(string pText, float pTextSize, Color pTextColor, DefaultFontCacheItem pDefaultFontCacheItem)
        {
            Dictionary<float, Dictionary<Color, DefaultFontCacheItem>> sizes;
            if (TextureCache.ContainsKey(pText))
            {
                sizes = TextureCache[pText];
            }
            else
            {
                sizes = new Dictionary<float, Dictionary<Color, DefaultFontCacheItem>>();
                TextureCache.Add(pText, sizes);
            }

            Dictionary<Color, DefaultFontCacheItem> colors;
            if (sizes.ContainsKey(pTextSize))
            {
                colors = sizes[pTextSize];
            }
            else
            {
                colors = new Dictionary<Color, DefaultFontCacheItem>();
                sizes.Add(pTextSize, colors);
            }

            if (colors.ContainsKey(pTextColor))
            {
                colors[pTextColor] = pDefaultFontCacheItem;
            }
            else
            {
                colors.Add(pTextColor, pDefaultFontCacheItem);
            }
        }

        public void RemoveFontTextureId(string pText, float pTextSize, Color pTextColor)
        {
            if (TextureCache.ContainsKey(pText))
            {
                Dictionary<float, Dictionary<Color, DefaultFontCacheItem>> sizes = TextureCache[pText];
                if (sizes.ContainsKey(pTextSize))
                {
                    Dictionary<Color, DefaultFontCacheItem> colors = sizes[pTextSize];
                    if (colors.ContainsKey(pTextColor))
                    {
                        colors.Remove(pTextColor);
                    }

                    // Runs even when the color was absent, so a size level is dropped as soon as
                    // it holds no colors.
                    if (colors.Keys.Count == 0)
                    {
                        sizes.Remove(pTextSize);
                    }
                }

                // Drops the text level once its last size is gone.
                if (sizes.Keys.Count == 0)
                {
                    TextureCache.Remove(pText);
                }
            }
        }

        public void RemoveAllFontTextureId()
        {
            // Inner maps are cleared before the outer one, and the items are only dropped, not
            // disposed.
            foreach (var sizes in TextureCache.Values)
            {
                foreach (var colors in sizes.Values)
                {
                    colors.Clear();
                }

                sizes.Clear();
            }

            TextureCache.Clear();
        }
    }
}
