// Stand-in for OpenTK's OpenGL ES 1.1 binding (a renderer, not rebuilt here): there is no GPU, so
// nothing is drawn; the calls keep only what later calls read back (texture names and the bound
// texture).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace OpenTK.Graphics.ES11
{
    [Flags]
    public enum ClearBufferMask
    {
        DepthBufferBit = 0x100,
        StencilBufferBit = 0x400,
        ColorBufferBit = 0x4000
    }

    /// <summary>
    /// GL ES 1.1 calls. Texture names are handed out from 1 up and stay taken until deleted;
    /// matrices, state, colours and arrays are accepted and not kept, since nothing reads them.
    /// </summary>
    public static class GL
    {
        private static readonly object Gate = new object();
        private static readonly HashSet<int> Textures = new HashSet<int>();
        private static int _lastTexture;

        /// <summary>
        /// The texture bound by the last BindTexture (0 after it is deleted).
        /// </summary>
        public static int BoundTexture { get; private set; }

        public static void GenTextures(int n, int[] textures)
        {
            lock (Gate)
            {
                for (var i = 0; i < n; i++)
                {
                    textures[i] = ++_lastTexture;
                    Textures.Add(textures[i]);
                }
            }
        }

        public static void DeleteTextures(int n, int[] textures)
        {
            lock (Gate)
            {
                for (var i = 0; i < n; i++)
                {
                    Textures.Remove(textures[i]);
                    if (BoundTexture == textures[i])
                    {
                        BoundTexture = 0;
                    }
                }
            }
        }

        public static void BindTexture(All target, int texture)
        {
            lock (Gate)
            {
                BoundTexture = texture;
            }
        }

        public static void TexParameter(All target, All pname, float param)
        {
        }

        public static void TexParameterx(All target, All pname, int param)
        {
        }

        public static void MatrixMode(All mode)
        {
        }

        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }

        public static void LoadIdentity()
        {
        }

        public static void Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
        {
        }

        public static void Scale(float x, float y, float z)
        {
        }

        public static void Translate(float x, float y, float z)
        {
        }

        public static void Rotate(float angle, float x, float y, float z)
        {
        }

        public static void ClearColor(float red, float green, float blue, float alpha)
        {
        }

        public static void Clear(ClearBufferMask mask)
        {
        }

        public static void Enable(All cap)
        {
        }

        public static void Disable(All cap)
        {
        }

        public static void EnableClientState(All array)
        {
        }

        public static void DisableClientState(All array)
        {
        }

        public static void BlendFunc(All sfactor, All dfactor)
        {
        }

        public static void DepthMask(bool flag)
        {
        }

        public static void LineWidth(float width)
        {
        }

        public static void Color4(byte red, byte green, byte blue, byte alpha)
        {
        }

        public static void Color4(float red, float green, float blue, float alpha)
        {
        }

        public static void VertexPointer(int size, All type, int stride, float[] pointer)
        {
        }

        public static void TexCoordPointer(int size, All type, int stride, float[] pointer)
        {
        }

        public static void ColorPointer(int size, All type, int stride, byte[] pointer)
        {
        }

        public static void DrawArrays(All mode, int first, int count)
        {
        }

        public static void Flush()
        {
        }

        /// <summary>
        /// Nothing was drawn, so the pixels read are all zero (four bytes each).
        /// </summary>
        public static void ReadPixels(int x, int y, int width, int height, All format, All type, IntPtr pixels)
        {
            Marshal.Copy(new byte[width * height * 4], 0, pixels, width * height * 4);
        }
    }
}
