/*
 * Draws fixed screens on the remote display, restores the font and image libraries from the PLC's
 * flash into the local database, fetches alarm screen data, and draws the static frame of the
 * alarm groups list. The drawing methods build rectangle, gradient and text entities and hand them
 * to Drawer. Captions are read from the PLC through Utils.ReadStorageStringParamsFromPlc, using
 * addresses held in m_AlarmsDluStruct.tADS. Both restore methods follow one pattern: fetch a table
 * pointer with command 0x10, read the main header and then the per-item headers, read each item's
 * data, check it against a stored CRC or checksum, and pass it to m_DAL. One RequestProgress
 * object is reused and sent to the optional delegate after each step. A bad header or checksum
 * throws RemoteDisplayException and stops the restore, but items already passed to m_DAL have been
 * handed over by then.
 */
using Communication.RemoteOperator.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Evteria.ComDriver;
using Evteria.ComDriver.Messages.DataRequest;
using Evteria.RemoteOperator.Entities;
using Evteria.RemoteOperator.Fonts;
using Evteria.RemoteOperator.ImageHandler;
using Xamarin.Forms;

namespace Evteria.RemoteOperator.Presenters
{
    public partial class GraphicColorVisionPresenter : Presenter
    {
        #region Private Methods 

        /// <summary>
        /// Fills the whole display with flat colour index 7, then centres the 320x240
        /// TAG_ChooseDayOfWeek texture on it. On an 800x480 display the image is drawn at (240,
        /// 120). The three methods below follow the same steps with a different texture.
        /// </summary>
        void handleDayOfWeek()
        {
            var RectData = new Entities.FlatRectangleEntity()
            {
                Left = 0,
                Top = 0,
                Width = this.RemotePLC.DisplayWidth,
                Height = this.RemotePLC.DisplayHeight,
                FlatColorIndex = 7
            };

            // The full-screen rectangle is drawn first so the static image lands on top of it, and
            // any area outside the image keeps colour 7.
            Drawer.Draw(RectData);

            Drawer.DrawStaticImage((this.RemotePLC.DisplayWidth - 320) / 2, (this.RemotePLC.DisplayHeight - 240) / 2, 320, 240, Communication.Textures.Textures.TAG_ChooseDayOfWeek);
        }

        /// <summary>
        /// Clears the display to colour index 7 and centres the 320x240 TAG_ChooseDate texture.
        /// </summary>
        void handleDayOfMonth()
        {
            Entities.FlatRectangleEntity RectData = new Entities.FlatRectangleEntity()
            {
                Left = 0,
                Top = 0,
                Width = this.RemotePLC.DisplayWidth,
                Height = this.RemotePLC.DisplayHeight,
                FlatColorIndex = 7
            };

            Drawer.Draw(RectData);

            Drawer.DrawStaticImage((this.RemotePLC.DisplayWidth - 320) / 2, (this.RemotePLC.DisplayHeight - 240) / 2, 320, 240, Communication.Textures.Textures.TAG_ChooseDate);
        }

        /// <summary>
        /// Clears the display to colour index 7 and centres the 320x240 TAG_ChooseDayOfMonth
        /// texture.
        /// </summary>
        void handleMonth()
        {
            Entities.FlatRectangleEntity RectData = new Entities.FlatRectangleEntity()
            {
                Left = 0,
                Top = 0,
                Width = this.RemotePLC.DisplayWidth,
                Height = this.RemotePLC.DisplayHeight,
                FlatColorIndex = 7
            };

            Drawer.Draw(RectData);

            Drawer.DrawStaticImage((this.RemotePLC.DisplayWidth - 320) / 2, (this.RemotePLC.DisplayHeight - 240) / 2, 320, 240, Communication.Textures.Textures.TAG_ChooseDayOfMonth);
        }

        /// <summary>
        /// Clears the display to colour index 7 and centres the 320x240 TAG_FileBrowser texture.
        /// </summary>
        void handleSdBrowserDisplay()
        {
            Entities.FlatRectangleEntity RectData = new Entities.FlatRectangleEntity()
            {
                Left = 0,
                Top = 0,
                Width = this.RemotePLC.DisplayWidth,
                Height = this.RemotePLC.DisplayHeight,
                FlatColorIndex = 7
            };

            Drawer.Draw(RectData);

            Drawer.DrawStaticImage((this.RemotePLC.DisplayWidth - 320) / 2, (this.RemotePLC.DisplayHeight - 240) / 2, 320, 240, Communication.Textures.Textures.TAG_FileBrowser);
        }

