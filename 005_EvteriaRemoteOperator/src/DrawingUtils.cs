/*
 * Holds a 256-entry palette of packed colors, uses it to draw shapes through OpenGL ES 1.1 vertex
 * arrays, and turns device image buffers into 32-bit RGBA pixels. CreateColorTable must run before
 * any method that reads the palette: until then m_ColorTable is null and every lookup throws. Each
 * drawing method reduces its shape to a float vertex array plus either per-vertex RGBA bytes or
 * one Color. It hands that to DrawGLMatrix, which forwards to Drawer.Delegator and draws nothing
 * while that is null. Palette readers all take an entry's bytes 2, 1 and 0 as red, green and blue,
 * so the color lookups, the gradient shades and the 8-bit conversion agree on one layout. The
 * conversion helpers work on byte arrays alone: bit-plane reordering, row padding, bit and byte
 * inversion, and expanding 1, 8 and 16 bits per pixel to four bytes.
 */
using OpenTK.Graphics.ES11;
using System;
using System.Collections.Generic;
using System.Text;
using Xamarin.Forms;

using xForm = Xamarin.Forms;

namespace Evteria.RemoteOperator
{
    public static partial class DrawingUtils
    {
        #region Fields

        /// <summary>
        /// Palette of 256 packed entries, indexed by a one-byte color code. Each entry's top byte
        /// repeats its own index and its lower three bytes hold the color. On a little-endian
        /// platform BitConverter.GetBytes returns them as blue, green, red, index, which is why the
        /// readers below take bytes 2, 1, 0 as red, green, blue. Every static method here shares
        /// this array, and CreateColorTable replaces it as a whole each time it runs.
        /// </summary>
        private static uint[] m_ColorTable;

        #endregion Fields
        #region Public static properties

