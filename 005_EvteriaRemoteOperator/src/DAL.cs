/*
 * Loads images and fonts for one device from the static CommunicationDatabase connection, writes
 * restored font and image records back to it, and keeps per-instance caches of images already
 * turned into 32-bit pixel data. Lookups check a cache first, fall back to the database on a miss,
 * convert the fetched item in place with ConvertImageTo32Bpp, and then cache it so later calls
 * reuse the converted bytes. Images are cached by CRC in one dictionary and by device image index
 * in another. Dispose and DisposeImages swap the caches for empty ones while the shared connection
 * stays open.
 */
using System;
using System.Collections.Generic;

using Communication;
using Communication.Data;
using Communication.Models;
using Evteria.RemoteOperator.Fonts;


namespace Evteria.RemoteOperator
{
    class DAL : IDisposable
    {
        /// <summary>
        /// Static, so every DAL instance shares the first connection taken from
        /// Database.Connection; later constructors leave it as it is.
        /// </summary>
        static CommunicationDatabase m_connection = null;
        internal CommunicationDatabase Connection
        {
            get
            { 
                return m_connection;
            }
        }

        /// <summary>
        /// Cache for GetImageFromCacheFileByIndex, keyed by image index rather than CRC.
        /// </summary>
        Dictionary<int, ImageItem> _imageIndexItems = new Dictionary<int, ImageItem>();
        /// <summary>
        /// Cache keyed by CRC and shared by the project, system and plain CRC lookups; its values
        /// hold data already converted to 32bpp.
        /// </summary>
        Dictionary<int, ImageItem> _imageItems = new Dictionary<int, ImageItem>();
        Dictionary<int, FontItem> _fontItems = new Dictionary<int, FontItem>();

        internal DAL()
        {
            if (m_connection == null)
            {
                m_connection = Database.Connection;
            }
        }

        /// <summary>
        /// Converts the project (device) images bits (8bits to 32 bits )
        /// </summary>
        internal void ConvertProjectImagesTo32Bpp(int deviceID)
        {
            List<ImageItem> imagesByDeviceID = new List<ImageItem>(m_connection.GetImageItemsByDeviceID(deviceID));

            foreach (var item in imagesByDeviceID)
            {
                // CRCs already cached are skipped, so a second call for the same device does not
                // convert those images again.
                if (!_imageItems.ContainsKey(item.Crc))
                {
                    ConvertImageTo32Bpp(item);
                    _imageItems.Add(item.Crc, item);
                }
            }
        }

        /// <summary>
        /// Replaces Data8bpp with 32bpp data, so after this call the field name no longer matches
        /// its contents.
        /// </summary>
        internal void ConvertImageTo32Bpp(ImageItem imageItem)
        {
            byte[] data32bpp = null;

            if (imageItem.Bits == 16)
            {
                data32bpp = DrawingUtils.ConvertFrom16BppTo32Bpp(imageItem.Data8bpp, imageItem.Dx, imageItem.Dy);

            }
            else
            {
                int l16 = imageItem.Dx * imageItem.Dy * 2;
                int l32 = imageItem.Dx * imageItem.Dy * 4;
                if (imageItem.Data8bpp.Length == l16)
                {
                    data32bpp = DrawingUtils.ConvertFrom16BppTo32Bpp(imageItem.Data8bpp, imageItem.Dx, imageItem.Dy);
                }
                else if (imageItem.Data8bpp.Length == l32)
                {
                    data32bpp = imageItem.Data8bpp;
                }
                else
                {
                    data32bpp = DrawingUtils.ConvertFrom8BppTo32Bpp(imageItem.Data8bpp, imageItem.Dx, imageItem.Dy);
                }
            }

            imageItem.Data8bpp = data32bpp;
        }


        internal void insertRestoredFontIntoDB(
            int index, int expectedCrc,
            byte[] bitmaps, byte[] header, int deviceID)
        {
            // The stored header is 8 bytes longer than the 2048 bytes read from header; the source
            // must hold at least 2048 bytes or Array.Copy throws.
            byte[] storedHeader = new byte[2056];


            // Bytes 0 to 3 keep their place, bytes 4 to 2047 move to 12 to 2055, and stored bytes
            // 4 to 11 stay zero.
            Array.Copy(header, 0, storedHeader, 0, 4);
            Array.Copy(header, 4, storedHeader, 12, 2044);

            FontItem newFontItemToDB = new FontItem();
            newFontItemToDB.DeviceID = deviceID;
            newFontItemToDB.FontIndex = index;
            newFontItemToDB.FontCRC = expectedCrc;
            newFontItemToDB.FontHeader = storedHeader;
            newFontItemToDB.FontBitmaps = bitmaps;

            //insert into DB and wait for result
            m_connection.SaveFontItem(newFontItemToDB);
        }


        internal void insertRestoredImageIntoDB(
            int index, byte[] imageBytes, Utils.ImageHeader imageHeader, int deviceID)
        {
            ImageItem newImageItemToDB = new ImageItem();

            newImageItemToDB.DeviceID = deviceID;
            newImageItemToDB.Index = index; //set system image index
            newImageItemToDB.Data8bpp = imageBytes;
            newImageItemToDB.Crc = imageHeader.Crc;
            newImageItemToDB.Dx = imageHeader.Dx;
            newImageItemToDB.Dy = imageHeader.Dy;
            newImageItemToDB.Bits = (imageHeader.ImageType == 16) ? 16 : 0; //not used in OperatorRemote, but send 0 to DB which means 32bpp unless ==16

            //insert into DB and wait for result
            m_connection.SaveImageItem(newImageItemToDB);
        }