        /// <summary>
        /// Reads the font table from PLC flash in three stages: the pointer, the main table with
        /// per-font checksums, and then all font headers. It then reads each font's data, verifies
        /// its CRC, and inserts it into the database with a 1-based font number. Each font's length
        /// comes from the next font's start address, except for the last font, whose length comes
        /// from scanning its own header.
        /// </summary>
        void restoreFontsFromPLC(ProgressStatusChangedDelegate del)
        {
            // Each font header occupies exactly 2048 bytes. Every header offset below is a
            // multiple of this value.
            Int32 FONT_HEADER_SIZE = 2048;
            //READ PROPERTIES INCLUDE THE FONTS HEADERS POINTER
            BinaryRequest Request = new BinaryRequest()
            {
                CommandCode = 0x10,
                SubCommand = 4 //READ FONTS HEADERS POINTER
            };
            // ReadWrite takes the array by ref. The reply is read from Request.IncomingBuffer
            // after the call returns.
            ReadWriteRequest[] Requests = new ReadWriteRequest[] { Request };
            Plc.ReadWrite(ref Requests);
            // The first four reply bytes, in the platform's byte order, give the flash address of
            // the main fonts table.
            Int32 FontsHeaderPointer = BitConverter.ToInt32(Request.IncomingBuffer, 0);
            RequestProgress progress = new RequestProgress();
            progress.Minimum = 0;
            progress.Maximum = 100;
            progress.NotificationType = RequestProgress.en_NotificationType.Initializing;
            progress.Text = "Reading Main Fonts Header";
            progress.Value = 0;
            // The delegate is optional. When it is null, progress is simply not reported.
            if (del != null) del(progress);
            //READ THE HEADER OF ALL FONTS
            Request = new BinaryRequest()
            {
                CommandCode = 0x01,
                Address = FontsHeaderPointer,
                ElementsCount = 384,
                ChunkSizeAlignment = 0x2,
                FlashBankSize = 1024 * 256,
                SubCommand = 1
            };
            // The main table is read as 384 elements at the pointer, with 2-element chunk
            // alignment and 256 KiB flash banks. Every data read below uses these same transfer
            // settings.
            Requests = new ReadWriteRequest[] { Request };
            Plc.ReadWrite(ref Requests);
            progress.NotificationType = RequestProgress.en_NotificationType.EndingSuccess;
            progress.Value = 100;
            if (del != null) del(progress);
            // The font count is a single byte at offset 24, so it can be at most 255.
            Int32 NumFonts = Request.IncomingBuffer[24];
            // There must be at least one font, and the reply must reach past the checksum table.
            // That table starts at offset 256 with four bytes per font, so 3 fonts need at least
            // 268 bytes.
            if (NumFonts < 1 || Request.IncomingBuffer.Length < 256 + NumFonts * 4) throw new RemoteDisplayException("The fonts table header contains invalid data.", eRemotePlcException.UnexpectedError);

            Int32[] FontsCheckSum = new Int32[NumFonts];

            // The checksum for 1-based font n is stored at FontsCheckSum[n - 1].
            for (Int32 i = 0; i < NumFonts; i++)
                FontsCheckSum[i] = BitConverter.ToInt32(Request.IncomingBuffer, 256 + i * 4);

            //READ EACH FONT HEADER
            progress.Minimum = 0;
            progress.Maximum = 100;
            progress.NotificationType = RequestProgress.en_NotificationType.Initializing;
            progress.Text = "Reading Fonts Headers";
            progress.Value = 0;
            if (del != null) del(progress);
            // The per-font headers follow the main table 2048 bytes after the pointer and are read
            // as one block of NumFonts * 2048 elements.
            Request = new BinaryRequest()
            {
                CommandCode = 0x01,
                Address = FontsHeaderPointer + 2048,
                ElementsCount = FONT_HEADER_SIZE * NumFonts,
                ChunkSizeAlignment = 0x2,
                FlashBankSize = 1024 * 256,
                SubCommand = 1
            };
            Requests = new ReadWriteRequest[] { Request };
            Plc.ReadWrite(ref Requests);
            progress.NotificationType = RequestProgress.en_NotificationType.EndingSuccess;
            progress.Value = 100;
            if (del != null) del(progress);
            Byte[] FontsHeadersTmp = Request.IncomingBuffer;
            // A missing or short reply is rejected here, before any header slice is copied, so the
            // Array.Copy calls below cannot run past the block.
            if (FontsHeadersTmp == null || FontsHeadersTmp.Length < FONT_HEADER_SIZE * NumFonts) throw new RemoteDisplayException("The fonts table header contains invalid data.", eRemotePlcException.UnexpectedError);
            // From here on the progress range counts fonts rather than percent.
            progress.Minimum = 0;
            progress.Maximum = NumFonts;
            progress.NotificationType = RequestProgress.en_NotificationType.Initializing;
            progress.Text = "Importing Fonts...";
            progress.Value = 0;
            if (del != null) del(progress);
            Int32 StartOffset, EndOffset, Length;
            Byte[] FontHeader;
            Byte[] FontDataArray;
            Int32 CheckSum;
            // Handles fonts 1 to NumFonts - 1. Font Index uses header Index - 1, and its end is
            // the start address of the following header, read from offset 4 of each header. With
            // NumFonts = 3, font 1 spans header 0's start to header 1's start, font 2 spans header
            // 1's start to header 2's start, and font 3 is left to the scan after the loop. With
            // NumFonts = 1 the loop body never runs.
            for (Int32 Index = 1; Index < NumFonts; Index++)
            {
                progress.NotificationType = RequestProgress.en_NotificationType.Running;
                progress.Text = "Importing Font " + Index + "/" + NumFonts;
                // Value is set to Index - 1 before the read and to Index after the insert, so a
                // listener sees each font as starting and then finished.
                progress.Value = Index - 1;
                if (del != null) del(progress);
                StartOffset = BitConverter.ToInt32(FontsHeadersTmp, (Index - 1) * FONT_HEADER_SIZE + 4);//Font address to Start
                EndOffset = BitConverter.ToInt32(FontsHeadersTmp, Index * FONT_HEADER_SIZE + 4);//Font address to End
                FontHeader = new Byte[FONT_HEADER_SIZE];
                Array.Copy(FontsHeadersTmp, (Index - 1) * FONT_HEADER_SIZE, FontHeader, 0, FONT_HEADER_SIZE);
                Length = EndOffset - StartOffset;
                // A negative length means the start addresses are out of order, so the table is
                // rejected. A zero length passes and is read as an empty font.
                if (Length < 0) throw new RemoteDisplayException("The fonts table header contains invalid data.", eRemotePlcException.UnexpectedError);
                Request = new BinaryRequest()
                {
                    CommandCode = 0x01,
                    Address = StartOffset,
                    ElementsCount = Length,
                    ChunkSizeAlignment = 0x2,
                    FlashBankSize = 1024 * 256,
                    SubCommand = 1
                };
                Requests = new ReadWriteRequest[] { Request };
                Plc.ReadWrite(ref Requests);
                FontDataArray = Request.IncomingBuffer;
                // The CRC of the raw font bytes must equal the table checksum for this font. A
                // mismatch aborts the whole restore, and earlier fonts have already been inserted
                // by then.
                CheckSum = Utils.CalcCrc(FontDataArray);
                if (CheckSum != FontsCheckSum[Index - 1]) throw new RemoteDisplayException("The calculated checksum for the fonts does not match the expected checksum.", eRemotePlcException.UnexpectedError);
                m_DAL.insertRestoredFontIntoDB(Index, FontsCheckSum[Index - 1], FontDataArray, FontHeader, Plc.PlcDBItem.ID);

                progress.NotificationType = RequestProgress.en_NotificationType.Running;
                progress.Text = "Importing Font " + Index + "/" + NumFonts;
                progress.Value = Index;
                if (del != null) del(progress);
            }
            // The last font has no following header to give its end address, so it is handled
            // separately.
            progress.NotificationType = RequestProgress.en_NotificationType.Running;
            progress.Text = "Importing Font " + NumFonts + "/" + NumFonts;
            progress.Value = NumFonts - 1;
            if (del != null) del(progress);
            FontHeader = new Byte[FONT_HEADER_SIZE];
            Array.Copy(FontsHeadersTmp, (NumFonts - 1) * FONT_HEADER_SIZE, FontHeader, 0, FONT_HEADER_SIZE);
            StartOffset = BitConverter.ToInt32(FontsHeadersTmp, (NumFonts - 1) * FONT_HEADER_SIZE + 4);//Font address to Start
            // Scans the last header backwards in 8-byte steps, from offset NumFonts*2048 - 12 down
            // to that header's start-address field at +4, and stops at the first non-zero Int32.
            // For NumFonts = 1 the scan visits 2036, 2028 and so on down to 4. If every visited
            // entry is zero, nothing is read or inserted for the last font, yet progress still
            // ends with success.
            for (Int32 Index = NumFonts * FONT_HEADER_SIZE - 12; Index >= (NumFonts - 1) * FONT_HEADER_SIZE + 4; Index -= 8)
            {
                EndOffset = BitConverter.ToInt32(FontsHeadersTmp, Index);//Font address to End
                if (EndOffset != 0)
                {
                    // The UInt16 stored right after the found entry is read as LastCharCode. The
                    // length is that entry minus the start address plus LastCharCode * 2. For
                    // example, start 0x1000, entry 0x1800 and LastCharCode 0x40 give 2048 + 128 =
                    // 2176 elements.
                    Int32 LastCharCode = BitConverter.ToUInt16(FontsHeadersTmp, Index + 4);
                    EndOffset = EndOffset - StartOffset + LastCharCode * 2;
                    if (EndOffset < 0) throw new RemoteDisplayException("The fonts table header contains invalid data.", eRemotePlcException.UnexpectedError);
                    Request = new BinaryRequest()
                    {
                        CommandCode = 0x01,
                        Address = StartOffset,
                        ElementsCount = EndOffset,
                        ChunkSizeAlignment = 0x2,
                        FlashBankSize = 1024 * 256,
                        SubCommand = 1
                    };
                    Requests = new ReadWriteRequest[] { Request };
                    Plc.ReadWrite(ref Requests);
                    FontDataArray = Request.IncomingBuffer;
                    CheckSum = Utils.CalcCrc(FontDataArray);
                    if (CheckSum != FontsCheckSum[NumFonts - 1]) throw new RemoteDisplayException("The calculated checksum for the fonts does not match the expected checksum.", eRemotePlcException.UnexpectedError);
                    m_DAL.insertRestoredFontIntoDB(NumFonts, FontsCheckSum[NumFonts - 1], FontDataArray, FontHeader, Plc.PlcDBItem.ID);
                    // Only the last non-zero entry is used, so the scan ends after one read.
                    break;
                }
            }
            // Two final notifications are sent: a Running update at the full count, then
            // EndingSuccess.
            progress.NotificationType = RequestProgress.en_NotificationType.Running;
            progress.Text = "Importing Font " + NumFonts + "/" + NumFonts;
            progress.Value = NumFonts;
            if (del != null) del(progress);
            progress.NotificationType = RequestProgress.en_NotificationType.EndingSuccess;
            progress.Text = "Importing Font " + NumFonts + "/" + NumFonts;
            progress.Value = NumFonts;
            if (del != null) del(progress);
        }

