// Stand-in for OpenTK's OpenGL ES 1.1 binding (a renderer, not rebuilt here): the enum of GL names
// that the app and the shared draw lists pass around. Only the names the code uses are listed.
namespace OpenTK.Graphics.ES11
{
    /// <summary>
    /// GL ES 1.1 names: primitive modes, blend factors, capabilities, texture parameters and
    /// client arrays.
    /// </summary>
    public enum All
    {
        Points,
        Lines,
        LineLoop,
        LineStrip,
        TriangleStrip,
        TriangleFan,
        SrcAlpha,
        OneMinusSrcAlpha,
        LineSmooth,
        Blend,
        Texture2D,
        UnsignedByte,
        Float,
        Modelview,
        Projection,
        Rgba,
        Nearest,
        Linear,
        TextureMagFilter,
        TextureMinFilter,
        TextureWrapS,
        TextureWrapT,
        VertexArray,
        ColorArray,
        TextureCoordArray,
        ClampToEdge,
        CurrentColor
    }
}