        /// <summary>
        /// Fonts are keyed by their position in the database result as strings "0", "1", ...; keys
        /// that are already in fontsList make Add throw ArgumentException. Because the keys are
        /// strings, "10" sorts before "2".
        /// </summary>
        internal void FillListWithFontsFromConnection(
            ref SortedDictionary<string, Font> fontsList, int plcId)
        {
            int id = 0;

            foreach (FontItem fontItem in m_connection.GetFontItemsByDeviceID(plcId))
            {
                Font newfont = new Font();

                newfont.FontHeader = fontItem.FontHeader;
                newfont.FontBitmaps = fontItem.FontBitmaps;
                newfont.Id = id;
                newfont.CRC = fontItem.FontCRC;

                fontsList.Add(newfont.Id.ToString(), newfont);

                id++;
            }
        }

        /// <summary>
        /// Tries the requested CRC and then its Utils.ConvertImage16bppCRC variant, first in the
        /// cache and then in the database. On a miss all out values stay at -1, null, 0, 0 and the
        /// result is false.
        /// </summary>
        internal bool GetSystemImageFromCacheFile(int requestedImageCRC, int deviceID,
            out int crc, out byte[] data8BppORG, out int width, out int height)
        {
            crc = -1;
            data8BppORG = null;
            width = 0;
            height = 0;


            ImageItem imageItem = null;
            if (_imageItems.ContainsKey(requestedImageCRC))
            {
                imageItem = _imageItems[requestedImageCRC];
            }
            else if (_imageItems.ContainsKey(Utils.ConvertImage16bppCRC(requestedImageCRC)))
            {
                imageItem = _imageItems[Utils.ConvertImage16bppCRC(requestedImageCRC)];
            }


            if (imageItem == null)
            {
                imageItem = getImageItemByCRC(requestedImageCRC, deviceID);
                if (imageItem == null)
                {
                    imageItem = getImageItemByCRC(Utils.ConvertImage16bppCRC(requestedImageCRC), deviceID);
                }


                if (imageItem != null)
                {
                    ConvertImageTo32Bpp(imageItem);
                    // The item is cached under the requested CRC even when it was found under the
                    // converted CRC, so the next request with the same CRC hits the cache.
                    _imageItems.Add(requestedImageCRC, imageItem);
                }
            }


            if (imageItem != null)
            {
                crc = imageItem.Crc;
                data8BppORG = imageItem.Data8bpp;
                width = imageItem.Dx;
                height = imageItem.Dy;


                return true;
            }

            return false;
        }

        /// <summary>
        /// Same cache-then-database path as GetSystemImageFromCacheFile, but without retrying the
        /// converted 16bpp CRC.
        /// </summary>
        internal bool GetImageFromCacheFile(int requestedImageCRC, int deviceID,
            out int crc, out byte[] data8BppORG, out int width, out int height)
        {
            crc = -1;
            data8BppORG = null;
            width = 0;
            height = 0;

            ImageItem imageItem = null;
            if (_imageItems.ContainsKey(requestedImageCRC))
            {
                imageItem = _imageItems[requestedImageCRC];
            }


            if (imageItem == null)
            {
                imageItem = getImageItemByCRC(requestedImageCRC, deviceID);


                if (imageItem != null)
                {
                    ConvertImageTo32Bpp(imageItem);
                    _imageItems.Add(requestedImageCRC, imageItem);
                }
            }


            if (imageItem != null)
            {
                crc = imageItem.Crc;
                data8BppORG = imageItem.Data8bpp;
                width = imageItem.Dx;
                height = imageItem.Dy;

                return true;
            }

            return false;
        }

        internal bool GetImageFromCacheFileByIndex(int index, int deviceID,
            out int crc, out byte[] data8BppORG, out int width, out int height)
        {
            crc = -1;
            data8BppORG = null;
            width = 0;
            height = 0;

            // Any exception from the database call or the conversion is caught and reported as
            // false, with the out values left at their defaults.
            try
            {
                ImageItem imageItem = null;
                if (_imageIndexItems.ContainsKey(index))
                {
                    imageItem = _imageIndexItems[index];
                }


                if (imageItem == null)
                {
                    imageItem = m_connection.GetImageItemsDeviceIDAndIndex(deviceID, index);
                    if (imageItem != null)
                    {
                        ConvertImageTo32Bpp(imageItem);
                        _imageIndexItems.Add(index, imageItem);
                    }
                }


                if (imageItem != null)
                {
                    crc = imageItem.Crc;
                    data8BppORG = imageItem.Data8bpp;
                    width = imageItem.Dx;
                    height = imageItem.Dy;

                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        private ImageItem getImageItemByCRC(int crc, int deviceID)
        {
            return m_connection.GetImageItemsByDeviceIDAndCRC(crc, deviceID);
        }

        #region  Implement IDisposable
        /// <summary>
        /// Only the cache dictionaries are replaced; the static connection is not closed and
        /// remains in use by other instances.
        /// </summary>
        public void Dispose()
        {
            this._imageIndexItems = new Dictionary<int, ImageItem>();
            this._imageItems = new Dictionary<int, ImageItem>();
            this._fontItems = new Dictionary<int, FontItem>();
        }

        /// <summary>
        /// Leaves the font cache in place and resets only the two image caches.
        /// </summary>
        public void DisposeImages()
        {
            this._imageIndexItems = new Dictionary<int, ImageItem>();
            this._imageItems = new Dictionary<int, ImageItem>();
        }
        #endregion  //Implement IDisposable

    }
}