        /// <summary>
        /// Reads the image library header, then all image headers. It validates the combined header
        /// block with calcChecksum, then reads, decompresses and CRC-checks each image and stores
        /// it under its 0-based index. Unlike fonts, each image header carries its own flash
        /// address and byte count, so no address arithmetic between entries is needed.
        /// </summary>
        void restoreImagesFromPLC(ProgressStatusChangedDelegate del)
        {
            // Both header sizes come from the Utils header types. The main header and the
            // per-image headers are assumed to be contiguous in flash.
            Int32 MAIN_IMAGES_HEADER_SIZE = Utils.ImageLibraryHeader.GetSize();
            Int32 IMAGE_HEADER_SIZE = Utils.ImageHeader.GetSize();
            // Subcommand 7 returns the flash address of the image library, in the same way
            // subcommand 4 does for fonts.
            BinaryRequest Request = new BinaryRequest()
            {
                CommandCode = 0x10,
                SubCommand = 7 //READ IMAGES HEADERS POINTER
            };
            ReadWriteRequest[] Requests = new ReadWriteRequest[] { Request };
            Plc.ReadWrite(ref Requests);
            Int32 ImagesHeaderPointer = BitConverter.ToInt32(Request.IncomingBuffer, 0);
            RequestProgress progress = new RequestProgress();
            progress.Minimum = 0;
            progress.Maximum = 100;
            progress.NotificationType = RequestProgress.en_NotificationType.Initializing;
            progress.Text = "Reading Main Images Header";
            progress.Value = 0;
            if (del != null) del(progress);
            Request = new BinaryRequest()
            {
                CommandCode = 0x01,
                Address = ImagesHeaderPointer,
                ElementsCount = MAIN_IMAGES_HEADER_SIZE,
                ChunkSizeAlignment = 0x2,
                FlashBankSize = 1024 * 256,
                SubCommand = 1
            };
            Requests = new ReadWriteRequest[] { Request };
            Plc.ReadWrite(ref Requests);
            progress.NotificationType = RequestProgress.en_NotificationType.EndingSuccess;
            progress.Value = 100;
            if (del != null) del(progress);
            // MainImagesHeaderTmp is the same array as this reply buffer. The header object is
            // built from it before bytes 8 to 11 are cleared further down.
            Byte[] MainImagesHeaderTmp = Request.IncomingBuffer;
            Utils.ImageLibraryHeader newLibraryHeader = new Utils.ImageLibraryHeader(Request.IncomingBuffer);

            // The header is rejected unless its two marker bytes hold 0x49 and 0x54, Crc is not
            // -1, and NumImages is not negative. Zero images is accepted and leads to an empty
            // import.
            if ((newLibraryHeader.byte_I != 0x49) || (newLibraryHeader.byte_T != 0x54) || (newLibraryHeader.Crc == -1) || (newLibraryHeader.NumImages < 0)) throw new RemoteDisplayException("The Image table header contains invalid data.", eRemotePlcException.UnexpectedError);

            Utils.ImageHeader[] ImagesHeader = new Utils.ImageHeader[newLibraryHeader.NumImages];
            //READ EACH IMAGE HEADER
            progress.Minimum = 0;
            progress.Maximum = 100;
            progress.NotificationType = RequestProgress.en_NotificationType.Initializing;
            progress.Text = "Reading Images Headers";
            progress.Value = 0;
            if (del != null) del(progress);
            // The image headers start immediately after the main header and are fetched as one
            // block of IMAGE_HEADER_SIZE * NumImages elements.
            Request = new BinaryRequest()
            {
                CommandCode = 0x01,
                Address = ImagesHeaderPointer + MAIN_IMAGES_HEADER_SIZE,
                ElementsCount = IMAGE_HEADER_SIZE * newLibraryHeader.NumImages,
                ChunkSizeAlignment = 0x2,
                FlashBankSize = 1024 * 256,
                SubCommand = 1
            };
            Requests = new ReadWriteRequest[] { Request };
            Plc.ReadWrite(ref Requests);
            progress.NotificationType = RequestProgress.en_NotificationType.EndingSuccess;
            progress.Value = 100;
            if (del != null) del(progress);
            if (Request.IncomingBuffer == null || Request.IncomingBuffer.Length < IMAGE_HEADER_SIZE * ImagesHeader.Length) throw new RemoteDisplayException("The Image table header contains invalid data.", eRemotePlcException.UnexpectedError);

            // Splits the block into fixed-size slices and parses each one into an ImageHeader.
            for (int imgHeaderIdx = 0; imgHeaderIdx < ImagesHeader.Length; imgHeaderIdx++)
            {
                Byte[] imgHeaderArray = new Byte[IMAGE_HEADER_SIZE];
                Array.Copy(Request.IncomingBuffer, imgHeaderIdx * IMAGE_HEADER_SIZE, imgHeaderArray, 0, IMAGE_HEADER_SIZE);
                ImagesHeader[imgHeaderIdx] = new Utils.ImageHeader(imgHeaderArray);
            }
            
            // The expected value is taken from the parsed header first. Bytes 8 to 11 of the main
            // header copy are then zeroed, and the checksum runs over that main header followed by
            // all image headers. The stored value must therefore have been computed with those
            // four bytes zero.
            int tableCheckSum1 = newLibraryHeader.Checksum;
            MainImagesHeaderTmp[8] = 0x00;
            MainImagesHeaderTmp[9] = 0x00;
            MainImagesHeaderTmp[10] = 0x00;
            MainImagesHeaderTmp[11] = 0x00;
            Byte[] byteFullHeader = new byte[MAIN_IMAGES_HEADER_SIZE + Request.IncomingBuffer.Length];
            System.Array.Copy(MainImagesHeaderTmp, 0, byteFullHeader, 0, MainImagesHeaderTmp.Length);
            System.Array.Copy(Request.IncomingBuffer, 0, byteFullHeader, MainImagesHeaderTmp.Length, Request.IncomingBuffer.Length);
            Int32 calculatedChecksum = calcChecksum(byteFullHeader);
            if (calculatedChecksum != tableCheckSum1) throw new RemoteDisplayException("The calculated checksum for the images does not match the expected checksum.", eRemotePlcException.UnexpectedError);
            progress.Minimum = 0;
            // Maximum is one above the image count, while the last value sent is the count itself.
            progress.Maximum = ImagesHeader.Length + 1;
            progress.NotificationType = RequestProgress.en_NotificationType.Initializing;
            progress.Text = "Importing Images...";
            progress.Value = 0;
            if (del != null) del(progress);
            for (int imgIdx = 0; imgIdx < ImagesHeader.Length; imgIdx++)
            {
                progress.NotificationType = RequestProgress.en_NotificationType.Running;
                progress.Text = "Importing Image " + (imgIdx + 1) + "/" + ImagesHeader.Length;
                progress.Value = imgIdx;
                if (del != null) del(progress);
                // An image whose Dx and Dy are both zero or less is skipped: it is neither read
                // nor stored, but progress still advances past it.
                if (ImagesHeader[imgIdx].Dx > 0 || ImagesHeader[imgIdx].Dy > 0)
                {
                    Request = new BinaryRequest()
                    {
                        CommandCode = 0x01,
                        Address = ImagesHeader[imgIdx].ImgAddrInFlash,
                        ElementsCount = ImagesHeader[imgIdx].NumOfBytesInFlash,
                        ChunkSizeAlignment = 0x2,
                        FlashBankSize = 1024 * 256,
                        SubCommand = 1
                    };
                    Requests = new ReadWriteRequest[] { Request };
                    Plc.ReadWrite(ref Requests);
                    Byte[] theDataBytes = Request.IncomingBuffer;
                    // CompressionType 1 means run-length compressed data. ImageType 16 uses the
                    // 16-bpp variant of the decompressor, and every other type uses the generic
                    // one. Any other compression type keeps the raw bytes.
                    if (ImagesHeader[imgIdx].CompressionType == 1)
                    {
                        if (ImagesHeader[imgIdx].ImageType == 16)
                        {
                            theDataBytes = Utils.UnCompressDataRlcFor16Bpp(theDataBytes);
                        }
                        else
                        {
                            theDataBytes = Utils.UnCompressDataRlc(theDataBytes);
                        }
                    }
                    // The CRC is checked on the decompressed bytes. If it fails, a second attempt
                    // hashes the Unicode-encoded decimal text of Dx, then of Dy, in front of the
                    // data. For example, Dx 100 and Dy 50 prepend the bytes of "100" and "50".
                    // Only when both attempts fail is the image rejected.
                    if (Utils.CalcCrc(theDataBytes) != ImagesHeader[imgIdx].Crc)
                    { //if this fails, try to add the dimensions to the data.
                        List<byte> theDataWithDimensions = new List<byte>();
                        theDataWithDimensions.AddRange(Portable.Text.Encoding.Unicode.GetBytes(ImagesHeader[imgIdx].Dx.ToString()));
                        theDataWithDimensions.AddRange(Portable.Text.Encoding.Unicode.GetBytes(ImagesHeader[imgIdx].Dy.ToString()));
                        theDataWithDimensions.AddRange(theDataBytes);
                        if (Utils.CalcCrc(theDataWithDimensions.ToArray()) != ImagesHeader[imgIdx].Crc)
                        {
                            throw new RemoteDisplayException("Image decompression failed on either checksum or size.", eRemotePlcException.UnexpectedError);
                        }
                    }
                    // The decompressed size must be exactly ImgLengthInWords * 2 bytes, so 1000
                    // words must give 2000 bytes.
                    if (theDataBytes.Length != ImagesHeader[imgIdx].ImgLengthInWords * 2) throw new RemoteDisplayException("Image decompression failed on either checksum or size.", eRemotePlcException.UnexpectedError);
                    // Images are stored with their 0-based header index, whereas fonts are stored
                    // with 1-based numbers.
                    m_DAL.insertRestoredImageIntoDB(imgIdx, theDataBytes, ImagesHeader[imgIdx], Plc.PlcDBItem.ID);
                }
                progress.NotificationType = RequestProgress.en_NotificationType.Running;
                progress.Text = "Importing Image " + (imgIdx + 1) + "/" + ImagesHeader.Length;
                progress.Value = imgIdx + 1;
                if (del != null) del(progress);
            }
            progress.NotificationType = RequestProgress.en_NotificationType.EndingSuccess;
            progress.Text = "Importing Image " + ImagesHeader.Length + "/" + ImagesHeader.Length;
            progress.Value = ImagesHeader.Length;
            if (del != null) del(progress);
        }

