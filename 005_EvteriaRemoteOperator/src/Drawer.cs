/*
 * Draws remote screen elements and forwards textured quads to draw delegates held by the static
 * Delegator. Draw runs an entity's own Draw under a lock on the Drawer. The static helpers turn a
 * left/top/width/height rectangle into eight corner coordinates and pass them to the matching
 * delegate. When Delegator or that delegate is null, nothing is drawn and the bool overload of
 * DrawImage returns false. SurfaceSize keeps both sides at least 1.
 */
using System;

using Evteria.RemoteAccess.Portable.Resources;

using Xamarin.Forms;
using Communication;

namespace Evteria.RemoteOperator
{
    public class Drawer
    {
        public event EventHandler NewFrame;

        private RemotePLC m_RemotePLC;

        private Size m_SurfaceSize;
        private en_ViewMode m_ViewMode;
        private Color m_SurfaceBackgroundColor;
        private float m_Zoom;


        /// <summary>
        /// Static and shared by every Drawer; until it is set, all static draw calls do nothing.
        /// </summary>
        public static Delegator Delegator { get; set; }

        public Drawer(RemotePLC remotePLC, Size surfaceSize, en_ViewMode viewMode)
        {
            m_RemotePLC = remotePLC;
            ViewMode = viewMode;
            SurfaceSize = surfaceSize;
        }

        ///<summary> Draw the remote screen element</summary>
        public void Draw(DisplayEntity displayEntity)
        {

            // The lock is on this instance, so only calls made through the same Drawer are
            // serialized.
            lock (this)
            {
                //We don't want have multipul drawings from different 
                //Threads in the same time, this my couse the app to crush

                displayEntity.Draw();
               
            }
        }

        ///<summary> Draw the remote screen element</summary>
        public static void DrawStaticImage(int left, int top, int width, int height,
            Communication.Textures.Textures textureType)
        {
            if (Delegator != null)
            {
                if (Delegator.DrawStaticTextureDel != null)
                {
                    // For left 10, top 20, width 30, height 40 this gives (10,60), (40,60),
                    // (40,20), (10,20): the bottom edge first, then the top edge in reverse.
                    float[] p = { left, top + height, left + width, top + height, left + width, top, left, top };

                    Delegator.DrawStaticTextureDel(textureType, p);
                }
            }
        }

        /// <summary>
        /// Returns whatever the CRC texture delegate reports, and false when Delegator or the
        /// delegate is missing.
        /// </summary>
        public static bool DrawImage(int left, int top, int width, int height, int imageCrc)
        {
            bool returnValue = false;

            if (Delegator != null)
            {
                if (Delegator.DrawCrcTextureDel != null)
                {
                    float[] p = { left, top + height, left + width, top + height, left + width, top, left, top };
                    returnValue = Delegator.DrawCrcTextureDel(imageCrc, p);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Passes the raw image bytes along with the CRC to the delegate that loads and draws them.
        /// Unlike the bool overload, it returns nothing.
        /// </summary>
        public static void DrawImage(int left, int top, int width, int height,
            int imageCrc, byte[] imageBytes)
        {
            if (Delegator != null)
            {
                if (Delegator.DrawCrcTextureWithLodeDel != null)
                {
                    float[] p = { left, top + height, left + width, top + height, left + width, top, left, top };

                    Delegator.DrawCrcTextureWithLodeDel(imageCrc, imageBytes, p);
                }
            }
        }


        public static void DrawMissingPicture(int left, int top, int width, int height)
        {
            // A red gradient box fills the whole area, and a 14x16 MISSING texture is then drawn 5
            // to the right of and 4 below its top-left corner.
            DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height, DrawingUtils.en_GradientPivotColors.Red, DrawingUtils.en_ButtonState.Unpressed);

            DrawStaticImage(left + 5, top + 4, 14, 16, Communication.Textures.Textures.MISSING);
        }


        #region Gets/Sets

        public Size SurfaceSize
        {
            get
            {
                return m_SurfaceSize;
            }

            set
            {
                Size draw_size = value;

                // Non-positive sizes are raised to 1, so Size(0, -5) is stored as 1 by 1.
                if (draw_size.Width <= 0)
                {
                    draw_size.Width = 1;
                }

                if (draw_size.Height <= 0)
                {
                    draw_size.Height = 1;
                }

                m_SurfaceSize = draw_size;

            }
        }

        internal en_ViewMode ViewMode
        {
            get
            {
                return m_ViewMode;
            }

            set
            {
                m_ViewMode = value;
            }
        }

        public Color SurfaceBackgroundColor
        {
            get
            {
                return m_SurfaceBackgroundColor;
            }

            set
            {
                m_SurfaceBackgroundColor = value;
            }
        }


        #endregion
    }
}
