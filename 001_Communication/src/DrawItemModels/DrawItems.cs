/*
 * Plain data classes that each describe one drawing command. All of them derive from the empty
 * DrawItemBase, so a caller can keep mixed commands under one type. An item carries one of three
 * things: text with a position, size and colors; a texture picked by CRC id or by a built-in
 * Textures value, plus a float array; or a point array drawn with an OpenTK ES 1.1 primitive type.
 */
using Communication.Textures;
using OpenTK.Graphics.ES11;
using Xamarin.Forms;

namespace Communication.DrawItemModels
{
    public class DrawItemBase
    {
        public DrawItemBase()
        {

        }
    }

    public class DrawTextItem : DrawItemBase
    {
        public string Text { get; set; }

        public float TextLeft { get; set; }

        public float TextTop { get; set; }

        public float TextSize { get; set; }

        public Color TextColor { get; set; }

        public Color TextBackgroundColor { get; set; }
    }

    public class DrawCrcTextureWithLodeItem : DrawItemBase
    {
        public int CrcId { get; set; }

        /// <summary>
        /// Unlike DrawCrcTextureItem, this item carries raw bytes next to the CRC id.
        /// </summary>
        public byte[] Bytes { get; set; }

        public float[] Pointer { get; set; }
    }

    /// <summary>
    /// 绘制自己缓存的Texture
    /// </summary>
    public class DrawCrcTextureItem : DrawItemBase
    {
        public int CrcId { get; set; }

        public float[] Pointer { get; set; }
    }

    /// <summary>
    /// 绘制默认的Texture
    /// </summary>
    public class DrawStaticTextureItem : DrawItemBase
    {
        //Textures图片定义在Communication.Textures.Textures中
        public Textures.Textures Textures { get; set; }

        public float[] Pointer { get; set; }
    }

    public class DrawGLMatrixCurrentColorItem : DrawItemBase
    {
        public float[] Points { get; set; }

        /// <summary>
        /// Colors arrive as raw bytes here, while DrawGLMatrixItem uses one Color and adds a pen
        /// width.
        /// </summary>
        public byte[] Colors { get; set; }

        public All DrawType { get; set; }
    }

    public class DrawGLMatrixItem : DrawItemBase
    {
        public float[] Points { get; set; }

        public Color Color { get; set; }

        public All DrawType { get; set; }

        public float PenWidth { get; set; }
    }
}