        /// <summary>
        /// Adds the buffer as consecutive signed 16-bit values in the platform's byte order and
        /// keeps the low 24 bits. The buffer must have an even length, because with an odd length
        /// the last ToInt16 call would need a byte past the end and BitConverter throws. The sum
        /// wraps silently on overflow, since the code is not checked. A negative total such as -2
        /// masks to 0xFFFFFE.
        /// </summary>
        Int32 calcChecksum(Byte[] binData)
        {
            Int32 Index = 0;
            Int32 Checksum = 0;
            for (Index = 0; Index < binData.Length; Index += 2)
            {
                Checksum += (BitConverter.ToInt16(binData, Index));
            }
            return Checksum & 0xFFFFFF;
        }

        /// <summary>
        /// Chooses the refresh command for one of the four alarm screens, sends it, and copies the
        /// reply into dataToDisplay. For any other screen status, a failed request, or a null
        /// reply, the method returns with dataToDisplay unchanged, and the caller cannot tell these
        /// cases apart.
        /// </summary>
        void readAlarmsDisplayData(en_ScreenStatus screenStatus, ref byte[] dataToDisplay)
        {
            Int32 Function;
            switch (screenStatus)
            {
                case en_ScreenStatus.AlarmGroupList:
                    Function = (int)Func.REFRESH_ALARM_GROUP_LIST;
                    break;
                case en_ScreenStatus.AlarmsList:
                    Function = (int)Func.REFRESH_ALARM_LIST;
                    break;
                case en_ScreenStatus.AlarmDetails:
                    Function = (int)Func.REFRESH_ALARM_INFO;
                    break;
                case en_ScreenStatus.AlarmsHistory:
                    Function = (int)Func.REFRESH_ALARM_HISTORY;
                    break;
                default:
                    return;
            }

            //Data Request 1-We Collect All Data needed for display
            BinaryRequest Request = new BinaryRequest() { CommandCode = Function };
            ReadWriteRequest[] Requests = new ReadWriteRequest[] { Request };

            try
            {
                Plc.ReadWrite(ref Requests);
            }
            catch
            { return; }
            // If IncomingBuffer is null, reading its Length throws before the new array is
            // assigned. The catch then leaves the caller's original buffer in place.
            try
            {
                dataToDisplay = new byte[Request.IncomingBuffer.Length];
                Array.Copy(Request.IncomingBuffer, 0, dataToDisplay, 0, dataToDisplay.Length);
            }
            catch { }
        }

