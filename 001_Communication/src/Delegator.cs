/*
 * Collects drawing work as item objects and replays it through callbacks that the platform code
 * assigns. Producers add items to BuildingList while RenderDrawList walks DrawList. SwitchLists
 * then promotes the finished list and starts an empty one. Each item is dispatched by its runtime
 * type to the matching callback whose name ends in "DelItem". Those callbacks must be assigned
 * before any item of their type is rendered.
 */
using System.Collections.Generic;

using OpenTK.Graphics.ES11;
using Xamarin.Forms;
using Communication.Textures;
using Communication.DrawItemModels;

namespace Communication
{//используется для рисования в GLView, который определен в инфраструктурах конкретных платформ
    public class Delegator
    {
        /// <summary>
        /// Each delegate fixes the signature that the platform code must supply for one kind of
        /// drawing; the two that return Size report the measured size of text.
        /// </summary>
        public delegate bool DrawCrcTexture(int pCrcId, float[] pPointer);
        public delegate void DrawCrcTextureWithLode(int pCrcId, byte[] pBytes, float[] pPointer);
        public delegate void DrawGLMatrix(float[] points, Color color, All drawType, float penWidth = 1f);
        public delegate void DrawGLMatrixCurrentColor(float[] points, byte[] colors, All drawType);
        public delegate void DrawStaticTexture(Textures.Textures pTextures, float[] pPointer);
        public delegate Size DrawText(string pText, float pTextLeft, float pTextTop, float pTextSize, Color pTextColor, Color pTextBackgroundColor);
        public delegate Size GetTextSize(string pText, float pTextHeight);

        public List<DrawItemBase> DrawList { get; set; } // Сперва рисуем этот список.
        public List<DrawItemBase> BuildingList { get; set; } // Параллельно заполняется этот список. При переключении этот список становится первым.

        public Delegator()
        {
            this.DrawList = new List<DrawItemBase>();
            this.BuildingList = new List<DrawItemBase>();
        }

        public GetTextSize GetTextSizeDelItem { get; set; }
        public DrawStaticTexture DrawStaticTextureDelItem { get; set; }
        public DrawText DrawTextDelItem { get; set; }
        public DrawCrcTextureWithLode DrawCrcTextureWithLodeDelItem { get; set; }
        public DrawCrcTexture DrawCrcTextureDelItem { get; set; }
        public DrawGLMatrixCurrentColor DrawGLMatrixCurrentColorDelItem { get; set; }
        public DrawGLMatrix DrawGLMatrixDelItem { get; set; }

        public DrawStaticTexture DrawStaticTextureDel { get; set; }
        public DrawText DrawTextDel { get; set; }
        public DrawCrcTextureWithLode DrawCrcTextureWithLodeDel { get; set; }
        public DrawCrcTexture DrawCrcTextureDel { get; set; }
        public DrawGLMatrixCurrentColor DrawGLMatrixCurrentColorDel { get; set; }
        public DrawGLMatrix DrawGLMatrixDel { get; set; }

        /// <summary>
        /// Assigning BuildingList to DrawList first, and only then replacing it, keeps the built
        /// items. The old DrawList is dropped, and the new BuildingList always starts empty.
        /// </summary>
        public void SwitchLists()
        {
            this.DrawList = this.BuildingList;
            this.BuildingList = new List<DrawItemBase>();
        }

        public void RenderDrawList()
        {
            // The list is captured once, so a SwitchLists call made meanwhile swaps the property
            // but not the instance being iterated. That instance is no longer the one items are
            // added to.
            var drawItems = this.DrawList;
            foreach (var drawItemBase in drawItems)
            {
                // The type tests run in order and each branch ends with continue, so an item is
                // drawn at most once, by the first test it passes. Items that match no test are
                // skipped without error.
                if (drawItemBase is DrawStaticTextureItem)
                {
                    var item = (DrawStaticTextureItem)drawItemBase;
                    // Invoking a delegate property that was never set throws
                    // NullReferenceException, which stops the rest of the list from drawing.
                    DrawStaticTextureDelItem(item.Textures, item.Pointer);
                    continue;
                }
                if (drawItemBase is DrawTextItem)
                {
                    var item = (DrawTextItem)drawItemBase;
                    DrawTextDelItem(item.Text, item.TextLeft, item.TextTop, item.TextSize, item.TextColor, item.TextBackgroundColor);
                    continue;
                }
                if (drawItemBase is DrawCrcTextureWithLodeItem)
                {
                    var item = (DrawCrcTextureWithLodeItem)drawItemBase;
                    DrawCrcTextureWithLodeDelItem(item.CrcId, item.Bytes, item.Pointer);
                    continue;
                }
                if (drawItemBase is DrawCrcTextureItem)
                {
                    var item = (DrawCrcTextureItem)drawItemBase;
                    DrawCrcTextureDelItem(item.CrcId, item.Pointer);
                    continue;
                }
                if (drawItemBase is DrawGLMatrixCurrentColorItem)
                {
                    var item = (DrawGLMatrixCurrentColorItem)drawItemBase;
                    DrawGLMatrixCurrentColorDelItem(item.Points, item.Colors, item.DrawType);
                    continue;
                }
                // Last branch, so it needs no continue.
                if (drawItemBase is DrawGLMatrixItem)
                {
                    var item = (DrawGLMatrixItem)drawItemBase;
                    DrawGLMatrixDelItem(item.Points, item.Color, item.DrawType, item.PenWidth);
                }
            }
        }

    }
}
