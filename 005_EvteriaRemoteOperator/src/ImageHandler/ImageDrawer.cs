/*
 * Draws images held in the cache file for one device, looked up through the DAL and drawn with the
 * static Drawer. An image structure supplies a display address, flags and an image CRC; the CRC
 * selects the cached bitmap, and a failed or empty lookup draws a red placeholder with an error
 * icon instead. System images and indexed images are looked up the same way, but a failed lookup
 * draws nothing, except in DrawImageByIndex when it is given a size.
 */
using System;
using System.Linq;

namespace Evteria.RemoteOperator.ImageHandler {
	internal class ImageDrawer {
		private DAL m_Dal;
		private int m_DisplayWidth;
	    private int _deviceID;

	    public ImageDrawer( DAL dal, int displayWidth, int deviceID ) {
			m_Dal = dal;
			m_DisplayWidth = displayWidth;
	        _deviceID = deviceID;
	    }

		/// <summary>
		/// Passes -1 for transparency and position, so the position comes from the structure's
		/// display address and an action image takes its transparent color from its first pixel.
		/// </summary>
		public void DrawImage( byte[] imageStructure, int backColorIndex, int width, int height ) {
			DrawImage( imageStructure, backColorIndex, width, height, -1, -1, -1 );
		}

		public void DrawSystemImage( int imageCrc, int left, int top ) {
			int imageSize;
			byte[] imageBytes;
			int width, height;

			bool ret = m_Dal.GetSystemImageFromCacheFile( imageCrc, _deviceID, out imageSize, out imageBytes, out width, out height );

			// Sanity
			if( ret ) {
				if( imageSize != -1 && imageSize != 0 && imageBytes != null && imageBytes.Any() ) {
					Drawer.DrawImage( left, top, width, height, imageSize, imageBytes );
				}
			}
		}

        /// <summary>
        /// The structure is read as bytes 0-3 display address, byte 4 action flag, byte 6 status,
        /// byte 7 frame flag and bytes 10-13 image CRC. A frame flag or back color index of 0xff
        /// means none and becomes -1.
        /// </summary>
        public void DrawImage(byte[] imageStructure, int backColorIndex, int width, int height, int transparencyColorARGB, int left, int top) {
            int displayAddress = BitConverter.ToInt32(imageStructure, 0);

            if (left == -1 || top == -1) {
                DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, m_DisplayWidth);
            }

            byte actionByte = imageStructure[ 4 ];
            bool hasAction = actionByte != 0;
            byte status = imageStructure[ 6 ];

            int addFrame = imageStructure[ 7 ];

            if (addFrame == 0xff) {
                addFrame = -1;
            }

            if (backColorIndex == 0xff) {
                backColorIndex = -1;
            }
			

			int imageCRC = BitConverter.ToInt32( imageStructure, 10 );
			


			int imageSize;
            byte[] imageBytes = null;
			int bmpWidth, bmpHeight;

			bool ret = m_Dal.GetImageFromCacheFile( imageCRC, _deviceID, out imageSize, out imageBytes, out bmpWidth, out bmpHeight );

			if( ret ) {
	            if (imageSize != -1 && imageSize != 0) {
	                if (imageBytes != null && imageBytes.Any()) {
	                    // With no explicit transparency color on an action image, the first
	                    // pixel's 4 bytes, with the fourth byte forced to 0xff, become the
	                    // transparent color, and every pixel equal to it has its fourth byte set
	                    // to 0. Pixels whose fourth byte is not 0xff are never changed.
	                    if (transparencyColorARGB == -1 && hasAction) {
	                        byte[] transpColorOldBytes = imageBytes.Take(4).ToArray();
	                        transpColorOldBytes[ 3 ] = 0xff;
							transparencyColorARGB = BitConverter.ToInt32( transpColorOldBytes, 0 );

	                        for (int i = 0; i < imageBytes.Length; i += 4) {
	                            if (imageBytes[ i ] == transpColorOldBytes[ 0 ] &&
	                                imageBytes[ i + 1 ] == transpColorOldBytes[ 1 ] &&
	                                imageBytes[ i + 2 ] == transpColorOldBytes[ 2 ] &&
	                                imageBytes[ i + 3 ] == transpColorOldBytes[ 3 ]) {
	                                imageBytes[ i + 3 ] = 0;
	                            }
	                        }
	                    }

	                    if (hasAction) {
	                        // The background rectangle is filled only when both a frame and a back
	                        // color were given, that is, neither was 0xff.
	                        if (addFrame > -1 && backColorIndex > -1) {
	                            DrawingUtils.DrawFlatRectangle(left, top, bmpWidth, bmpHeight, backColorIndex);
	                        }

	                        Drawer.DrawImage( left, top, bmpWidth, bmpHeight, imageCRC, imageBytes );
	                    }
	                    else {
	                        Drawer.DrawImage( left, top, bmpWidth, bmpHeight, imageCRC, imageBytes );
	                    }
	                }
	                else {
	                    drawMissingPicture(left, top, width, height);
	                }
	            }
	            else {
	                drawMissingPicture(left, top, width, height);
	            }
	        }
	        else {
	            drawMissingPicture(left, top, width, height);
	        }
        }

        /// <summary>
        /// The placeholder is a red unpressed gradient box with a 14 by 16 error icon inset 5
        /// pixels right and 4 pixels down.
        /// </summary>
        private void drawMissingPicture(int left, int top, int width, int height) {
            DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height, DrawingUtils.en_GradientPivotColors.Red, DrawingUtils.en_ButtonState.Unpressed);
            Drawer.DrawStaticImage( left + 5, top + 4, 14, 16, Communication.Textures.Textures.ERROR );
        }

        /// <summary>
        /// Width and height default to 0, which suppresses the placeholder when the lookup fails.
        /// </summary>
        internal void DrawImageByIndex( int index, int left, int top, int width = 0, int height = 0 ) {
            int imageSize;
            byte[] imageBytes;
            int bmpWidth, bmpHeight;

            bool ret = m_Dal.GetImageFromCacheFileByIndex( index, _deviceID, out imageSize, out imageBytes, out bmpWidth, out bmpHeight );

            if( ret ) {
                if( imageSize != -1 && imageSize != 0 ) {
                    if( imageBytes != null && imageBytes.Any() ) {
                        Drawer.DrawImage( left, top, bmpWidth, bmpHeight, imageSize, imageBytes );
                    }
                }
            } else if( width != 0 && height != 0 ) {
                drawMissingPicture( left, top, width, height );
            }
        }
    }
}