        /// <summary>
        /// Builds a new table on each call, replacing any earlier one. Later writes win: the
        /// default fill comes first, then the gradient and web entries, then the flat colors for
        /// indices 0 to 7, then appendWebColorsToPalette. Moving a block therefore changes the
        /// final value of any index that two blocks both write.
        /// </summary>
        public static void CreateColorTable()
        {
            // A new uint array starts all zero, so index 0, which the default loop skips, holds
            // zero until the flat color block sets it.
            m_ColorTable = new uint[0x100];

            // Default entry for indices 1 to 255, overwritten wherever a specific entry is written
            // below; it equals the flat entry for index 7.
            for (int i = 1; i <= 0xFF; i++)
                m_ColorTable[i] = 0x07000000;

            #region Ordinary colors: Gradients, Pivot Gradients and Web Colors

            // Gradient groups: each pivot entry at 0x60 to 0x68 (the en_GradientPivotColors
            // values) owns eight shades. The n-th pivot's shades sit at 16 + 8*n to 23 + 8*n, so
            // pivot 0x60 owns 0x10 to 0x17 and pivot 0x68 owns 0x50 to 0x57.
            // GetRgbOfGradientColorIndex and GetGradientColorIndex both depend on this spacing.
            m_ColorTable[(int)0x60] = 0x60D40000;
            m_ColorTable[(int)0x10] = 0x10A60C0C;
            m_ColorTable[(int)0x11] = 0x11B20D10;
            m_ColorTable[(int)0x12] = 0x12BD1012;
            m_ColorTable[(int)0x13] = 0x13CE0F0F;
            m_ColorTable[(int)0x14] = 0x14FA7C64;
            m_ColorTable[(int)0x15] = 0x15EA6A52;
            m_ColorTable[(int)0x16] = 0x16E25641;
            m_ColorTable[(int)0x17] = 0x17DF3F32;
            m_ColorTable[(int)0x61] = 0x6100BD3A;
            m_ColorTable[(int)0x18] = 0x18007A22;
            m_ColorTable[(int)0x19] = 0x1900882A;
            m_ColorTable[(int)0x1A] = 0x1A00952E;
            m_ColorTable[(int)0x1B] = 0x1B00A934;
            m_ColorTable[(int)0x1C] = 0x1C00F952;
            m_ColorTable[(int)0x1D] = 0x1D00EB4D;
            m_ColorTable[(int)0x1E] = 0x1E00DC48;
            m_ColorTable[(int)0x1F] = 0x1F00C942;
            m_ColorTable[(int)0x62] = 0x620000CF;
            m_ColorTable[(int)0x20] = 0x20000098;
            m_ColorTable[(int)0x21] = 0x2100009E;
            m_ColorTable[(int)0x22] = 0x220000AC;
            m_ColorTable[(int)0x23] = 0x230000BC;
            m_ColorTable[(int)0x24] = 0x24008CFD;
            m_ColorTable[(int)0x25] = 0x250070F3;
            m_ColorTable[(int)0x26] = 0x260057E8;
            m_ColorTable[(int)0x27] = 0x270043D0;
            m_ColorTable[(int)0x63] = 0x63C0C000;
            m_ColorTable[(int)0x28] = 0x289A9A00;
            m_ColorTable[(int)0x29] = 0x29A2A200;
            m_ColorTable[(int)0x2A] = 0x2AACAC00;
            m_ColorTable[(int)0x2B] = 0x2BB6B600;
            m_ColorTable[(int)0x2C] = 0x2CF1F100;
            m_ColorTable[(int)0x2D] = 0x2DE6E600;
            m_ColorTable[(int)0x2E] = 0x2ED9D900;
            m_ColorTable[(int)0x2F] = 0x2FCFCF00;
            m_ColorTable[(int)0x64] = 0x64C0C0C0;
            m_ColorTable[(int)0x30] = 0x309A9A9A;
            m_ColorTable[(int)0x31] = 0x31A2A2A2;
            m_ColorTable[(int)0x32] = 0x32ACACAC;
            m_ColorTable[(int)0x33] = 0x33B6B6B6;
            m_ColorTable[(int)0x34] = 0x34F1F1F1;
            m_ColorTable[(int)0x35] = 0x35E6E6E6;
            m_ColorTable[(int)0x36] = 0x36D9D9D9;
            m_ColorTable[(int)0x37] = 0x37CFCFCF;
            m_ColorTable[(int)0x65] = 0x65AFAFAF;
            m_ColorTable[(int)0x38] = 0x38686868;
            m_ColorTable[(int)0x39] = 0x39777777;
            m_ColorTable[(int)0x3A] = 0x3A8A8A8A;
            m_ColorTable[(int)0x3B] = 0x3BA7A7A7;
            m_ColorTable[(int)0x3C] = 0x3CD7D7D7;
            m_ColorTable[(int)0x3D] = 0x3DCFCFCF;
            m_ColorTable[(int)0x3E] = 0x3EC5C5C5;
            m_ColorTable[(int)0x3F] = 0x3FB9B9B9;
            m_ColorTable[(int)0x66] = 0x66828282;
            m_ColorTable[(int)0x40] = 0x40595959;
            m_ColorTable[(int)0x41] = 0x41656565;
            m_ColorTable[(int)0x42] = 0x42717171;
            m_ColorTable[(int)0x43] = 0x437D7D7D;
            m_ColorTable[(int)0x44] = 0x44B2B2B2;
            m_ColorTable[(int)0x45] = 0x45ABABAB;
            m_ColorTable[(int)0x46] = 0x46929292;
            m_ColorTable[(int)0x47] = 0x47898989;
            m_ColorTable[(int)0x67] = 0x67849BC4;
            m_ColorTable[(int)0x48] = 0x48314A84;
            m_ColorTable[(int)0x49] = 0x49455F97;
            m_ColorTable[(int)0x4A] = 0x4A5A74A8;
            m_ColorTable[(int)0x4B] = 0x4B6F88B7;
            m_ColorTable[(int)0x4C] = 0x4CC0CFE3;
            m_ColorTable[(int)0x4D] = 0x4DB4C5DD;
            m_ColorTable[(int)0x4E] = 0x4EA6B9D6;
            m_ColorTable[(int)0x4F] = 0x4F96ABCE;
            m_ColorTable[(int)0x68] = 0x683F64A3;
            m_ColorTable[(int)0x50] = 0x50081953;
            m_ColorTable[(int)0x51] = 0x51102868;
            m_ColorTable[(int)0x52] = 0x521C3A7D;
            m_ColorTable[(int)0x53] = 0x532D4F91;
            m_ColorTable[(int)0x54] = 0x548EACD3;
            m_ColorTable[(int)0x55] = 0x557B9CCA;
            m_ColorTable[(int)0x56] = 0x56678BBF;
            m_ColorTable[(int)0x57] = 0x575378B2;
            // Index 0x58 is the en_GradientPivotColors.SkinPage entry. It has no shade group and
            // lies outside the 0x60 to 0x68 range that ConvertFlatColorToClosestGradientColor
            // searches.
            m_ColorTable[(int)0x58] = 0x5829426B;

            //Web Colors
            m_ColorTable[9] = 0x09FFFF99;
            m_ColorTable[10] = 0x0AFFFF66;
            m_ColorTable[11] = 0x0BFFFF33;
            m_ColorTable[12] = 0x0CFFCCFF;
            m_ColorTable[13] = 0x0DFFCCCC;
            m_ColorTable[14] = 0x0EFFCC99;
            m_ColorTable[15] = 0x0FFFCC66;
            // Web entries fill the indices left between the groups: 9 to 15 above, then 0x59 to
            // 0x5F and 0x69 to 0xFF here, with index 8 added by appendWebColorsToPalette.
            m_ColorTable[0x59] = 0x59FFCC00;
            m_ColorTable[0x5A] = 0x5AFF99FF;
            m_ColorTable[0x5B] = 0x5BFF99CC;
            m_ColorTable[0x5C] = 0x5CFF9999;
            m_ColorTable[0x5D] = 0x5DFF9966;
            m_ColorTable[0x5E] = 0x5EFF9933;
            m_ColorTable[0x5F] = 0x5FFF66FF;

            m_ColorTable[0x69] = 0x69FF66CC;
            m_ColorTable[0x6A] = 0x6AFF6699;
            m_ColorTable[0x6B] = 0x6BFF6666;
            m_ColorTable[0x6C] = 0x6CFF6600;
            m_ColorTable[0x6D] = 0x6DFF33FF;
            m_ColorTable[0x6E] = 0x6EFF3399;
            m_ColorTable[0x6F] = 0x6FFF3366;
            m_ColorTable[0x70] = 0x70FF3300;
            m_ColorTable[0x71] = 0x71FF00CC;
            m_ColorTable[0x72] = 0x72FF0099;
            m_ColorTable[0x73] = 0x73FF0066;
            m_ColorTable[0x74] = 0x74FF0033;
            m_ColorTable[0x75] = 0x75CCFFFF;
            m_ColorTable[0x76] = 0x76CCFFCC;
            m_ColorTable[0x77] = 0x77CCFF99;
            m_ColorTable[0x78] = 0x78CCFF66;
            m_ColorTable[0x79] = 0x79CCFF00;
            m_ColorTable[0x7A] = 0x7ACCCCFF;
            m_ColorTable[0x7B] = 0x7BCCCC99;
            m_ColorTable[0x7C] = 0x7CCCCC66;
            m_ColorTable[0x7D] = 0x7DCCCC33;
            m_ColorTable[0x7E] = 0x7ECC99FF;
            m_ColorTable[0x7F] = 0x7FCC99CC;
            m_ColorTable[0x80] = 0x80CC9999;
            m_ColorTable[0x81] = 0x81CC9966;
            m_ColorTable[0x82] = 0x82CC9900;
            m_ColorTable[0x83] = 0x83CC66FF;
            m_ColorTable[0x84] = 0x84CC66CC;
            m_ColorTable[0x85] = 0x85CC6699;
            m_ColorTable[0x86] = 0x86CC6666;
            m_ColorTable[0x87] = 0x87CC6633;
            m_ColorTable[0x88] = 0x88CC33CC;
            m_ColorTable[0x89] = 0x89CC3399;
            m_ColorTable[0x8A] = 0x8ACC3366;
            m_ColorTable[0x8B] = 0x8BCC3300;
            m_ColorTable[0x8C] = 0x8CCC00FF;
            m_ColorTable[0x8D] = 0x8DCC00CC;
            m_ColorTable[0x8E] = 0x8ECC0099;
            m_ColorTable[0x8F] = 0x8FCC0066;
            m_ColorTable[0x90] = 0x90CC0033;
            m_ColorTable[0x91] = 0x9199FFFF;
            m_ColorTable[0x92] = 0x9299FFCC;
            m_ColorTable[0x93] = 0x9399FF99;
            m_ColorTable[0x94] = 0x9499FF66;
            m_ColorTable[0x95] = 0x9599FF00;
            m_ColorTable[0x96] = 0x9699CCFF;
            m_ColorTable[0x97] = 0x9799CCCC;
            m_ColorTable[0x98] = 0x9899CC99;
            m_ColorTable[0x99] = 0x9999CC66;
            m_ColorTable[0x9A] = 0x9A99CC33;
            m_ColorTable[0x9B] = 0x9B9999FF;
            m_ColorTable[0x9C] = 0x9C9999CC;
            m_ColorTable[0x9D] = 0x9D999966;
            m_ColorTable[0x9E] = 0x9E999900;
            m_ColorTable[0x9F] = 0x9F9966FF;
            m_ColorTable[0xA0] = 0xA09966CC;
            m_ColorTable[0xA1] = 0xA1996699;
            m_ColorTable[0xA2] = 0xA2996666;
            m_ColorTable[0xA3] = 0xA3996633;
            m_ColorTable[0xA4] = 0xA49933FF;
            m_ColorTable[0xA5] = 0xA59933CC;
            m_ColorTable[0xA6] = 0xA6993399;
            m_ColorTable[0xA7] = 0xA7993366;
            m_ColorTable[0xA8] = 0xA8993300;
            m_ColorTable[0xA9] = 0xA99900CC;
            m_ColorTable[0xAA] = 0xAA990099;
            m_ColorTable[0xAB] = 0xAB990066;
            m_ColorTable[0xAC] = 0xAC990033;
            m_ColorTable[0xAD] = 0xAD66FFFF;
            m_ColorTable[0xAE] = 0xAE66FFCC;
            m_ColorTable[0xAF] = 0xAF66FF99;
            m_ColorTable[0xB0] = 0xB066FF66;
            m_ColorTable[0xB1] = 0xB166FF00;
            m_ColorTable[0xB2] = 0xB266CCFF;
            m_ColorTable[0xB3] = 0xB366CCCC;
            m_ColorTable[0xB4] = 0xB466CC99;
            m_ColorTable[0xB5] = 0xB566CC66;
            m_ColorTable[0xB6] = 0xB666CC33;
            m_ColorTable[0xB7] = 0xB76699FF;
            m_ColorTable[0xB8] = 0xB86699CC;
            m_ColorTable[0xB9] = 0xB9669999;
            m_ColorTable[0xBA] = 0xBA669966;
            m_ColorTable[0xBB] = 0xBB669900;
            m_ColorTable[0xBC] = 0xBC6666FF;
            m_ColorTable[0xBD] = 0xBD6666CC;
            m_ColorTable[0xBE] = 0xBE666699;
            m_ColorTable[0xBF] = 0xBF666633;
            m_ColorTable[0xC0] = 0xC06633FF;
            m_ColorTable[0xC1] = 0xC16633CC;
            m_ColorTable[0xC2] = 0xC2663399;
            m_ColorTable[0xC3] = 0xC3663366;
            m_ColorTable[0xC4] = 0xC4663300;
            m_ColorTable[0xC5] = 0xC56600FF;
            m_ColorTable[0xC6] = 0xC66600CC;
            m_ColorTable[0xC7] = 0xC7660099;
            m_ColorTable[0xC8] = 0xC8660033;
            m_ColorTable[0xC9] = 0xC933FFFF;
            m_ColorTable[0xCA] = 0xCA33FFCC;
            m_ColorTable[0xCB] = 0xCB33FF99;
            m_ColorTable[0xCC] = 0xCC33FF66;
            m_ColorTable[0xCD] = 0xCD33FF00;
            m_ColorTable[0xCE] = 0xCE33CCFF;
            m_ColorTable[0xCF] = 0xCF33CCCC;
            m_ColorTable[0xD0] = 0xD033CC99;
            m_ColorTable[0xD1] = 0xD133CC66;
            m_ColorTable[0xD2] = 0xD233CC33;
            m_ColorTable[0xD3] = 0xD33399FF;
            m_ColorTable[0xD4] = 0xD43399CC;
            m_ColorTable[0xD5] = 0xD5339999;
            m_ColorTable[0xD6] = 0xD6339966;
            m_ColorTable[0xD7] = 0xD7339900;
            m_ColorTable[0xD8] = 0xD83366FF;
            m_ColorTable[0xD9] = 0xD93366CC;
            m_ColorTable[0xDA] = 0xDA336699;
            m_ColorTable[0xDB] = 0xDB336666;
            m_ColorTable[0xDC] = 0xDC336633;
            m_ColorTable[0xDD] = 0xDD3333FF;
            m_ColorTable[0xDE] = 0xDE3333CC;
            m_ColorTable[0xDF] = 0xDF333399;
            m_ColorTable[0xE0] = 0xE0333366;
            m_ColorTable[0xE1] = 0xE1333300;
            m_ColorTable[0xE2] = 0xE23300FF;
            m_ColorTable[0xE3] = 0xE33300CC;
            m_ColorTable[0xE4] = 0xE4330099;
            m_ColorTable[0xE5] = 0xE5330066;
            m_ColorTable[0xE6] = 0xE6330033;
            m_ColorTable[0xE7] = 0xE700FFCC;
            m_ColorTable[0xE8] = 0xE800FF99;
            m_ColorTable[0xE9] = 0xE900FF66;
            m_ColorTable[0xEA] = 0xEA00FF33;
            m_ColorTable[0xEB] = 0xEB00CCFF;
            m_ColorTable[0xEC] = 0xEC00CCCC;
            m_ColorTable[0xED] = 0xED00CC99;
            m_ColorTable[0xEE] = 0xEE00CC66;
            m_ColorTable[0xEF] = 0xEF00CC00;
            m_ColorTable[0xF0] = 0xF00099FF;
            m_ColorTable[0xF1] = 0xF10099CC;
            m_ColorTable[0xF2] = 0xF2009999;
            m_ColorTable[0xF3] = 0xF3009966;
            m_ColorTable[0xF4] = 0xF4FFCC33;
            m_ColorTable[0xF5] = 0xF50066FF;
            m_ColorTable[0xF6] = 0xF60066CC;
            m_ColorTable[0xF7] = 0xF7006699;
            m_ColorTable[0xF8] = 0xF8006666;
            m_ColorTable[0xF9] = 0xF9006600;
            m_ColorTable[0xFA] = 0xFA0033CC;
            m_ColorTable[0xFB] = 0xFB003399;
            m_ColorTable[0xFC] = 0xFC003366;
            m_ColorTable[0xFD] = 0xFD003300;
            m_ColorTable[0xFE] = 0xFE333333;
            m_ColorTable[0xFF] = 0xFF000066;

            #endregion Ordinary colors: Gradients, Pivot Gradients and Web Colors

            #region flat colors

            // Flat colors occupy indices 0 to 7, the en_FlatColors values. They are written after
            // the default loop, so index 0 gets its entry here.
            m_ColorTable[(int)0x00] = (uint)0x00FF0000;
            m_ColorTable[(int)0x01] = (uint)0x0100FF00;
            m_ColorTable[(int)0x02] = (uint)0x020000FF;
            m_ColorTable[(int)0x03] = (uint)0x03FFFF00;
            m_ColorTable[(int)0x04] = (uint)0x04FF00FF;
            m_ColorTable[(int)0x05] = (uint)0x0500FFFF;
            m_ColorTable[(int)0x06] = (uint)0x06FFFFFF;
            m_ColorTable[(int)0x07] = (uint)0x07000000;

            #endregion flat colors

            // Called last, so index 8, which nothing earlier in this method writes, receives its
            // entry, and every index this helper writes keeps the helper's value.
            appendWebColorsToPalette();
        }