        /// <summary>
        /// Draws the static parts of the alarm group list inside a centred 320x240 panel. It draws
        /// the background, a 38-pixel gradient title bar with a 246x30 colour-0 title box, a yellow
        /// ESC button, a 30-pixel column-caption row, and a refresh button with its icon at the
        /// bottom. Every position is an offset from the panel's top-left corner, which is (240,
        /// 120) on an 800x480 display, so the title box lands at (244, 124). Shapes are drawn
        /// before the captions that sit on them, and the icon is drawn last.
        /// </summary>
        void drawGroupsListDisplayStaticElements()
        {
            var RectData = new Entities.FlatRectangleEntity()
            {
                Left = (this.RemotePLC.DisplayWidth - 320) / 2,
                Top = (this.RemotePLC.DisplayHeight - 240) / 2,
                Width = 320,
                Height = 240,
                FlatColorIndex = 104
            };

            Drawer.Draw(RectData);

            var GradientRectEntity = new Entities.GradientRectangleEntity()
            {
                Left = (this.RemotePLC.DisplayWidth - 320) / 2,
                Top = (this.RemotePLC.DisplayHeight - 240) / 2,
                Width = 320,
                Height = 38,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed
            };

            Drawer.Draw(GradientRectEntity);

            RectData = new Entities.FlatRectangleEntity()
            {
                Left = (this.RemotePLC.DisplayWidth - 320) / 2 + 4,
                Top = (this.RemotePLC.DisplayHeight - 240) / 2 + 4,
                Width = 246,
                Height = 30,
                FlatColorIndex = 0
            };

            Drawer.Draw(RectData);
            Rectangle frame = new Rectangle()
            {
                X = (this.RemotePLC.DisplayWidth - 320) / 2 + 4,
                Y = (this.RemotePLC.DisplayHeight - 240) / 2 + 4,
                Width = 246,
                Height = 30
            };
            // Each caption follows the same steps: take its PLC text address from tADS, read the
            // string and character-set index from the PLC, centre it in a frame, and draw it.
            Int16 iTextAddressRef = this.m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayTitle;
            string sText = "";
            int iTxtCharSetIndex = 0;
            Utils.ReadStorageStringParamsFromPlc(iTextAddressRef, out sText, out iTxtCharSetIndex, Plc);
            Rectangle txtCtrlPos = m_FontDrawer.CalculateTextPosition(frame, FontDrawer.en_TextAlignment.MiddleCenter, sText, iTxtCharSetIndex);
            SimpleTextEntity TextEnt = new SimpleTextEntity(txtCtrlPos.X, txtCtrlPos.Y, sText, this.m_FontDrawer, iTxtCharSetIndex, 6, 0, -1, false);
            Drawer.Draw(TextEnt);

            GradientRectEntity = new Entities.GradientRectangleEntity()
            {
                Left = (this.RemotePLC.DisplayWidth - 320) / 2 + 254,
                Top = (this.RemotePLC.DisplayHeight - 240) / 2 + 4,
                Width = 62,
                Height = 30,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.Yellow,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed
            };

            Drawer.Draw(GradientRectEntity);
            // The ESC caption is centred in the 62x30 yellow button at panel offset (254, 4).
            frame = new Rectangle()
            {
                X = (this.RemotePLC.DisplayWidth - 320) / 2 + 254,
                Y = (this.RemotePLC.DisplayHeight - 240) / 2 + 4,
                Width = 62, 
                Height = 30
            };
            Int16 iTextAddressRefESC = this.m_AlarmsDluStruct.tADS.iSSEsc;
            sText = "";
            iTxtCharSetIndex = 0;
            Utils.ReadStorageStringParamsFromPlc(iTextAddressRefESC, out sText, out iTxtCharSetIndex, Plc);
            txtCtrlPos = m_FontDrawer.CalculateTextPosition(frame, FontDrawer.en_TextAlignment.MiddleCenter, sText, iTxtCharSetIndex);
            TextEnt = new SimpleTextEntity(txtCtrlPos.X, txtCtrlPos.Y, sText, this.m_FontDrawer, iTxtCharSetIndex, 0, 99, -1, false);
            Drawer.Draw(TextEnt);

            GradientRectEntity = new Entities.GradientRectangleEntity()
            {
                Left = (this.RemotePLC.DisplayWidth - 320) / 2,
                Top = (this.RemotePLC.DisplayHeight - 240) / 2 + 38,
                Width = 320,
                Height = 30,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed
            };

            Drawer.Draw(GradientRectEntity);
            // This frame covers the caption row. The ID, Res and Count captions use it only for
            // vertical centring, and their X positions are overwritten with fixed offsets of 15,
            // 45 and 82.
            frame = new Rectangle()
            {
                X = (this.RemotePLC.DisplayWidth - 320) / 2,
                Y = (this.RemotePLC.DisplayHeight - 240) / 2 + 38,
                Width = 320,
                Height = 30
            };
            Int16 iTextAddressRefID = this.m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayID;
            sText = "";
            iTxtCharSetIndex = 0;
            Utils.ReadStorageStringParamsFromPlc(iTextAddressRefID, out sText, out iTxtCharSetIndex, Plc);
            txtCtrlPos = m_FontDrawer.CalculateTextPosition(frame, FontDrawer.en_TextAlignment.MiddleCenter, sText, iTxtCharSetIndex);
            txtCtrlPos.X = (this.RemotePLC.DisplayWidth - 320) / 2 + 15;
            TextEnt = new SimpleTextEntity(txtCtrlPos.X, txtCtrlPos.Y, sText, this.m_FontDrawer, iTxtCharSetIndex, 6, 103, -1, false);
            Drawer.Draw(TextEnt);

            Int16 iTextAddressRefRes = this.m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayRes;
            sText = "";
            iTxtCharSetIndex = 0;
            Utils.ReadStorageStringParamsFromPlc(iTextAddressRefRes, out sText, out iTxtCharSetIndex, Plc);
            txtCtrlPos = m_FontDrawer.CalculateTextPosition(frame, FontDrawer.en_TextAlignment.MiddleCenter, sText, iTxtCharSetIndex);
            txtCtrlPos.X = (this.RemotePLC.DisplayWidth - 320) / 2 + 45;
            TextEnt = new SimpleTextEntity(txtCtrlPos.X, txtCtrlPos.Y, sText, this.m_FontDrawer, iTxtCharSetIndex, 6, 103, -1, false);
            Drawer.Draw(TextEnt);

            Int16 iTextAddressRefCount = this.m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayCount;
            sText = "";
            iTxtCharSetIndex = 0;
            Utils.ReadStorageStringParamsFromPlc(iTextAddressRefCount, out sText, out iTxtCharSetIndex, Plc);
            txtCtrlPos = m_FontDrawer.CalculateTextPosition(frame, FontDrawer.en_TextAlignment.MiddleCenter, sText, iTxtCharSetIndex);
            txtCtrlPos.X = (this.RemotePLC.DisplayWidth - 320) / 2 + 82;
            TextEnt = new SimpleTextEntity(txtCtrlPos.X, txtCtrlPos.Y, sText, this.m_FontDrawer, iTxtCharSetIndex, 6, 103, -1, false);
            Drawer.Draw(TextEnt);

            Int16 iTextAddressRefName = this.m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayGroupName;
            sText = "";
            iTxtCharSetIndex = 0;
            Utils.ReadStorageStringParamsFromPlc(iTextAddressRefName, out sText, out iTxtCharSetIndex, Plc);
            // The group-name caption is centred in its own 161x34 frame starting at panel offset
            // 120.
            frame = new Rectangle()
            {
                X = (this.RemotePLC.DisplayWidth - 320) / 2 + 120, 
                Y = (this.RemotePLC.DisplayHeight - 240) / 2 + 38,
                Width = 161, 
                Height = 34
            };
            txtCtrlPos = m_FontDrawer.CalculateTextPosition(frame, FontDrawer.en_TextAlignment.MiddleCenter, sText, iTxtCharSetIndex);
            TextEnt = new SimpleTextEntity(txtCtrlPos.X, txtCtrlPos.Y, sText, this.m_FontDrawer, iTxtCharSetIndex, 6, 103, -1, false);
            Drawer.Draw(TextEnt);

            Int16 iTextAddressRefDetails = this.m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayDetails;
            sText = "";
            iTxtCharSetIndex = 0;
            Utils.ReadStorageStringParamsFromPlc(iTextAddressRefDetails, out sText, out iTxtCharSetIndex, Plc);
            // The Details caption reuses the 161x34 group-name frame for its vertical position,
            // and its X is then fixed at panel offset 266.
            txtCtrlPos = m_FontDrawer.CalculateTextPosition(frame, FontDrawer.en_TextAlignment.MiddleCenter, sText, iTxtCharSetIndex);
            txtCtrlPos.X = (this.RemotePLC.DisplayWidth - 320) / 2 + 266;
            TextEnt = new SimpleTextEntity(txtCtrlPos.X, txtCtrlPos.Y, sText, this.m_FontDrawer, iTxtCharSetIndex, 6, 103, -1, false);
            Drawer.Draw(TextEnt);

            GradientRectEntity = new Entities.GradientRectangleEntity()
            {
                Left = (this.RemotePLC.DisplayWidth - 320) / 2,
                Top = (this.RemotePLC.DisplayHeight - 240) / 2 + 209,
                Width = 76,
                Height = 31,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed
            };
            Drawer.Draw(GradientRectEntity);

            Int16 iTextAddressRefRefresh = this.m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayRefresh;
            sText = "";
            iTxtCharSetIndex = 0;
            Utils.ReadStorageStringParamsFromPlc(iTextAddressRefRefresh, out sText, out iTxtCharSetIndex, Plc);
            // The refresh caption is centred in the 76x31 button and then moved 15 pixels right,
            // which leaves room for the icon drawn at panel offset (3, 214).
            frame = new Rectangle()
            {
                X = (this.RemotePLC.DisplayWidth - 320) / 2, 
                Y = (this.RemotePLC.DisplayHeight - 240) / 2 + 209,
                Width = 76, 
                Height = 31
            };
            txtCtrlPos = m_FontDrawer.CalculateTextPosition(frame, FontDrawer.en_TextAlignment.MiddleCenter, sText, iTxtCharSetIndex);
            txtCtrlPos.X += 15;
            TextEnt = new SimpleTextEntity(txtCtrlPos.X, txtCtrlPos.Y, sText, this.m_FontDrawer, iTxtCharSetIndex, 6, 103, -1, false);
            Drawer.Draw(TextEnt);

            //Draw the refresh system icon on top of the refresh button.
            m_ImageDrawer.DrawSystemImage(DrawingUtils.en_SystemIcons.Refresh,
                                          (this.RemotePLC.DisplayWidth - 320) / 2 + 3, 
                                          (this.RemotePLC.DisplayHeight - 240) / 2 + 214);
        }