        /// <summary>
        /// Maps a palette entry to the gradient pivot nearest to it. For each pivot from
        /// en_GradientPivotColors.Red (0x60) to SkinButton (0x68) it computes a weighted sum of
        /// squared differences over the three low bytes and keeps the smallest. The comparison is
        /// strict, so on a tie the lower pivot index wins, and SkinPage (0x58) is never returned.
        /// flatColorIndex must be 0 to 255 or the table lookup throws.
        /// </summary>
        internal static int ConvertFlatColorToClosestGradientColor(int flatColorIndex)
        {
            // These three-byte arrays are replaced by the four-byte arrays that
            // BitConverter.GetBytes returns; only elements 0 to 2 are read.
            byte[] argbColor = new byte[3], argbGradientPivot = new byte[3];
            int i;
            // Starts above any reachable distance. The weights add up to 1, so the largest
            // possible distance is 0.30*255^2 + 0.59*255^2 + 0.11*255^2 = 65025. The first pivot
            // therefore always replaces this value, and closestGradIndex never stays 0.
            double distance, minDistance = 9.9e10;

            int closestGradIndex = 0;
            argbColor = BitConverter.GetBytes(m_ColorTable[flatColorIndex]);

            // Color method is: Red channel: 0.30; Green channel: 0.59; and Blue channel: 0.11.

            for (i = (int)en_GradientPivotColors.Red; i <= (int)en_GradientPivotColors.SkinButton; i++)
            {
                argbGradientPivot = BitConverter.GetBytes(m_ColorTable[i]);
                // The weights 0.30, 0.59 and 0.11 apply to bytes 0, 1 and 2 of the entry, in that
                // order. Example: entry bytes (10, 20, 30) against pivot bytes (0, 20, 40) give
                // 0.30*100 + 0.59*0 + 0.11*100 = 41.
                distance = 0.30 * Math.Pow((argbColor[0] - argbGradientPivot[0]), 2) +
                           0.59 * Math.Pow((argbColor[1] - argbGradientPivot[1]), 2) +
                           0.11 * Math.Pow((argbColor[2] - argbGradientPivot[2]), 2);
                // Strict less-than keeps the earlier pivot when two distances are equal.
                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestGradIndex = i;
                }
            }

            return closestGradIndex;
        }

        /// <summary>
        /// Returns the opaque color of one palette entry. Byte 2 becomes red, byte 1 green and byte
        /// 0 blue, and the top byte (the entry's own index) is dropped. Color.FromRgb with int
        /// arguments scales 0-255 into Color's 0-1 components. An index outside 0 to 255 throws.
        /// </summary>
        internal static Color GetRgbFromColorTable(int indexInColorTable)
        {
            byte[] argbColor = new byte[3];

            argbColor = BitConverter.GetBytes(m_ColorTable[indexInColorTable]);

            return Color.FromRgb(argbColor[2], argbColor[1], argbColor[0]);
        }

        /// <summary>
        /// Returns shade gradIndex of a pivot's group, where gradIndex is meant to run 1 to 8. The
        /// entry read is group start + gradIndex - 1, so Red with gradIndex 1 reads 16 (0x10) and
        /// with 8 reads 23 (0x17). A gradIndex outside 1 to 8 reads a neighbouring group, or throws
        /// past the ends of the table. SkinPage and any other unlisted value fall through the
        /// switch and return black from the zeroed array.
        /// </summary>
        internal static Color GetRgbOfGradientColorIndex(int gradIndex, DrawingUtils.en_GradientPivotColors gradientPivotColor)
        {
            byte[] argbColor = new byte[3];

            switch (gradientPivotColor)
            {
                case en_GradientPivotColors.Red:
                    argbColor = BitConverter.GetBytes(m_ColorTable[gradIndex + 16 - 1]);
                    break;
                case en_GradientPivotColors.Green:
                    argbColor = BitConverter.GetBytes(m_ColorTable[gradIndex + 24 - 1]);
                    break;
                case en_GradientPivotColors.Blue:
                    argbColor = BitConverter.GetBytes(m_ColorTable[gradIndex + 32 - 1]);
                    break;
                case en_GradientPivotColors.Yellow:
                    argbColor = BitConverter.GetBytes(m_ColorTable[gradIndex + 40 - 1]);
                    break;
                case en_GradientPivotColors.GrayLight:
                    argbColor = BitConverter.GetBytes(m_ColorTable[gradIndex + 48 - 1]);
                    break;
                case en_GradientPivotColors.GrayNormal:
                    argbColor = BitConverter.GetBytes(m_ColorTable[gradIndex + 56 - 1]);
                    break;
                case en_GradientPivotColors.GrayDark:
                    argbColor = BitConverter.GetBytes(m_ColorTable[gradIndex + 64 - 1]);
                    break;
                case en_GradientPivotColors.SkinFrame:
                    argbColor = BitConverter.GetBytes(m_ColorTable[gradIndex + 72 - 1]);
                    break;
                case en_GradientPivotColors.SkinButton:
                    argbColor = BitConverter.GetBytes(m_ColorTable[gradIndex + 80 - 1]);
                    break;
            }

            return Color.FromRgb(argbColor[2], argbColor[1], argbColor[0]);
        }

        /// <summary>
        /// Index-only counterpart of GetRgbOfGradientColorIndex with the same group starts, so the
        /// two must change together. Example: GrayDark with gradIndex 3 gives 3 + 64 - 1 = 66
        /// (0x42). Unlisted values such as SkinPage return 0, which is also the index of the first
        /// flat color.
        /// </summary>
        internal static int GetGradientColorIndex(int gradIndex, DrawingUtils.en_GradientPivotColors gradientPivotColor)
        {
            switch (gradientPivotColor)
            {
                case en_GradientPivotColors.Red:
                    return gradIndex + 16 - 1;
                case en_GradientPivotColors.Green:
                    return gradIndex + 24 - 1;
                case en_GradientPivotColors.Blue:
                    return gradIndex + 32 - 1;
                case en_GradientPivotColors.Yellow:
                    return gradIndex + 40 - 1;
                case en_GradientPivotColors.GrayLight:
                    return gradIndex + 48 - 1;
                case en_GradientPivotColors.GrayNormal:
                    return gradIndex + 56 - 1;
                case en_GradientPivotColors.GrayDark:
                    return gradIndex + 64 - 1;
                case en_GradientPivotColors.SkinFrame:
                    return gradIndex + 72 - 1;
                case en_GradientPivotColors.SkinButton:
                    return gradIndex + 80 - 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns the pivot entry itself: each case reads the entry whose index is the enum value.
        /// SkinPage is not listed and yields black from the zeroed array.
        /// </summary>
        internal static Color GetRgbOfGradientPivotColor(DrawingUtils.en_GradientPivotColors gradientPivotColor)
        {
            byte[] argbColor = new byte[3];
            switch (gradientPivotColor)
            {
                case en_GradientPivotColors.Red:
                    argbColor = BitConverter.GetBytes(m_ColorTable[(int)en_GradientPivotColors.Red]);
                    break;
                case en_GradientPivotColors.Green:
                    argbColor = BitConverter.GetBytes(m_ColorTable[(int)en_GradientPivotColors.Green]);
                    break;
                case en_GradientPivotColors.Blue:
                    argbColor = BitConverter.GetBytes(m_ColorTable[(int)en_GradientPivotColors.Blue]);
                    break;
                case en_GradientPivotColors.Yellow:
                    argbColor = BitConverter.GetBytes(m_ColorTable[(int)en_GradientPivotColors.Yellow]);
                    break;
                case en_GradientPivotColors.GrayLight:
                    argbColor = BitConverter.GetBytes(m_ColorTable[(int)en_GradientPivotColors.GrayLight]);
                    break;
                case en_GradientPivotColors.GrayNormal:
                    argbColor = BitConverter.GetBytes(m_ColorTable[(int)en_GradientPivotColors.GrayNormal]);
                    break;
                case en_GradientPivotColors.GrayDark:
                    argbColor = BitConverter.GetBytes(m_ColorTable[(int)en_GradientPivotColors.GrayDark]);
                    break;
                case en_GradientPivotColors.SkinFrame:
                    argbColor = BitConverter.GetBytes(m_ColorTable[(int)en_GradientPivotColors.SkinFrame]);
                    break;
                case en_GradientPivotColors.SkinButton:
                    argbColor = BitConverter.GetBytes(m_ColorTable[(int)en_GradientPivotColors.SkinButton]);
                    break;
            }

            return Color.FromRgb(argbColor[2], argbColor[1], argbColor[0]);
        }

        /// <summary>
        /// Per-vertex overload. points holds two floats per vertex, and colors holds four bytes
        /// (red, green, blue, alpha) per vertex in the same order. While Drawer.Delegator is null
        /// the call does nothing, so drawing before it is set is silently skipped.
        /// </summary>
        internal static void DrawGLMatrix(float[] points, byte[] colors, All drawType)
        {
            if (Drawer.Delegator != null)
                Drawer.Delegator.DrawGLMatrixCurrentColorDel(points, colors, drawType);
        }

        /// <summary>
        /// Single-color overload that also takes a pen width; the ellipse and rounded-rectangle
        /// methods use it. Like the other overload, it does nothing while Drawer.Delegator is null.
        /// </summary>
        internal static void DrawGLMatrix(float[] points, Color color, All drawType, float penWidth = 1)
        {
            if (Drawer.Delegator != null)
                Drawer.Delegator.DrawGLMatrixDel(points, color, drawType, penWidth);
        }

        /// <summary>
        /// Draws a bevelled button: four trapezoids 4 units deep along the bottom, right, top and
        /// left edges, then a flat center in the pivot color. Each trapezoid has one shade on its
        /// outer edge and another on its inner edge. Unpressed uses shades 1 to 4 on the bottom and
        /// right and 5 to 8 on the top and left; Pressed reverses them to 8 to 5 and 4 to 1. Any
        /// other en_ButtonState skips the edges and draws only the center.
        /// </summary>
        internal static void DrawRectangleWithGradientEdges(int left, int top, int width, int height, DrawingUtils.en_GradientPivotColors gradColor, DrawingUtils.en_ButtonState btnState)
        {
            // x1 and y1 are the far corner. Example: left 10, top 20, width 100, height 40 gives
            // an outer box from (10, 20) to (110, 60) and a center from (14, 24) to (106, 56). A
            // width or height under 8 gives the center a negative size.
            int x = left, y = top, x1 = left + width, y1 = top + height;

            switch (btnState)
            {
                case en_ButtonState.Unpressed:
                    // Bottom edge: the outer corners (x, y1) and (x1, y1) are followed by the
                    // inner corners pulled in by 4. The points are listed so they go round the
                    // trapezoid, as DrawQuad's fan needs.
                    DrawQuad(new Point(x, y1), new Point(x1, y1), new Point(x1 - 4, y1 - 4), new Point(x + 4, y1 - 4), GetRgbOfGradientColorIndex(1, gradColor), GetRgbOfGradientColorIndex(4, gradColor));

                    DrawQuad(new Point(x1, y1), new Point(x1, y), new Point(x1 - 4, y + 4), new Point(x1 - 4, y1 - 4), GetRgbOfGradientColorIndex(1, gradColor), GetRgbOfGradientColorIndex(4, gradColor));

                    DrawQuad(new Point(x, y), new Point(x1, y), new Point(x1 - 4, y + 4), new Point(x + 4, y + 4), GetRgbOfGradientColorIndex(5, gradColor), GetRgbOfGradientColorIndex(8, gradColor));

                    DrawQuad(new Point(x, y), new Point(x, y1), new Point(x + 4, y1 - 4), new Point(x + 4, y + 4), GetRgbOfGradientColorIndex(5, gradColor), GetRgbOfGradientColorIndex(8, gradColor));
                    break;
                case en_ButtonState.Pressed:                
                    DrawQuad(new Point(x, y1), new Point(x1, y1), new Point(x1 - 4, y1 - 4), new Point(x + 4, y1 - 4), GetRgbOfGradientColorIndex(8, gradColor), GetRgbOfGradientColorIndex(5, gradColor));

                    DrawQuad(new Point(x1, y1), new Point(x1, y), new Point(x1 - 4, y + 4), new Point(x1 - 4, y1 - 4), GetRgbOfGradientColorIndex(8, gradColor), GetRgbOfGradientColorIndex(5, gradColor));

                    DrawQuad(new Point(x, y), new Point(x1, y), new Point(x1 - 4, y + 4), new Point(x + 4, y + 4), GetRgbOfGradientColorIndex(4, gradColor), GetRgbOfGradientColorIndex(1, gradColor));

                    DrawQuad(new Point(x, y), new Point(x, y1), new Point(x + 4, y1 - 4), new Point(x + 4, y + 4), GetRgbOfGradientColorIndex(4, gradColor), GetRgbOfGradientColorIndex(1, gradColor));
                    break;
            }
            // The center starts where the trapezoids' inner edges end, so this inset of 4 and the
            // 4 in the corner offsets above must stay equal.
            DrawFlatRectangle(x + 4, y + 4, width - 8, height - 8, GetRgbOfGradientPivotColor(gradColor));
        }

        /// <summary>
        /// Fills a four-point shape as a triangle fan from p1, so p1 to p4 must go round the
        /// outline in order. p1 and p2 take color c1, and p3 and p4 take c2. Each Color component
        /// (0 to 1) is multiplied by 255 and cast to a byte, so 1.0 becomes 255 and 0.5 becomes
        /// 127.
        /// </summary>
        internal static void DrawQuad(Point p1, Point p2, Point p3, Point p4, Color c1, Color c2)
        {
            byte[] col = new byte[] { (byte)(c1.R * 255), (byte)(c1.G * 255), (byte)(c1.B * 255), (byte)(c1.A * 255),
                                      (byte)(c1.R * 255), (byte)(c1.G * 255), (byte)(c1.B * 255), (byte)(c1.A * 255),
                                      (byte)(c2.R * 255), (byte)(c2.G * 255), (byte)(c2.B * 255), (byte)(c2.A * 255),
                                      (byte)(c2.R * 255), (byte)(c2.G * 255), (byte)(c2.B * 255), (byte)(c2.A * 255) };

            DrawGLMatrix(new float[] { (float)p1.X, (float)p1.Y,
                                       (float)p2.X, (float)p2.Y,
                                       (float)p3.X, (float)p3.Y,
                                       (float)p4.X, (float)p4.Y }, col, All.TriangleFan);
        }

        internal static void DrawLine(Point pt1, Point pt2, Color color, float penWidth)
        {
            DrawLine((float)pt1.X, (float)pt1.Y, (float)pt2.X, (float)pt2.Y, color, penWidth);
        }

        /// <summary>
        /// Palette overloads resolve colorIndex with GetRgbFromColorTable, so the index must be 0
        /// to 255 and the table must already exist.
        /// </summary>
        internal static void DrawLine(int x1, int y1, int x2, int y2, int colorIndex, float penWidth)
        {
            DrawLine((float)x1, (float)y1, (float)x2, (float)y2, GetRgbFromColorTable(colorIndex), penWidth);
        }

        internal static void DrawLine(double x1, double y1, double x2, double y2, int colorIndex, float penWidth)
        {
            DrawLine((float)x1, (float)y1, (float)x2, (float)y2, GetRgbFromColorTable(colorIndex), penWidth);
        }

        internal static void DrawLine(Point pt1, Point pt2, int colorIndex, float penWidth)
        {
            DrawLine((float)pt1.X, (float)pt1.Y, (float)pt2.X, (float)pt2.Y, GetRgbFromColorTable(colorIndex), penWidth);
        }

        /// <summary>
        /// Draws a line of thickness penWidth as a filled rectangle. The four corners sit
        /// penWidth/2 to either side of each end point, measured perpendicular to the line, and are
        /// drawn as the fan a, c, d, b, which goes round the rectangle. A zero-length line gives a
        /// shape with no area.
        /// </summary>
        internal static void DrawLine(float x1, float y1, float x2, float y2, Color color, float penWidth)
        {
            // angle is the line's direction plus a quarter turn. The sin-based and cos-based half
            // widths are applied crosswise below (deltaY to x, deltaX to y), which puts the
            // corners on the perpendicular. Example: (0, 0) to (10, 0) with penWidth 2 gives
            // deltaX 1 and deltaY about 0, so a = (0, -1), b = (0, 1), c = (10, -1), d = (10, 1).
            var angle = Math.Atan2(y2 - y1, x2 - x1) + Math.PI / 2;
            var deltaX = Math.Sin(angle) * penWidth / 2.0;
            var deltaY = Math.Cos(angle) * penWidth / 2.0;

            var a = new Point(x1 - deltaY, y1 - deltaX);
            var b = new Point(x1 + deltaY, y1 + deltaX);
            var c = new Point(x2 - deltaY, y2 - deltaX);
            var d = new Point(x2 + deltaY, y2 + deltaX);

            // Moves all four corners by a's distance from its rounded coordinates, always in the
            // positive direction, so the rectangle shifts without changing shape. Example:
            // penWidth 3 on that horizontal line puts a at y -1.5, which rounds away from zero to
            // -2. dY is then 0.5, every corner moves +0.5 in y, and a ends at -1.
            var dX = Math.Abs(a.X - Math.Round(a.X, 0, MidpointRounding.AwayFromZero));
            var dY = Math.Abs(a.Y - Math.Round(a.Y, 0, MidpointRounding.AwayFromZero));

            a = a.Offset(dX, dY);
            b = b.Offset(dX, dY);
            c = c.Offset(dX, dY);
            d = d.Offset(dX, dY);

            // The same color on all four vertices gives a solid fill.
            byte[] cols = new byte[] { (byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255),
                                       (byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255),
                                       (byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255),
                                       (byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255) };
            DrawGLMatrix(new float[] { (float)a.X, (float)a.Y,
                                       (float)c.X, (float)c.Y,
                                       (float)d.X, (float)d.Y,
                                       (float)b.X, (float)b.Y}, cols, All.TriangleFan);
        }

        internal static void DrawPixel(Point pt1, int colorIndex)
        {
            DrawPixel((float)pt1.X, (float)pt1.Y, GetRgbFromColorTable(colorIndex));
        }

        internal static void DrawPixel(Point pt1, Color color)
        {
            DrawPixel((float)pt1.X, (float)pt1.Y, color);
        }

        internal static void DrawPixel(int left, int top, int colorIndex)
        {
            DrawPixel((float)left, (float)top, GetRgbFromColorTable(colorIndex));
        }

        /// <summary>
        /// Sends a single vertex drawn as All.Points, with its color scaled from 0-1 components to
        /// bytes like the other shapes.
        /// </summary>
        internal static void DrawPixel(float x, float y, Color color)
        {
            byte[] cols = new byte[] { (byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255) };
            DrawGLMatrix(new float[] { x, y }, cols, All.Points);
        }

        internal static void DrawHollowRectangle(int left, int top, int width, int height, Color color, float penWidth)
        {
        }

        internal static void DrawHollowRectangle(int left, int top, int width, int height, int colorIndex, float penWidth)
        {
        }

        /// <summary>
        /// Fills an axis-aligned rectangle with one color as a triangle strip. The corner order
        /// (left, top+height), (left+width, top+height), (left, top), (left+width, top) makes the
        /// two strip triangles p1-p2-p3 and p2-p3-p4 share the diagonal p2-p3. Together they cover
        /// the rectangle without overlapping. Listing the corners round the edges instead would
        /// leave part of it uncovered.
        /// </summary>
        public static void DrawFlatRectangle(double left, double top, double width, double height, Color color)
        {
            Point p1 = new Point(left, top + height);
            Point p2 = new Point(left + width, top + height);
            Point p3 = new Point(left, top);
            Point p4 = new Point(left + width, top);
            byte[] cols = new byte[] { (byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255),
                                       (byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255),
                                       (byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255),
                                       (byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255) };
            DrawGLMatrix(new float[] { (float)p1.X, (float)p1.Y, 
                                       (float)p2.X, (float)p2.Y, 
                                       (float)p3.X, (float)p3.Y,
                                       (float)p4.X, (float)p4.Y}, cols, All.TriangleStrip);

        }

        /// <summary>
        /// Palette overload; colorIndex goes through GetRgbFromColorTable.
        /// </summary>
        internal static void DrawFlatRectangle(double left, double top, double width, double height, int colorIndex)
        {
            DrawFlatRectangle(left, top, width, height, GetRgbFromColorTable(colorIndex));
        }

        
        internal static void DrawEllipse(int left, int top, int width, int height, int colorIndex, float penWidth)
        {
           DrawEllipse(left, top, width, height, GetRgbFromColorTable(colorIndex), penWidth);
        }

        /// <summary>
        /// The 360 edge points are drawn as a triangle fan from the first edge point, which fills
        /// the convex outline. Example: x 10.7 and diameter 9.9 become left 10 and diameter 9.
        /// </summary>
        internal static void DrawSolidCircle(float x, float y, float diameter, int ballColor)
        {
            // Draws the circle filled. The position and diameter are truncated to integers.
            DrawEllipse((int)x, (int)y, (int)diameter, (int)diameter, GetRgbFromColorTable(ballColor), 1, All.TriangleFan);
        }


        /// <summary>
        /// Center and radii come from integer halves of width and height. Example: width 7 gives
        /// halfWidth 3 and a center at left + 3, so the points span left to left + 6. drawType
        /// chooses between an outline (the default LineLoop, which joins the last point back to the
        /// first) and a fill.
        /// </summary>
        internal static void DrawEllipse(int left, int top, int width, int height, Color color, float penWidth = 1, All drawType = All.LineLoop)
        {
            int halfWidth = width / 2;
            int halfHeight = height / 2;
            // One vertex per degree, 360 vertices of x and y pairs, drawn as a closed line loop
            // (or, for a solid circle, as a filled fan).
            float[] mat = new float[720];
            for (int i = 0; i < 360; i++)
            {

                // x is the angle in radians for degree i; cos sets the x coordinate and sin the y
                // coordinate, so i = 0 is the point (left + 2*halfWidth, top + halfHeight).
                var x = i * System.Math.PI / 180.0;
                mat[i * 2] = (float)(System.Math.Cos(x) * halfWidth + left + halfWidth);
                mat[i * 2 + 1] = (float)(System.Math.Sin(x) * halfHeight + top + halfHeight);
            }

            DrawGLMatrix(mat, color, drawType, penWidth);
        }

        /// <summary>
        /// Outlines a rounded rectangle from four quarter-ellipse arcs of 90 points each, joined by
        /// LineLoop into one closed shape, with radii width/4 and height/4. The arc centers sit at
        /// left + rad or left + 3*rad across and at top + rad2 or top + 3*rad2 down, so the outline
        /// spans 4*rad by 4*rad2. Example: width 10 gives rad 2, so the shape spans left to left +
        /// 8, and each straight side between arcs is 4 long.
        /// </summary>
        internal static void DrawRoundRectandle(int left, int top, int width, int height, Color color, float penWidth)
        {
            int rad = width / 4;
            int rad2 = height / 4;

            float pointX1 = left + rad;
            float pointY1 = top + rad2;
            float[] mat = new float[720];
            int ind = 0;
            // Degrees 0 to 89 use the center shifted +2*rad and +2*rad2 from (pointX1, pointY1).
            // ind carries on from loop to loop, so the arcs follow each other round the outline in
            // angle order and the 720 floats are filled exactly.
            for (; ind < 90; ind++)
            {
                var x = ind * System.Math.PI / 180.0;
                mat[ind * 2] = (float)(System.Math.Cos(x) * rad + pointX1 + rad * 2);
                mat[ind * 2 + 1] = (float)(System.Math.Sin(x) * rad2 + pointY1 + rad2 * 2);
            }
            // Degrees 90 to 179 use the center (pointX1, pointY1 + 2*rad2).
            for (; ind < 180; ind++)
            {
                var x = ind * System.Math.PI / 180.0;
                mat[ind * 2] = (float)(System.Math.Cos(x) * rad + pointX1);
                mat[ind * 2 + 1] = (float)(System.Math.Sin(x) * rad2 + pointY1 + rad2 * 2);
            }
            // Degrees 180 to 269 use the center (pointX1, pointY1) itself.
            for (; ind < 270; ind++)
            {
                var x = ind * System.Math.PI / 180.0;
                mat[ind * 2] = (float)(System.Math.Cos(x) * rad + pointX1);
                mat[ind * 2 + 1] = (float)(System.Math.Sin(x) * rad2 + pointY1);
            }
            // Degrees 270 to 359 use the center (pointX1 + 2*rad, pointY1); LineLoop then closes
            // back to degree 0.
            for (; ind < 360; ind++)
            {
                var x = ind * System.Math.PI / 180.0;
                mat[ind * 2] = (float)(System.Math.Cos(x) * rad + pointX1 + rad * 2);
                mat[ind * 2 + 1] = (float)(System.Math.Sin(x) * rad2 + pointY1);
            }
            DrawGLMatrix(mat, color, All.LineLoop, penWidth);
        }

        internal static void DrawRoundRectandle(int left, int top, int width, int height, int colorIndex, float penWidth)
        {
            DrawRoundRectandle(left, top, width, height, GetRgbFromColorTable(colorIndex), penWidth);
        }

        /// <summary>
        /// Expands one palette index per pixel to four bytes per pixel, in red, green, blue, alpha
        /// order with alpha always 255. When width is odd, each source row is taken as width + 1
        /// bytes, and the byte at position width in every such row is skipped; with width 3, source
        /// indices 3, 7, 11 and so on are dropped. The output holds width*height*4 bytes. Fewer
        /// source pixels leave zeros at the end, and more make Array.Copy throw once the output is
        /// full. If width or height is 0, the source array itself is returned.
        /// </summary>
        internal static byte[] ConvertFrom8BppTo32Bpp(byte[] src, int width, int height)
        {
            int i, remainder;
            byte[] arrUInt;
            byte temp;
            int j = 0;
            remainder = width % 2;
            int size = width * height * 4;
            if (size == 0) return src;
            byte[] dest = new byte[(size)];

            for (i = 0; i < src.Length; i++)
            {
                if (remainder == 0 || i % (width + 1) != width)
                {
                    // Swapping bytes 0 and 2 turns the entry's blue, green, red order into red,
                    // green, blue. Alpha overwrites the byte that held the index. Four bytes are
                    // copied because GetBytes on a uint returns four.
                    arrUInt = BitConverter.GetBytes(m_ColorTable[src[i]]);
                    temp = arrUInt[0];
                    arrUInt[0] = arrUInt[2];
                    arrUInt[2] = temp;
                    arrUInt[3] = 255;
                    Array.Copy(arrUInt, 0, dest, j, arrUInt.Length);
                    j += 4;
                }
            }

            return dest;
        }

        /// <summary>
        /// Expands 16-bit pixels (5 bits red in the top bits, 6 bits green, 5 bits blue) into red,
        /// green, blue, alpha bytes with alpha 255. It returns the source array when width*height
        /// is 0, and an empty array when src is not exactly two bytes per pixel. Each pixel is read
        /// with BitConverter.ToUInt16, so its byte order follows the platform's.
        /// </summary>
        internal static byte[] ConvertFrom16BppTo32Bpp(byte[] src, int width, int height)
        {
            byte[] dest = new byte[0];
            int i;
            int size = width * height * 4;
            int size16 = width * height * 2;
            if (size == 0) return src;
            if (src.Length != size16) return dest;
            dest = new byte[size];

            for (i = 0; i < src.Length; i += 2)
            {
                UInt16 x = BitConverter.ToUInt16(src, i);

                // Example: 0xF800 gives blue 0, temp 1984, green 1984 % 64 = 0 and red 1984 / 64 =
                // 31.
                int blue = x % 32;//               0 - 31
                int temp = x / 32;// = x >> 5
                int green = temp % 64;//      0 - 63
                int red = (temp / 64) % 32;//  0 - 31

                // Scales each channel to 0-255 by shifting it left and copying its top bits into
                // the freed low bits. Red 31 becomes 248 + 7 = 255, green 63 becomes 252 + 3 =
                // 255, and 0 stays 0.
                blue = (blue << 3) + (blue >> 2);//0 - 255
                green = (green << 2) + (green >> 4);
                red = (red << 3) + (red >> 2);

                // i advances 2 per pixel, so i*2 is the pixel's 4-byte output offset: the pixel at
                // source offset 6 is written to bytes 12 to 15.
                dest[i * 2] = (byte)red;
                dest[i * 2 + 1] = (byte)green;
                dest[i * 2 + 2] = (byte)blue;
                dest[i * 2 + 3] = 255;

            }
            return dest;
        }

        /// <summary>
        /// Exposes the table array itself, not a copy, so writes through it change the colors every
        /// method here reads. It is null until CreateColorTable runs.
        /// </summary>
        internal static uint[] ColorTable { get { return m_ColorTable; } }

        /// <summary>
        /// Reorders a buffer of 8-pixel column bytes into rows of ceil(width/8) bytes, filling the
        /// output from its end backwards. Each band of 8 rows is width input bytes, one per column.
        /// Bit l of column k goes to bit k % 8 of the byte at resultIndex - 1 - blockIndex - k/8 -
        /// l*blockWidth. Only height/8 whole bands are read, so the rows of a partial last band
        /// stay zero. incomingBuffer must hold at least (height/8)*width bytes or Array.Copy
        /// throws.
        /// </summary>
        internal static byte[] FlipScreenBytesToPcFormat(byte[] incomingBuffer, int width, int height)
        {
            byte[] bytes = null;
            int blockWidth = (width + 7) / 8;
            int blockHeight = (height + 7) / 8;

            int j, k, l;
            byte[] data = null;
            int blockIndex = 0;
            int resultIndex;
            resultIndex = blockWidth * height;
            bytes = new byte[resultIndex];
            data = new byte[width];
            for (j = 1; j <= (height / 8); j++)
            {
                Array.Copy(incomingBuffer, blockIndex, data, 0, width);
                for (k = 0; k <= width - 1; k++)
                {
                    ByteBits columnBits = new ByteBits(data[k]);

                    for (l = 0; l <= 7; l++)  //bits
                    {
                        // Example with width 16 and height 8: blockWidth is 2 and resultIndex 16.
                        // In the first band, column 9 bit 3 goes to bit 1 of byte 16 - 1 - 0 - 1 -
                        // 6 = 8, and column 0 bit 0 goes to bit 0 of byte 15. Bits are ORed in, so
                        // earlier writes to a byte are kept.
                        int shiftedBit = (columnBits[l] << k % 8);

                        bytes[resultIndex - 1 - blockIndex - (k / 8) - l * blockWidth] = Convert.ToByte(bytes[resultIndex - 1 - blockIndex - (k / 8) - l * blockWidth] | Convert.ToByte(shiftedBit));
                    }
                }
                // blockIndex moves to the next band's first input byte; the same value also
                // offsets the output index for that band.
                blockIndex += width;
            }
            return bytes;
        }

        /// <summary>
        /// Expands a 1-bit-per-pixel bitmap to four bytes per pixel, using forground for set bits
        /// and background for clear bits. Source rows are padded to a multiple of 4 bytes, the same
        /// rounding AddEmptyBytes uses, and padding bits beyond width are skipped. Within each
        /// byte, pixels come from ByteBits index 7 down to 0. data must hold height padded rows or
        /// BlockCopy throws.
        /// </summary>
        internal static byte[] Convert1BppTo32Bpp(byte[] data, int width, int height, Color background, Color forground)
        {
            // Example: width 10 needs 2 bytes per row, padded to 4; only the first 10 bits of each
            // row become pixels.
            int LineByteLength = (width + 7) / 8;
            // line length must be aligned to 4 bytes
            LineByteLength = ((LineByteLength + 3) / 4) * 4;

            byte[] backgroundColorBytes = new byte[] { (byte)(background.R * 255), (byte)(background.G * 255), (byte)(background.B * 255), (byte)(background.A * 255) };
            byte[] forgroundColorBytes = new byte[] { (byte)(forground.R * 255), (byte)(forground.G * 255), (byte)(forground.B * 255), (byte)(forground.A * 255) };

            byte[] result = new byte[width * height * 4];

            // Running output offset, advanced 4 per pixel across all rows, since output rows carry
            // no padding.
            int conunt = 0;

            byte[] line = new byte[LineByteLength];
            ByteBits byteBits = new ByteBits(0);
            for (int h = 0; h < height; h++)
            {
                System.Buffer.BlockCopy(data, h * LineByteLength, line, 0, LineByteLength);

                int widthCount = width;

                foreach (byte b in line)
                {
                    if (widthCount > 0)
                    {
                        byteBits.Value = b;
                        // Math.Min stops at the row's last pixel inside a partly used byte. With
                        // width 10, the second byte gives 2 pixels, and the two padding bytes give
                        // none because widthCount has reached 0.
                        for (int i = 0; i < Math.Min(8, widthCount); i++)
                        {
                            if (byteBits[7 - i] == 0)
                                System.Buffer.BlockCopy(backgroundColorBytes, 0, result, conunt, 4);
                            else
                                System.Buffer.BlockCopy(forgroundColorBytes, 0, result, conunt, 4);
                            conunt += 4;
                        }
                        if (widthCount >= 8)
                            widthCount -= 8;
                        else
                            widthCount = 0;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Parses the first six hex digits as red, green and blue pairs and returns an opaque
        /// color; "FF8000" gives 255, 128, 0. Characters after the sixth are ignored. A leading '#'
        /// makes Convert.ToInt32 throw, and a shorter or null string throws as well.
        /// </summary>
        internal static Color GetColorFromString(string rgbColor)
        {
            int red = Convert.ToInt32((rgbColor).Substring(0, 2), 16);
            int green = Convert.ToInt32((rgbColor).Substring(2, 2), 16);
            int blue = Convert.ToInt32((rgbColor).Substring(4, 2), 16);

            return Color.FromRgba(red, green, blue, 0xFF);
        }

        /// <summary>
        /// Shift Bits From PLC-230 To PC Direction
        /// </summary>
        /// <param name="src">Incoming Buffer</param>
        /// <param name="width">Image width</param>
        /// <param name="height">Image height</param>
        /// <returns>Shifted bytes array</returns>
        internal static byte[] ShiftBitsFromPLC230ToPCDirection(byte[] src, int width, int height)
        {
            // Masks 1, 2, 4 up to 128, one per bit position. Mask 7 - h tests the source bit for
            // row h of a band, and mask 7 - w % 8 sets the output bit for column w.
            byte[] reverseBits = new byte[8];//flip bits

            int i;
            for (i = 0; i <= 7; i++)
            {
                reverseBits[i] = Convert.ToByte(Math.Pow(2, i));
            }
            // Output rows are ceil(width/8) bytes, with column 0 in bit 7. Input comes in bands of
            // 8 rows, width bytes per band, each byte one column with row 0 in bit 7. Example:
            // width 16, height 8 gives blockWidth 2, length 16 and one band.
            int blockWidth = (width + 7) / 8;
            int length = blockWidth * height;

            int h, w, j = 0;
            byte[] dest = new byte[length];

            for (i = 0; i < (height + 7) / 8; i++)
            {

                for (h = 0; h <= 7; h++)
                {
                    for (w = 0; w < width; w++)
                    {
                        // j, the output byte, advances at each 8-column boundary inside a row and
                        // again after the row, so each row takes blockWidth bytes. With width 16,
                        // row 0 fills bytes 0 and 1 and row 1 starts at byte 2.
                        if (w % 8 == 0 && w > 0)
                        {
                            j++;
                            if (j > length - 1)
                                break;

                        }
                        // Example: in band 0, column 9 with bit 7 set (h = 0, mask 128) sets mask
                        // 7 - 1 = 6, value 64, in byte j = 1.
                        if (Convert.ToByte(src[w + i * width] & reverseBits[7 - h]) != 0)
                            dest[j] = Convert.ToByte(dest[j] | reverseBits[7 - w % 8]);
                    }
                    j++;
                    // These length checks stop writing once j passes the last output byte, which
                    // drops the rows of a partial final band that lie beyond height. With height
                    // 10, writing stops after row 9.
                    if (j > length - 1)
                        break;
                }
            }
            return dest;
        }
        /// <summary>
        /// Invert bytes
        /// </summary>
        /// <param name="byteArray">Source array of bytes</param>
        /// <returns></returns>
        internal static byte[] InvertBytes(byte[] byteArray)
        {
            // Flips every bit in place and returns the same array, so the caller's buffer changes;
            // 0x0F becomes 0xF0. A null array throws.
            for (int i = 0; i < byteArray.Length; i++)
            {
                byteArray[i] = (byte)(~byteArray[i]);
            }
            return byteArray;
        }

        /// <summary>
        /// Flip 8 bits for all bytes
        /// </summary>
        /// <param name="src">Array of bytes</param>
        /// <returns>Array of flipped bytes</returns>
        internal static byte[] Flip8Bits(byte[] src)
        {
            int i, j;
            // Works on a clone, leaving src unchanged. Each byte is rebuilt with bit j moved to
            // position 7 - j, reversing the bit order as ByteBits numbers the bits.
            byte[] dest = (byte[])src.Clone();
            for (i = 0; i < dest.Length; i++)
            {
                ByteBits myByteBits = new ByteBits(dest[i]);
                ByteBits flippedByte = new ByteBits(0);
                for (j = 7; j >= 0; j--)
                {
                    if (myByteBits[j] != 0)
                        flippedByte[7 - j] = 1;
                }
                dest[i] = flippedByte.Value;
            }
            return dest;
        }

        /// <summary>
        /// Pads each 1-bit-per-pixel row of ceil(imageWidth/8) bytes with zero bytes up to the next
        /// multiple of 4. Example: width 20 gives stride 3, padded to 4; width 40 gives stride 5,
        /// padded to 8. When the stride is already a multiple of 4, the input array itself is
        /// returned rather than a copy. imageBytes must hold imageHeight rows of the unpadded
        /// stride or Array.Copy throws.
        /// </summary>
        internal static byte[] AddEmptyBytes(byte[] imageBytes, int imageWidth, int imageHeight)
        {
            int imageStride = (imageWidth + 7) / 8;
            if (imageStride % 4 == 0)
                return imageBytes;
            int strideProper = imageStride + (4 - (imageStride % 4));
            byte[] result = new byte[strideProper * imageHeight];
            int i;
            for (i = 0; i <= imageHeight - 1; i++)
            {
                System.Array.Copy(imageBytes, i * imageStride, result, i * strideProper, imageStride);
            }
            return result;
        }


        /// <summary>
        /// Splits a linear display address into column and row for a display remotePLCDisplayWidth
        /// pixels wide. Example: address 650 on a 320-wide display gives left 10 and top 2. A width
        /// of 0 throws DivideByZeroException.
        /// </summary>
        internal static void GetPositionFromDisplayAddress(int displayAddress, out int left, out int top, int remotePLCDisplayWidth)
        {
            left = (displayAddress % remotePLCDisplayWidth);
            top = (displayAddress / remotePLCDisplayWidth);
        }

        /// <summary>
        /// get Line Struct Parameter From Byte Array
        /// </summary>
        /// <param name="binLineStruct">Byte Array</param>
        /// <param name="left">out param Left</param>
        /// <param name="top">out param Top</param>
        /// <param name="width">out param Width</param>
        /// <param name="height">out param Height</param>
        internal static void getLineStructParameter(byte[] binLineStruct, out int left, out int top, out int width, out int height, int remotePlcWidth)
        {
            // Decodes an 8-byte record. Bytes 0-1 are the width and 2-3 the height, both unsigned
            // 16-bit. Bytes 4-7 are a signed 32-bit display address, which
            // GetPositionFromDisplayAddress turns into left and top. The array needs at least 8
            // bytes or BitConverter throws, and byte order follows BitConverter's platform order.
            width = BitConverter.ToUInt16(binLineStruct, 0);
            height = BitConverter.ToUInt16(binLineStruct, 2);
            GetPositionFromDisplayAddress(BitConverter.ToInt32(binLineStruct, 4), out left, out top, remotePlcWidth);
        }

        /// <summary>
        /// Set blend alpha values (every 4-th) in an array of bytes to 255
        /// </summary>
        /// <param name="imageBytes">Array of the bytes</param>
        /// <returns>Array of the bytes with numbers 255 on the place of alpha blending</returns>
        public static byte[] SetAlphaBlendValueTo255(byte[] imageBytes)
        {
            // Writes alpha in place at indices 3, 7, 11 and so on, treating the array as four-byte
            // pixels with alpha last, and returns the same array. A trailing partial pixel is left
            // as it is.
            for (int i = 3; i < imageBytes.Length; i += 4)
            {
                imageBytes[i] = 255;
            }
            return imageBytes;
        }

        /// <summary>
        /// Writes index 8 and the web-color indices 9 to 15, 0x59 to 0x5F and 0x69 to 0xFF. It
        /// assumes m_ColorTable is already allocated, which CreateColorTable ensures before calling
        /// it.
        /// </summary>
        private static void appendWebColorsToPalette()
        {
            m_ColorTable[8] = 0x08FFFFCC;
            m_ColorTable[9] = 0x09FFFF99;
            m_ColorTable[10] = 0x0AFFFF66;
            m_ColorTable[11] = 0x0BFFFF33;
            m_ColorTable[12] = 0x0CFFCCFF;
            m_ColorTable[13] = 0x0DFFCCCC;
            m_ColorTable[14] = 0x0EFFCC99;
            m_ColorTable[15] = 0x0FFFCC66;
            m_ColorTable[0x59] = 0x59FFCC00;
            m_ColorTable[0x5A] = 0x5AFF99FF;
            m_ColorTable[0x5B] = 0x5BFF99CC;
            m_ColorTable[0x5C] = 0x5CFF9999;
            m_ColorTable[0x5D] = 0x5DFF9966;
            m_ColorTable[0x5E] = 0x5EFF9933;
            m_ColorTable[0x5F] = 0x5FFF66FF;

            m_ColorTable[0x69] = 0x69FF66CC;
            m_ColorTable[0x6A] = 0x6AFF6699;
            m_ColorTable[0x6B] = 0x6BFF6666;
            m_ColorTable[0x6C] = 0x6CFF6600;
            m_ColorTable[0x6D] = 0x6DFF33FF;
            m_ColorTable[0x6E] = 0x6EFF3399;
            m_ColorTable[0x6F] = 0x6FFF3366;
            m_ColorTable[0x70] = 0x70FF3300;
            m_ColorTable[0x71] = 0x71FF00CC;
            m_ColorTable[0x72] = 0x72FF0099;
            m_ColorTable[0x73] = 0x73FF0066;
            m_ColorTable[0x74] = 0x74FF0033;
            m_ColorTable[0x75] = 0x75CCFFFF;
            m_ColorTable[0x76] = 0x76CCFFCC;
            m_ColorTable[0x77] = 0x77CCFF99;
            m_ColorTable[0x78] = 0x78CCFF66;
            m_ColorTable[0x79] = 0x79CCFF00;
            m_ColorTable[0x7A] = 0x7ACCCCFF;
            m_ColorTable[0x7B] = 0x7BCCCC99;
            m_ColorTable[0x7C] = 0x7CCCCC66;
            m_ColorTable[0x7D] = 0x7DCCCC33;
            m_ColorTable[0x7E] = 0x7ECC99FF;
            m_ColorTable[0x7F] = 0x7FCC99CC;
            m_ColorTable[0x80] = 0x80CC9999;
            m_ColorTable[0x81] = 0x81CC9966;
            m_ColorTable[0x82] = 0x82CC9900;
            m_ColorTable[0x83] = 0x83CC66FF;
            m_ColorTable[0x84] = 0x84CC66CC;
            m_ColorTable[0x85] = 0x85CC6699;
            m_ColorTable[0x86] = 0x86CC6666;
            m_ColorTable[0x87] = 0x87CC6633;
            m_ColorTable[0x88] = 0x88CC33CC;
            m_ColorTable[0x89] = 0x89CC3399;
            m_ColorTable[0x8A] = 0x8ACC3366;
            m_ColorTable[0x8B] = 0x8BCC3300;
            m_ColorTable[0x8C] = 0x8CCC00FF;
            m_ColorTable[0x8D] = 0x8DCC00CC;
            m_ColorTable[0x8E] = 0x8ECC0099;
            m_ColorTable[0x8F] = 0x8FCC0066;
            m_ColorTable[0x90] = 0x90CC0033;
            m_ColorTable[0x91] = 0x9199FFFF;
            m_ColorTable[0x92] = 0x9299FFCC;
            m_ColorTable[0x93] = 0x9399FF99;
            m_ColorTable[0x94] = 0x9499FF66;
            m_ColorTable[0x95] = 0x9599FF00;
            m_ColorTable[0x96] = 0x9699CCFF;
            m_ColorTable[0x97] = 0x9799CCCC;
            m_ColorTable[0x98] = 0x9899CC99;
            m_ColorTable[0x99] = 0x9999CC66;
            m_ColorTable[0x9A] = 0x9A99CC33;
            m_ColorTable[0x9B] = 0x9B9999FF;
            m_ColorTable[0x9C] = 0x9C9999CC;
            m_ColorTable[0x9D] = 0x9D999966;
            m_ColorTable[0x9E] = 0x9E999900;
            m_ColorTable[0x9F] = 0x9F9966FF;
            m_ColorTable[0xA0] = 0xA09966CC;
            m_ColorTable[0xA1] = 0xA1996699;
            m_ColorTable[0xA2] = 0xA2996666;
            m_ColorTable[0xA3] = 0xA3996633;
            m_ColorTable[0xA4] = 0xA49933FF;
            m_ColorTable[0xA5] = 0xA59933CC;
            m_ColorTable[0xA6] = 0xA6993399;
            m_ColorTable[0xA7] = 0xA7993366;
            m_ColorTable[0xA8] = 0xA8993300;
            m_ColorTable[0xA9] = 0xA99900CC;
            m_ColorTable[0xAA] = 0xAA990099;
            m_ColorTable[0xAB] = 0xAB990066;
            m_ColorTable[0xAC] = 0xAC990033;
            m_ColorTable[0xAD] = 0xAD66FFFF;
            m_ColorTable[0xAE] = 0xAE66FFCC;
            m_ColorTable[0xAF] = 0xAF66FF99;
            m_ColorTable[0xB0] = 0xB066FF66;
            m_ColorTable[0xB1] = 0xB166FF00;
            m_ColorTable[0xB2] = 0xB266CCFF;
            m_ColorTable[0xB3] = 0xB366CCCC;
            m_ColorTable[0xB4] = 0xB466CC99;
            m_ColorTable[0xB5] = 0xB566CC66;
            m_ColorTable[0xB6] = 0xB666CC33;
            m_ColorTable[0xB7] = 0xB76699FF;
            m_ColorTable[0xB8] = 0xB86699CC;
            m_ColorTable[0xB9] = 0xB9669999;
            m_ColorTable[0xBA] = 0xBA669966;
            m_ColorTable[0xBB] = 0xBB669900;
            m_ColorTable[0xBC] = 0xBC6666FF;
            m_ColorTable[0xBD] = 0xBD6666CC;
            m_ColorTable[0xBE] = 0xBE666699;
            m_ColorTable[0xBF] = 0xBF666633;
            m_ColorTable[0xC0] = 0xC06633FF;
            m_ColorTable[0xC1] = 0xC16633CC;
            m_ColorTable[0xC2] = 0xC2663399;
            m_ColorTable[0xC3] = 0xC3663366;
            m_ColorTable[0xC4] = 0xC4663300;
            m_ColorTable[0xC5] = 0xC56600FF;
            m_ColorTable[0xC6] = 0xC66600CC;
            m_ColorTable[0xC7] = 0xC7660099;
            m_ColorTable[0xC8] = 0xC8660033;
            m_ColorTable[0xC9] = 0xC933FFFF;
            m_ColorTable[0xCA] = 0xCA33FFCC;
            m_ColorTable[0xCB] = 0xCB33FF99;
            m_ColorTable[0xCC] = 0xCC33FF66;
            m_ColorTable[0xCD] = 0xCD33FF00;
            m_ColorTable[0xCE] = 0xCE33CCFF;
            m_ColorTable[0xCF] = 0xCF33CCCC;
            m_ColorTable[0xD0] = 0xD033CC99;
            m_ColorTable[0xD1] = 0xD133CC66;
            m_ColorTable[0xD2] = 0xD233CC33;
            m_ColorTable[0xD3] = 0xD33399FF;
            m_ColorTable[0xD4] = 0xD43399CC;
            m_ColorTable[0xD5] = 0xD5339999;
            m_ColorTable[0xD6] = 0xD6339966;
            m_ColorTable[0xD7] = 0xD7339900;
            m_ColorTable[0xD8] = 0xD83366FF;
            m_ColorTable[0xD9] = 0xD93366CC;
            m_ColorTable[0xDA] = 0xDA336699;
            m_ColorTable[0xDB] = 0xDB336666;
            m_ColorTable[0xDC] = 0xDC336633;
            m_ColorTable[0xDD] = 0xDD3333FF;
            m_ColorTable[0xDE] = 0xDE3333CC;
            m_ColorTable[0xDF] = 0xDF333399;
            m_ColorTable[0xE0] = 0xE0333366;
            m_ColorTable[0xE1] = 0xE1333300;
            m_ColorTable[0xE2] = 0xE23300FF;
            m_ColorTable[0xE3] = 0xE33300CC;
            m_ColorTable[0xE4] = 0xE4330099;
            m_ColorTable[0xE5] = 0xE5330066;
            m_ColorTable[0xE6] = 0xE6330033;
            m_ColorTable[0xE7] = 0xE700FFCC;
            m_ColorTable[0xE8] = 0xE800FF99;
            m_ColorTable[0xE9] = 0xE900FF66;
            m_ColorTable[0xEA] = 0xEA00FF33;
            m_ColorTable[0xEB] = 0xEB00CCFF;
            m_ColorTable[0xEC] = 0xEC00CCCC;
            m_ColorTable[0xED] = 0xED00CC99;
            m_ColorTable[0xEE] = 0xEE00CC66;
            m_ColorTable[0xEF] = 0xEF00CC00;
            m_ColorTable[0xF0] = 0xF00099FF;
            m_ColorTable[0xF1] = 0xF10099CC;
            m_ColorTable[0xF2] = 0xF2009999;
            m_ColorTable[0xF3] = 0xF3009966;
            m_ColorTable[0xF4] = 0xF4FFCC33;
            m_ColorTable[0xF5] = 0xF50066FF;
            m_ColorTable[0xF6] = 0xF60066CC;
            m_ColorTable[0xF7] = 0xF7006699;
            m_ColorTable[0xF8] = 0xF8006666;
            m_ColorTable[0xF9] = 0xF9006600;
            m_ColorTable[0xFA] = 0xFA0033CC;
            m_ColorTable[0xFB] = 0xFB003399;
            m_ColorTable[0xFC] = 0xFC003366;
            m_ColorTable[0xFD] = 0xFD003300;
            m_ColorTable[0xFE] = 0xFE333333;
            m_ColorTable[0xFF] = 0xFF000066;

        }
        #endregion Public static properties

        #region Public nested types

        /// <summary>
        /// This is the bar graph drawing type to draw the bar
        /// </summary>
        internal enum en_BarGraphDrawType
        {
            None = -1,
            BottomToTop = 0x00,
            TopToBottom = 0x01,
            LeftToRight = 0x02,
            RightToLeft = 0x03,
        };

        /// <summary>
        /// This is the bar width indication
        /// </summary>
        internal enum en_BarGraphStatus
        {
            Empty = 0x00,
            Full = 0x01,
            PartialFilled = 0x02,
        };

        /// <summary>
        /// This is the bar graph drawing style
        /// </summary>
        internal enum en_BarGraphStyle
        {
            Full = 0x00,
            CubesBarGraph = 0x01,
        };

        /// <summary>
        /// This is the gradient rectangle button state
        /// </summary>
        internal enum en_ButtonState
        {
            Unpressed = 0x00,
            Pressed = 0x01
        };

        /// <summary>
        /// List of the existing linear flat colors in a bitmap frame (pallet)
        /// </summary>
        internal enum en_FlatColors
        {
            /// <summary>
            /// The values are palette indices 0 to 7, matching the flat block in CreateColorTable,
            /// so they can be passed wherever a colorIndex is expected.
            /// </summary>
            Red = 0x00,
            Green = 0x01,
            Blue = 0x02,
            Yellow = 0x03,
            Magenta = 0x04,
            Cyan = 0x05,
            White = 0x06,
            Black = 0x07,
        };

        /// <summary>
        /// List of the existing linear gradient pivot colors
        /// </summary>
        internal enum en_GradientPivotColors
        {
            /// <summary>
            /// The values are the palette indices of the pivot entries. Red to SkinButton must stay
            /// 0x60 to 0x68 in order, because ConvertFlatColorToClosestGradientColor loops over
            /// that numeric range.
            /// </summary>
            Red = 0x60,
            Green = 0x61,
            Blue = 0x62,
            Yellow = 0x63,
            GrayLight = 0x64,
            GrayNormal = 0x65,
            GrayDark = 0x66,
            SkinFrame = 0x67,
            SkinButton = 0x68,
            /// <summary>
            /// SkinPage lies outside that range, and none of the switches in this class list it, so
            /// they return black or 0 for it.
            /// </summary>
            SkinPage = 0x58,
        };

        /// <summary>
        /// This is the rectangle appearance state
        /// </summary>
        internal enum en_RectAppearance
        {
            Flat = 0x00,
            FixedSingle = 0x01,
            Gradient = 0x02
        };

        /// <summary>
        /// This is the text drawing type
        /// </summary>
        internal enum en_TextType
        {
            False = 0x00,
            FixedText = 0x01,
            StorageIdToTextDirect = 0x02,
            StorageIdToTextIndirect = 0x03,
        };

        #endregion Public nested types

    }
}