        /// <summary>
        /// Draws the same group-list header from system images at fixed pixel positions. Only the
        /// background is stretched to the full display size; the ESC button and yellow bar are
        /// drawn at absolute coordinates with zero width and height. Captions are placed at fixed
        /// coordinates without any centring calculation. Compared with the panel version, this
        /// method draws no Res caption and no refresh button.
        /// </summary>
        void drawGroupsListDisplayStaticElementsV2()
        {
            m_ImageDrawer.DrawImageByIndex((int)SystemImages.AlarmInGroupBackground, 0, 0, this.RemotePLC.DisplayWidth, this.RemotePLC.DisplayHeight);
            m_ImageDrawer.DrawImageByIndex((int)SystemImages.AlarmEscButton, 680, 5, 0, 0);
            m_ImageDrawer.DrawImageByIndex((int)SystemImages.AlarmYellowBar, 230, 0, 0, 0);

            Int16 iTextAddressRef = this.m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayTitle;
            string sText = "";
            int iTxtCharSetIndex = 0;
            Utils.ReadStorageStringParamsFromPlc(iTextAddressRef, out sText, out iTxtCharSetIndex, Plc);
            // Every caption here passes true as the last SimpleTextEntity argument, where the
            // panel version passes false.
            SimpleTextEntity TextEnt = new SimpleTextEntity(300, 15, sText, this.m_FontDrawer, iTxtCharSetIndex, 255, 0, -1, true);
            Drawer.Draw(TextEnt);

            Int16 iTextAddressRefESC = this.m_AlarmsDluStruct.tADS.iSSEsc;
            sText = "";
            iTxtCharSetIndex = 0;
            Utils.ReadStorageStringParamsFromPlc(iTextAddressRefESC, out sText, out iTxtCharSetIndex, Plc);
            TextEnt = new SimpleTextEntity(720, 15, sText, this.m_FontDrawer, iTxtCharSetIndex, 6, 96, -1, true);
            Drawer.Draw(TextEnt);

            Int16 iTextAddressRefID = this.m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayID;
            sText = "";
            iTxtCharSetIndex = 0;
            Utils.ReadStorageStringParamsFromPlc(iTextAddressRefID, out sText, out iTxtCharSetIndex, Plc);
            TextEnt = new SimpleTextEntity(50, 60, sText, this.m_FontDrawer, iTxtCharSetIndex, 6, 96, -1, true);
            Drawer.Draw(TextEnt);

            Int16 iTextAddressRefCount = this.m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayCount;
            sText = "";
            iTxtCharSetIndex = 0;
            Utils.ReadStorageStringParamsFromPlc(iTextAddressRefCount, out sText, out iTxtCharSetIndex, Plc);
            TextEnt = new SimpleTextEntity(500, 60, sText, this.m_FontDrawer, iTxtCharSetIndex, 6, 96, -1, true);
            Drawer.Draw(TextEnt);

            Int16 iTextAddressRefName = this.m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayGroupName;
            sText = "";
            iTxtCharSetIndex = 0;
            Utils.ReadStorageStringParamsFromPlc(iTextAddressRefName, out sText, out iTxtCharSetIndex, Plc);
            TextEnt = new SimpleTextEntity(200, 60, sText, this.m_FontDrawer, iTxtCharSetIndex, 6, 96, -1, true);
            Drawer.Draw(TextEnt);

            Int16 iTextAddressRefDetails = this.m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayDetails;
            sText = "";
            iTxtCharSetIndex = 0;
            Utils.ReadStorageStringParamsFromPlc(iTextAddressRefDetails, out sText, out iTxtCharSetIndex, Plc);
            TextEnt = new SimpleTextEntity(580, 60, sText, this.m_FontDrawer, iTxtCharSetIndex, 6, 96, -1, true);
            Drawer.Draw(TextEnt);
        }
        #endregion

    }
}
