/*
 * Renders one remote PLC display cycle at a time: each Redraw asks the PLC which screen it shows,
 * then draws that screen through Drawer, mostly from PLC responses and DLU blocks. A one-time
 * initialization reads the PLC version, checks the pointers table version, builds the image and
 * font drawers, and loads the keyboard, trends and alarms DLUs into fields that later handlers
 * read. HMI pages are cached in currentPage and rebuilt only when the page changes or another
 * screen was shown in between, which m_PageNumOnLastCycle tracks. A separate path rebuilds the
 * local font and image cache from the PLC while the PLC is held in blind mode, and records the
 * PLC's CRCs so later runs can tell whether the cache still matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Evteria.RemoteOperator.Entities;
using Evteria.ComDriver;
using Evteria.ComDriver.Messages.DataRequest;
using Evteria.RemoteOperator.Fonts;
using Evteria.RemoteOperator.ImageHandler;
using Evteria.RemoteOperator.Trends;
using Communication.Textures;
using System.Threading.Tasks;

namespace Evteria.RemoteOperator.Presenters
{
    #region Core

    public partial class GraphicColorVisionPresenter : Presenter
    {
        #region Members
        private PlcVersion m_PlcVersion;
        private bool m_FirstTimeRun = true;
        private int m_PlcBufferSize;
        /// <summary>
        /// Guid of the HMI page drawn on the previous cycle, or -1 when that cycle showed any other
        /// screen; handleHmiDisplay compares against it to decide whether to rebuild the page.
        /// </summary>
        private int m_PageNumOnLastCycle = -1;
        private bool _isCacheFileMatched = false;
        private PageEntity currentPage;
        private DAL m_DAL = null;
        private FontDrawer m_FontDrawer;
        private ImageDrawer m_ImageDrawer;
        private byte[] m_KeyboardsDlu;
        /// <summary>
        /// Both are read from the PLC in handleTrendsDlu and handed to every newly built
        /// PageEntity.
        /// </summary>
        private int m_TrendsBufferAddress, m_TrendsHistoryAddress;
        private byte[] m_TrendsDlu;
        /// <summary>
        /// One entry per trend found in the trends DLU; the same array is shared with each page,
        /// and clearCurvesContent empties its per-page data on page changes.
        /// </summary>
        private TrendData[] m_TrendsData;
        private byte[] m_AlarmsDlu;
        /// <summary>
        /// Parsed from m_AlarmsDlu when the alarms DLU is loaded in handleAlarmsDlu.
        /// </summary>
        private Utils.MainDluInfoData m_AlarmsDluStruct;

        internal GraphicColorVisionPresenter()
        { }
        #endregion

        #region Public Methods
        /// <summary>
        /// Called once per refresh cycle; it dispatches to one screen handler, records whether an
        /// HMI page was drawn, then ends the cycle with sendInputEvents regardless of the screen.
        /// </summary>
        public override void Redraw()
        {
            int DisplayGuid = 0;

            // Must come first, because m_PlcVersion and the drawers used below are only set inside
            // firstTimeRun.
            if (m_FirstTimeRun)
            {
                firstTimeRun();
            }

            en_ScreenStatus screenStatus;
            // A BOOT model is shown as the DOS screen without asking the PLC for its status, so
            // DisplayGuid stays 0 on this path.
            if (m_PlcVersion.OPLCModel.Contains("BOOT"))
            {
                screenStatus = en_ScreenStatus.DosScreen;
            }
            else
            {
                screenStatus = getScreenStatus(out DisplayGuid);
            }

            // Only the HMIDisplay case stores a page guid; every other case, including undefined
            // status values that fall to default, stores -1, so the next HMI page is always
            // rebuilt from its DLU.
            switch (screenStatus)
            {
                case en_ScreenStatus.Info:
                    handleInfo();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.DosScreen:
                    handleDosScreen();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.VirtualKeypad:
                    handleVirtualKeypad();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.AccessToFlash:
                    handleSystemMode();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.Calibration:
                    handleCalibration();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.HMIDisplay:
                    handleHmiDisplay(DisplayGuid);
                    m_PageNumOnLastCycle = DisplayGuid;
                    break;
                case en_ScreenStatus.DayOfWeek:
                    handleDayOfWeek();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.DayOfMonth:
                    handleDayOfMonth();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.Month:
                    handleMonth();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.VirtualAlphanumericKeypad:
                    handleVirtualAlphanumericKeypad();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.AlarmGroupList:
                    // The alarm screens pick the V2 handlers when the remote PLC's alarm UI
                    // version is 2 or higher, and the older handlers otherwise.
                    if (RemotePLC.AlarmUIVersion >= 2)
                    {
                        handleAlarmGroupsListDisplayV2();
                    }
                    else
                    {
                        handleAlarmGroupsListDisplay();
                    }
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.AlarmsList:
                    if (RemotePLC.AlarmUIVersion >= 2)
                    {
                        handleAlarmAlarmsListDisplayV2();
                    }
                    else
                    {
                        handleAlarmAlarmsListDisplay();
                    }
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.AlarmDetails:
                    if (RemotePLC.AlarmUIVersion >= 2)
                    {
                        handleAlarmDetailsDisplayV2();
                    }
                    else
                    {
                        handleAlarmDetailsDisplay();
                    }
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.AlarmsHistory:
                    if (RemotePLC.AlarmUIVersion >= 2)
                    {
                        handleAlarmsHistoryDisplayV2();
                    }
                    else
                    {
                        handleAlarmsHistoryDisplay();
                    }
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.SdBrowserMain:
                    handleSdBrowserDisplay();
                    m_PageNumOnLastCycle = -1;
                    break;
                default:
                    m_PageNumOnLastCycle = -1;
                    break;
            }
            sendInputEvents();
        }

        public override void Dispose()
        {
            // The DAL exists only after firstTimeRun or CreateCacheFileFromPLC has run, hence the
            // null check.
            if (m_DAL != null) m_DAL.Dispose();
        }

        /// <summary>
        /// Rebuilds the local cache for this PLC: the stored cache is deleted, fonts and images are
        /// downloaded in blind mode, and the PLC's current CRCs are saved with the PLC record so
        /// HasMatchingCacheFile can later compare them.
        /// </summary>
        public override void CreateCacheFileFromPLC()
        {
            try
            {
                // The finally block below sends the exit-blind-mode request even when any step
                // here throws, including the enter request itself.
                m_DAL = new DAL();
                m_DAL.Connection.DeletePlcCache(Plc.PlcDBItem.ID);

                // Enter PLC into blind mode
                SetPlcBlindModeState(true);

                // get fonts
                restoreFontsFromPLC(null);

                // get Images
                restoreImagesFromPLC(null);


                // CRCs are read after the download, so the saved values describe the fonts and
                // images just stored.
                Dictionary<string, int> CRCs = getCRCFromPLC();
                Plc.PlcDBItem.ImagesCRC = CRCs[Utils.XmlElements.CacheImagesCrcAttribute];
                Plc.PlcDBItem.FontsCRC = CRCs[Utils.XmlElements.CacheFontsCrcAttribute];

                m_DAL.Connection.SavePlcModel(Plc.PlcDBItem); // User selection

            }
            finally
            {
                // Exit PLC from Blind mode
                SetPlcBlindModeState(false);
            }

        }

        /// <summary>
        /// Packs the PLC OS version string into one integer as ((major * 1000 + minor) * 100) +
        /// build; for example OSVersion "3.5" with build "12" gives (3000 + 5) * 100 + 12 = 300512.
        /// </summary>
        public int GetPlsOsVersion()
        {
            // Expects at least two dot-separated numeric parts; only the build number conversion
            // is guarded.
            string[] _strArrOsVersion = m_PlcVersion.OSVersion.Split('.');
            Int32 _keyOS = Convert.ToInt32(_strArrOsVersion[0]) * 1000;
            Int32 _keyOsVersion = Convert.ToInt32(_strArrOsVersion[1]);
            Int32 keyNumber = ((_keyOS + _keyOsVersion) * 100);
            try
            {
                // A build number that does not convert leaves the value without a build part, for
                // example 300500 for version 3.5.
                keyNumber += Convert.ToInt32(m_PlcVersion.OSBuildNum);
            }
            catch { }
            return keyNumber;
        }

        public override void RefreshScreen()
        {
            // Nothing is done here; drawing happens on each Redraw call.
            return;
        }

        /// <summary>
        /// A stored CRC of 0 for fonts or images is taken as no cache; otherwise both CRCs read
        /// from the PLC must equal the stored ones for the cache to count as matching.
        /// </summary>
        public override bool HasMatchingCacheFile()
        {
            if (Plc.PlcDBItem.FontsCRC == 0 || Plc.PlcDBItem.ImagesCRC == 0)
                return false; // No previous cached info

            Dictionary<string, int> CRCs = getCRCFromPLC();

            if ((CRCs[Utils.XmlElements.CacheFontsCrcAttribute] == Plc.PlcDBItem.FontsCRC) &&
                (CRCs[Utils.XmlElements.CacheImagesCrcAttribute] == Plc.PlcDBItem.ImagesCRC))
                return true;
            else
                return false;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs once, on the first Redraw, and fills the fields the screen handlers rely on; it
        /// reads the PLC several times and can throw.
        /// </summary>
        private void firstTimeRun()
        {
            m_PlcBufferSize = Plc.Version.PlcBuffer;
            m_PlcVersion = Plc.Version;
            // The flag is cleared before the checks below, so later Redraw calls skip this method
            // even if it threw.
            m_FirstTimeRun = false;
            m_TrendsBufferAddress = 0;
            m_TrendsHistoryAddress = 0;
            m_DAL = new DAL();
            // Pointers table versions below 4 stop initialization with a RemoteDisplayException
            // marked as too old an OS.
            if (readPointersTableVersion() < 4)
                throw new RemoteDisplayException("The OS on the PLC is too old for working with Remote Access", eRemotePlcException.PlcOsIsTooOld);

            // initialize image drawer
            m_ImageDrawer = new ImageDrawer(m_DAL, RemotePLC.DisplayWidth, Plc.PlcDBItem.ID);

            // Initialize the Font drawer
            if (HasMatchingCacheFile())
            {
                // CacheFile has already exist
                m_FontDrawer = new FontDrawer(m_DAL, Plc.PlcDBItem.ID);
            }
            else
            {
                m_FontDrawer = new FontDrawer(m_DAL, -1);
                m_DAL.ConvertProjectImagesTo32Bpp(-1);
                m_FontDrawer.FontsInfoDlu = Utils.GetDluDataByGuid(11, Plc);
                m_FontDrawer.UseMachineFonts = true;
            }

            // initialize Trends DLU
            handleDlu13();
        }

        #region Pointers table version
        /// <summary>
        /// read Pointers table version
        /// </summary>
        /// <returns>Pointers table version</returns>
        private int readPointersTableVersion()
        {

            BinaryRequest PointersTableRequest = new BinaryRequest()
            {
                CommandCode = 0x10,
                SubCommand = 0x0C,
            };
            ReadWriteRequest[] requests = { PointersTableRequest };
            Plc.ReadWrite(ref requests);
            int pointers_table_address = BitConverter.ToInt32(PointersTableRequest.IncomingBuffer, 0);

            PointersTableRequest = new BinaryRequest()
            {
                CommandCode = 0x01, //Read
                Address = pointers_table_address,
                ElementsCount = 4,
            };
            requests = new ReadWriteRequest[] { PointersTableRequest };
            Plc.ReadWrite(ref requests);
            return PointersTableRequest.IncomingBuffer[2];
        }
        #endregion

        #region Caching operations
        private void getUserCacheFile()
        {
        }

        /// <summary>
        /// Convert Images in DB to support 32 Bpp format
        /// </summary>
        private void convertImagesTo32Bpp()
        {
            m_DAL.ConvertProjectImagesTo32Bpp(Plc.PlcDBItem.ID);
        }

        /// <summary>
        /// Convert Images to 32 Bpp
        /// </summary>
        private void createRemoteAccessTemplate()
        {
            convertImagesTo32Bpp();
        }

        /// <summary>
        /// Read the DB CRC codes of the matching PLC that we are connected to
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, int> getCRCFromPLC()
        {
            // Both codes come from the same system-info command with different subcommands, each
            // as an Int32 starting at byte 6 of its response.
            int FontsCRC = 0;
            int ImagesCRC = 0;
            Dictionary<string, int> crcCodes = new Dictionary<string, int>();

            BinaryRequest CrcFontRequest = new BinaryRequest()
            {
                CommandCode = 0x18, //System info codes
                SubCommand = 0x00 //Fonts CRC
            };
            BinaryRequest CrcImgRequest = new BinaryRequest()
            {
                CommandCode = 0x18, //System info codes
                SubCommand = 0x01 //Images CRC
            };
            ReadWriteRequest[] requests = { CrcFontRequest };
            Plc.ReadWrite(ref requests);
            FontsCRC = BitConverter.ToInt32(CrcFontRequest.IncomingBuffer, 6);

            requests = new ReadWriteRequest[] { CrcImgRequest };
            Plc.ReadWrite(ref requests);
            ImagesCRC = BitConverter.ToInt32(CrcImgRequest.IncomingBuffer, 6);

            // The keys are the same cache attribute names that CreateCacheFileFromPLC and
            // HasMatchingCacheFile look up.
            crcCodes.Add(Utils.XmlElements.CacheFontsCrcAttribute, FontsCRC);
            crcCodes.Add(Utils.XmlElements.CacheImagesCrcAttribute, ImagesCRC);
            return crcCodes;
        }

        #endregion

        /// <summary>
        /// Set PLC to blind mode, must be set before font and image download
        /// Otherwise, download will fail
        /// </summary>
        /// <param name="inBlindMode">True - blind mode, False - Normal mode</param>
        private void SetPlcBlindModeState(bool inBlindMode)
        {
            // Entering and leaving blind mode use different command codes.
            if (inBlindMode)
            {
                BinaryRequest req = new BinaryRequest()
                {
                    CommandCode = 0x0B,
                    SubCommand = 0x02 //Enter Blind mode
                };
                ReadWriteRequest[] requests = { req };
                Plc.ReadWrite(ref requests);
                // Blocks the calling thread for 200 ms after the enter request, before any font or
                // image download starts; leaving blind mode has no wait.
                Task.Delay(200).Wait();
            }
            else
            {
                BinaryRequest req = new BinaryRequest()
                {
                    CommandCode = 0x13,
                    SubCommand = 0x00 //Exit Blind mode
                };
                ReadWriteRequest[] requests = { req };
                Plc.ReadWrite(ref requests);
            }
        }

        /// <summary>
        /// One request returns the status in byte 1 and the current page guid as a UInt16 at bytes
        /// 2 and 3; the guid is filled even when the status is not an HMI page.
        /// </summary>
        private en_ScreenStatus getScreenStatus(out int displayGuid)
        {
            BinaryRequest br = new BinaryRequest()
            {
                CommandCode = 0x15
            };
            ReadWriteRequest[] requests = { br };
            Plc.ReadWrite(ref requests);
            displayGuid = BitConverter.ToUInt16(br.IncomingBuffer, 2);
            try
            {
                // A byte with no matching enum member still becomes an en_ScreenStatus value and
                // falls to the default branch of Redraw.
                return (en_ScreenStatus)br.IncomingBuffer[1];
            }
            catch { return en_ScreenStatus.Unknown; }
        }
        /// <summary>
        /// DLU 13 lists other DLU guids as Int32 values: alarms at byte 8, trends at byte 12 and,
        /// only when the block has at least 20 bytes, keyboards at byte 16.
        /// </summary>
        private void handleDlu13()
        {
            byte[] dlu13 = Utils.GetDluDataByGuid(13, Plc);
            int _TrendsDluGuid = BitConverter.ToInt32(dlu13, 12);
            int _AlarmsDluGuid = BitConverter.ToInt32(dlu13, 8);
            // Without a keyboards entry m_KeyboardsDlu stays null, and
            // handleVirtualAlphanumericKeypad then returns without drawing the keyboard.
            if (dlu13.Length >= 20)
            {
                int _KeyboardsDluGuid = BitConverter.ToInt32(dlu13, 16);
                handleKeyboardsDlu(_KeyboardsDluGuid);
            }
            handleTrendsDlu(_TrendsDluGuid);
            handleAlarmsDlu(_AlarmsDluGuid);
        }

        private void handleKeyboardsDlu(int Guid)
        {
            m_KeyboardsDlu = new byte[0];
            m_KeyboardsDlu = Utils.GetDluDataByGuid(Guid, Plc);
        }
        private void handleAlarmsDlu(int Guid)
        {
            m_AlarmsDlu = new byte[0];
            m_AlarmsDlu = Utils.GetDluDataByGuid(Guid, Plc);
            m_AlarmsDluStruct = new Utils.MainDluInfoData(m_AlarmsDlu);
        }

        /// <summary>
        /// Parses the trends DLU: byte 3 holds the trend count, bytes 4 to 19 hold eight UInt16
        /// offsets, one per trend slot, and a zero offset means the slot is unused.
        /// </summary>
        private void handleTrendsDlu(int Guid)
        {
            m_TrendsDlu = new byte[0];
            m_TrendsData = new TrendData[0];
            m_TrendsDlu = Utils.GetDluDataByGuid(Guid, Plc);
            int trendsCount = m_TrendsDlu[3];
            if (trendsCount > 0)
            {
                m_TrendsData = new TrendData[trendsCount];
                int counter = 0;
                for (int i = 0; i < 8; i++)
                {
                    // Slot i is numbered i + 1, so a trend in the third slot gets TrendNumber 3
                    // even when earlier slots are empty.
                    int trendDluPtr = BitConverter.ToUInt16(m_TrendsDlu, 4 + (i * 2));
                    if (trendDluPtr > 0)
                    {
                        m_TrendsData[counter] = new TrendData();
                        m_TrendsData[counter].TrendHmiDataList = new System.Collections.Generic.Dictionary<int, TrendHmiData>();
                        m_TrendsData[counter].TrendNumber = i + 1;
                        // Per trend the record holds the sampling interval as Int32 at +0, history
                        // samples as UInt16 at +4, a stop/run flag byte at +6 and the point count
                        // at +14.
                        m_TrendsData[counter].NumberOfHistorySamples = BitConverter.ToUInt16(m_TrendsDlu, trendDluPtr + 4);
                        m_TrendsData[counter].StopRunOperandExists = false;
                        if (m_TrendsDlu[trendDluPtr + 6] != 0x00)
                            m_TrendsData[counter].StopRunOperandExists = true;
                        m_TrendsData[counter].SamplingInterval = BitConverter.ToInt32(m_TrendsDlu, trendDluPtr);
                        int numberOfPoints = m_TrendsDlu[trendDluPtr + 14];
                        m_TrendsData[counter].BufferAddresses = new int[numberOfPoints];
                        for (int j = 0; j < numberOfPoints; j++)
                        {
                            // Point records are 14 bytes apart with their buffer address at +18;
                            // for an offset of 40, point 2 is read at 40 + 18 + 28 = 86.
                            m_TrendsData[counter].BufferAddresses[j] = BitConverter.ToInt32(m_TrendsDlu, trendDluPtr + 18 + (14 * j));
                        }
                        counter++;
                    }
                }
            }
            // Independent of the DLU, the PLC reports the trend buffer and trend history addresses
            // as Int32 values at bytes 2 and 6 of this response.
            BinaryRequest TrendsBuffer = new BinaryRequest()
            {
                CommandCode = 0x1E
            };
            ReadWriteRequest[] requests = { TrendsBuffer };
            Plc.ReadWrite(ref requests);
            m_TrendsBufferAddress = BitConverter.ToInt32(TrendsBuffer.IncomingBuffer, 2);
            m_TrendsHistoryAddress = BitConverter.ToInt32(TrendsBuffer.IncomingBuffer, 6);
        }

        /// <summary>
        /// Empties each trend's per-page HMI data so a new page starts without curves from the
        /// previous one.
        /// </summary>
        private void clearCurvesContent()
        {
            if (m_TrendsData == null)
                return;
            for (int i = 0; i < m_TrendsData.Length; i++)
            {
                if (m_TrendsData[i].TrendHmiDataList != null)
                    m_TrendsData[i].TrendHmiDataList.Clear();
            }
        }

        /// <summary>
        /// Builds a new PageEntity from the page's DLU when no page exists or the guid differs from
        /// the last cycle; otherwise it only refreshes the existing page's element data and entity
        /// status before drawing.
        /// </summary>
        private void handleHmiDisplay(int displayGuid)
        {
            if (currentPage == null || displayGuid != m_PageNumOnLastCycle)
            {
                // Curves and cached images belong to the old page, so they are released before the
                // new page is built.
                clearCurvesContent();
                m_DAL.DisposeImages();
                byte[] pageDlu = Utils.GetDluDataByGuid(displayGuid, Plc);
                currentPage = new PageEntity(pageDlu, displayGuid, Plc, m_PlcBufferSize, Drawer, RemotePLC.DisplayWidth, RemotePLC.DisplayHeight,
                    m_FontDrawer, m_ImageDrawer, m_PlcVersion)
                {
                    Guid = displayGuid,
                    Left = 0,
                    Top = 0
                };
                // A new page gets the trend definitions and addresses loaded at startup; these are
                // not reassigned while the same page stays on screen.
                currentPage.TrendsData = m_TrendsData;
                currentPage.TrendsBufferAddress = m_TrendsBufferAddress;
                currentPage.TrendsHistoryAddress = m_TrendsHistoryAddress;
            }
            else
            {
                currentPage.UpdateHmiElementsDluData();
                currentPage.ResyncColorVisionEntitiesStatus();
            }
            Drawer.Draw(currentPage);
        }

        /// <summary>
        /// Draws the numeric keypad the PLC reports: the keypad image centered on the display, the
        /// variable name above it, and the text being entered with a blinking cursor.
        /// </summary>
        private void handleVirtualKeypad()
        {
            // Inputs longer than 12 characters switch from font 3 to font 4.
            const int maxSmallSizeInputLength = 12;
            const int varNameBackColorIndex = 59;

            en_VirtualKeypadFormat keypadType;
            string varName = "";
            string tempInput = "";

            BinaryRequest request = new BinaryRequest()
            {
                CommandCode = 0x17
            };
            ReadWriteRequest[] requests = { request };
            Plc.ReadWrite(ref requests);

            byte[] res = request.IncomingBuffer;
            // The response must start with 0x64; otherwise nothing is drawn this cycle, not even
            // the background.
            if (res[0] != 0x64) return;

            // MI 49 is read to choose the keypad image below: a low byte of 1 selects a simple
            // keypad, and bit 0x0100 then picks its Back or Del variant.
            ReadOperands operandsReadRequest =
            new ReadOperands()
            {
                NumberOfOperands = 1,
                OperandType = OperandTypes.MI,
                StartAddress = 49,
            };

            ReadWriteRequest[] usConfirmByOsEventsRequests = { operandsReadRequest };
            Plc.ReadWrite(ref usConfirmByOsEventsRequests);
            ushort usConfirmByOsEvents = Convert.ToUInt16(operandsReadRequest.ResponseValues[0]);

            int keypadFontIndex = 3;
            // Response layout: byte 1 is the keypad format, byte 2 the name's font index, byte 3
            // the name length, then the name itself.
            keypadType = (en_VirtualKeypadFormat)res[1];
            int firstRow = res[2];
            int varNameStringlen = res[3];
            byte[] varNameStringbytes;
            if (varNameStringlen > 0)
            {
                varNameStringbytes = new byte[varNameStringlen];
                Array.Copy(res, 4, varNameStringbytes, 0, varNameStringlen);
                varName = FontDrawer.GetStringFromBytes(varNameStringbytes);
            }
            // One byte after the name is skipped; with a 6-byte name the name fills bytes 4 to 9,
            // byte 10 is skipped, the cursor position is at 11, the input length at 12 and the
            // input starts at 13.
            int current_index = 5 + varNameStringlen;
            int you_are_here = res[current_index++];
            int tempInputstrlen = res[current_index++];
            if (tempInputstrlen > 0)
            {
                varNameStringbytes = new byte[tempInputstrlen];
                Array.Copy(res, current_index, varNameStringbytes, 0, tempInputstrlen);
                tempInput = FontDrawer.GetStringFromBytes(varNameStringbytes);
            }

            // try to fit the string in small rectangle
            if (tempInputstrlen > maxSmallSizeInputLength)
            {
                keypadFontIndex = 4;
            }

            // Fill background
            FlatRectangleEntity tempRectangle = new FlatRectangleEntity
            {
                Left = 0,
                Top = 0,
                Width = RemotePLC.DisplayWidth,
                Height = RemotePLC.DisplayHeight,
                FlatColorIndex = (int)FlatColors.LightGray
            };
            Drawer.Draw(tempRectangle);

            int GetOsVer = GetPlsOsVersion();
            int Height;
            int Width;
            int myVarNameTop;
            int myInputLeft;
            int myInputTop;

            // The enhanced layout is used only when the PLC supports the enhanced keyboard and its
            // packed OS version from GetPlsOsVersion is at least the configured minimum; otherwise
            // a fixed 320 by 240 layout with static textures is used.
            if (RemotePLC.IsEnhancedNumericKeyboard && (GetOsVer >= Utils.GetOsVersionFromString(RemotePLC.MinOsVerForEnhancedNumericKeyboard)))
            {
                Width = (int)RemotePLC.EnhancedKeyboardSize.Width;
                Height = (int)RemotePLC.EnhancedKeyboardSize.Height;
                myVarNameTop = RemotePLC.EnhancedKeyboardVarNameTop;
                myInputLeft = RemotePLC.EnhancedKeyboardTexboxLeft;
                myInputTop = RemotePLC.EnhancedKeyboardTexboxTop;
                // Centers the keypad; for an 800-pixel-wide display and a 320-pixel keypad the
                // left edge is (800 - 320) / 2 = 240.
                int myVariableNameLeft = (RemotePLC.DisplayWidth - Width) / 2;
                int myVariableNameTop = (RemotePLC.DisplayHeight - Height) / 2;


                SystemImages currImgIdx = 0;
                if ((usConfirmByOsEvents & 0x00ff) == 0x0001)   // UNS_CB_OS_EVENT_VIRTUAL_KEYPAD_ACTIVE
                {
                    if ((usConfirmByOsEvents & 0x0100) == 0x0100) // UNS_CB_OS_EVENT_KEYBOARD_BACK_KEY_VISIBLE
                    {
                        currImgIdx = SystemImages.SimpleNumericBack;
                    }
                    else
                    {
                        currImgIdx = SystemImages.SimpleNumericDel;
                    }
                }
                else
                {
                    // Formats other than Decimal, Password and Hex leave image index 0.
                    switch (keypadType)
                    {
                        case en_VirtualKeypadFormat.Decimal:
                        case en_VirtualKeypadFormat.Password:
                            currImgIdx = SystemImages.ComplexNumeric;
                            break;
                        case en_VirtualKeypadFormat.Hex:
                            currImgIdx = SystemImages.ComplexNumericHex;
                            break;
                    }
                }

                m_ImageDrawer.DrawImageByIndex((int)currImgIdx, myVariableNameLeft, myVariableNameTop, Width, Height);
            }
            else
            {
                // Fixed legacy keypad size and offsets used when the enhanced keyboard does not
                // apply.
                Height = 240;
                Width = 320;
                myVarNameTop = 10;
                myInputLeft = 5;
                myInputTop = 0;
                int myVariableNameLeft = (RemotePLC.DisplayWidth - Width) / 2;
                int myVariableNameTop = (RemotePLC.DisplayHeight - Height) / 2;

                if ((usConfirmByOsEvents & 0x00ff) == 0x0001)   // UNS_CB_OS_EVENT_VIRTUAL_KEYPAD_ACTIVE
                {
                    if ((usConfirmByOsEvents & 0x0100) == 0x0100) // UNS_CB_OS_EVENT_KEYBOARD_BACK_KEY_VISIBLE
                    {
                        Drawer.DrawStaticImage(myVariableNameLeft, myVariableNameTop, Width, Height, Textures.SimpleNumericBack);
                    }
                    else
                    {
                        Drawer.DrawStaticImage(myVariableNameLeft, myVariableNameTop, Width, Height, Textures.SimpleNumericDel);
                    }
                }
                else
                {
                    // Formats other than Decimal, Password and Hex draw no keypad image in this
                    // layout.
                    switch (keypadType)
                    {
                        case en_VirtualKeypadFormat.Decimal:
                        case en_VirtualKeypadFormat.Password:
                            Drawer.DrawStaticImage(myVariableNameLeft, myVariableNameTop, Width, Height, Textures.ComplexNumeric);
                            break;
                        case en_VirtualKeypadFormat.Hex:
                            Drawer.DrawStaticImage(myVariableNameLeft, myVariableNameTop, Width, Height, Textures.ComplexNumericHex);
                            break;
                    }
                }
            }

            // The name is centered by its rendered width, but never placed closer than 10 pixels
            // to the left edge.
            int widthX = m_FontDrawer.CalculateLineLength(varName, firstRow);

            int varNameMarginLeft = (RemotePLC.DisplayWidth - widthX) / 2;
            if (varNameMarginLeft < 10)
                varNameMarginLeft = 10;

            SimpleTextEntity tempText = new SimpleTextEntity(varNameMarginLeft, (RemotePLC.DisplayHeight - Height) / 2 + myVarNameTop,
                varName, m_FontDrawer, firstRow, (int)ColorIndexes.Black, varNameBackColorIndex, -1, false);
            Drawer.Draw(tempText);

            // Alternates every half second between passing -1 and the cursor position, using the
            // milliseconds of the current time, so the cursor blinks across successive redraws.
            if (DateTime.Now.Millisecond >= 500)
            {
                // The input sits 10 + myInputLeft pixels right of the keypad's left edge and 50 +
                // myInputTop pixels below its top.
                tempText = new SimpleTextEntity((RemotePLC.DisplayWidth - Width) / 2 + 10 + myInputLeft, (RemotePLC.DisplayHeight - Height) / 2 + 50 + myInputTop, tempInput,
                        m_FontDrawer, keypadFontIndex, (int)ColorIndexes.White, (int)ColorIndexes.Black, -1, false);
            }
            else
            {
                tempText = new SimpleTextEntity((RemotePLC.DisplayWidth - Width) / 2 + 10 + myInputLeft, (RemotePLC.DisplayHeight - Height) / 2 + 50 + myInputTop, tempInput,
                        m_FontDrawer, keypadFontIndex, (int)ColorIndexes.White, (int)ColorIndexes.Black, you_are_here, false);
            }
            Drawer.Draw(tempText);
          
            return;
        }

        /// <summary>
        /// Draws the alphanumeric keyboard: background first, then the keyboard image located
        /// through the keyboards DLU, the entered text with its cursor, and the variable name.
        /// </summary>
        void handleVirtualAlphanumericKeypad()
        {
            #region set values for Alphanumeric Keypad
            string VariableNameisTextDisplay = "";
            string AlhakeypadInputStr = "";
            int AlhakeypadFormat;
            int AlhaInputYouAreHere;
            int AlhaInputstrlen;
            byte[] StringBytes;
            // Fill background
            FlatRectangleEntity tempRectangle = new FlatRectangleEntity
            {
                Left = 0,
                Top = 0,
                Width = RemotePLC.DisplayWidth,
                Height = RemotePLC.DisplayHeight,
                FlatColorIndex = (int)FlatColors.LightGray
            };
            Drawer.Draw(tempRectangle);
            #endregion

            #region Get values from PLC Keyboard DLU
            BinaryRequest AlhanumericKeyboardRequest = new BinaryRequest()
            {
                CommandCode = 0x1F
            };

            ReadWriteRequest[] AlhanumericKeyboardrequests = { AlhanumericKeyboardRequest };
            Plc.ReadWrite(ref AlhanumericKeyboardrequests);

            byte[] AlhakeyboardRes = AlhanumericKeyboardRequest.IncomingBuffer;
            // When the response does not start with 0x64 only the gray background has been drawn
            // this cycle.
            if (AlhakeyboardRes[0] != 0x64) return; // 0x64 == 100
            #endregion
            #region read info from DLU 13
            // The keyboard font index is byte 8 of the keyboards DLU, so shorter or missing blocks
            // end drawing here.
            if (m_KeyboardsDlu == null || m_KeyboardsDlu.Length <= 8)
                return;
            int alphanumericKeyboardFontIndex = m_KeyboardsDlu[8];
            #endregion
            #region AlphaNumeric values assign value
            // Response layout: byte 1 keyboard index, byte 2 keyboard type, byte 3 input length,
            // then the input text, cursor position, format, name font index, name length and name.
            int AlphanumericKeyboardIndex = AlhakeyboardRes[1];
            int AlphanumericKeyboardType = AlhakeyboardRes[2];
            AlhaInputstrlen = AlhakeyboardRes[3];
            #endregion
            #region Getting Input Data
            if (AlhaInputstrlen > 0)
            {
                StringBytes = new byte[AlhaInputstrlen];
                Array.Copy(AlhakeyboardRes, 4, StringBytes, 0, AlhaInputstrlen);
                AlhakeypadInputStr = FontDrawer.GetStringFromBytes(StringBytes);
            }
            #endregion

            int responseIndex = 4 + AlhaInputstrlen;
            AlhaInputYouAreHere = AlhakeyboardRes[responseIndex];
            responseIndex++;
            AlhakeypadFormat = AlhakeyboardRes[responseIndex];
            responseIndex++;

            #region Drawing AlphaNumeric from DLU 13
            // The table of Int32 keyboard addresses starts at byte 4, one entry per keyboard
            // index; the block must reach at least 8 bytes past that entry's start, that is 12 + 4
            // * index bytes.
            if (m_KeyboardsDlu.Length < 4 + 4 * AlphanumericKeyboardIndex + 8)
                return;
            int alphanumericKeyboardAddress = BitConverter.ToInt32(m_KeyboardsDlu, 4 + 4 * AlphanumericKeyboardIndex);
            int elementsCount = m_KeyboardsDlu[alphanumericKeyboardAddress + 2];
            // Skips to the record for the requested type: each type record takes 8 + 10 bytes per
            // element; with address 100, 3 elements and type 1 the result is 100 + 2 + 38 = 140.
            alphanumericKeyboardAddress += 2 + (8 + elementsCount * 10) * AlphanumericKeyboardType;
            byte[] imageInfo = new byte[14];
            // Only bytes 10 to 13 of the 14-byte image info are filled, from the four bytes at the
            // record's offset 4, before it is passed to DrawImage.
            Array.Copy(m_KeyboardsDlu, alphanumericKeyboardAddress + 4, imageInfo, 10, 4);

            // get image from cache
            if (_isCacheFileMatched)
            {
                int imageCrc = -1;
                byte[] imgTmp;
                int height, width;
                if (m_DAL.GetImageFromCacheFileByIndex(17 + AlphanumericKeyboardType, Plc.PlcDBItem.ID, out imageCrc, out imgTmp, out width, out height))
                    Array.Copy(BitConverter.GetBytes(imageCrc), 0, imageInfo, 10, 4);
            }

            m_ImageDrawer.DrawImage(imageInfo, -1, RemotePLC.DisplayWidth, RemotePLC.DisplayHeight);
          
            #endregion
            #region ShowInputingValue
            // create temp label
            SimpleTextEntity tempText;
            // A cursor position below 255 gives white-on-black text with a half-second blinking
            // cursor; 255 draws black on white and passes 255 as the position.
            if (AlhaInputYouAreHere < 255)
            {
                if (DateTime.Now.Millisecond >= 500)
                {
                    tempText = new SimpleTextEntity(RemotePLC.KeyboardTexboxLeft, RemotePLC.KeyboardTexboxTop, AlhakeypadInputStr,
                        m_FontDrawer, alphanumericKeyboardFontIndex, (int)ColorIndexes.White, (int)ColorIndexes.Black, -1, false);
                }
                else
                {
                    tempText = new SimpleTextEntity(RemotePLC.KeyboardTexboxLeft, RemotePLC.KeyboardTexboxTop, AlhakeypadInputStr,
                        m_FontDrawer, alphanumericKeyboardFontIndex, (int)ColorIndexes.White, (int)ColorIndexes.Black, AlhaInputYouAreHere, false);
                }
            }
            else
            {
                tempText = new SimpleTextEntity(RemotePLC.KeyboardTexboxLeft, RemotePLC.KeyboardTexboxTop, AlhakeypadInputStr,
                m_FontDrawer, alphanumericKeyboardFontIndex, (int)ColorIndexes.Black, (int)ColorIndexes.White, AlhaInputYouAreHere, false);
            }
            Drawer.Draw(tempText);
            #endregion

            #region ShowVarableNameString
            // Reading continues after the cursor and format bytes: the name's font index, then its
            // length and text.
            int AlhakeypadFirstRow = AlhakeyboardRes[responseIndex];
            responseIndex++;

            int stringLen = AlhakeyboardRes[responseIndex];
            if (stringLen > 0)
            {
                StringBytes = new byte[stringLen];
                Array.Copy(AlhakeyboardRes, responseIndex + 1, StringBytes, 0, stringLen);
                VariableNameisTextDisplay = FontDrawer.GetStringFromBytes(StringBytes);
            }

            // Centered by rendered width like the numeric keypad's name, with the same 10-pixel
            // minimum margin.
            int varNameMarginLeft = (RemotePLC.DisplayWidth - m_FontDrawer.CalculateLineLength(VariableNameisTextDisplay, AlhakeypadFirstRow)) / 2;
            // The minimum X for the Variable name should be 10
            if (varNameMarginLeft < 10)
                varNameMarginLeft = 10;

            // create temp label
            tempText = new SimpleTextEntity(varNameMarginLeft, RemotePLC.KeyboardVarNameTop, VariableNameisTextDisplay,
                        m_FontDrawer, AlhakeypadFirstRow, (int)ColorIndexes.Black, (int)ColorIndexes.Teal, -1, false);
            Drawer.Draw(tempText);
            #endregion
        }

        /// <summary>
        /// Reads the whole DOS screen operand area in one request and shows it as text lines in a
        /// 320 by 240 area centered on a gray background.
        /// </summary>
        private void handleDosScreen()
        {
            int lineSize;
            string strToShow = "";

            BinaryRequest DosScreenRequest = new BinaryRequest()
            {
                CommandCode = 0x01, //Read
                SubCommand = 0x04, //Operands
                Address = RemotePLC.DosScreen.Address,
                ElementsCount = RemotePLC.DosScreen.Length,
                ChunkSizeAlignment = 2,
            };
            ReadWriteRequest[] requests = { DosScreenRequest };
            Plc.ReadWrite(ref requests);

            int offset = 0;
            lineSize = RemotePLC.DosScreen.LineSize;
            // The buffer is cut into lineSize-byte lines joined with CRLF, with no line break
            // after the last one; a Length that is not a multiple of LineSize would make the last
            // Array.Copy throw.
            while (offset < DosScreenRequest.IncomingBuffer.Length)
            {
                byte[] lineAsBytes = new byte[lineSize];
                Array.Copy(DosScreenRequest.IncomingBuffer, offset, lineAsBytes, 0, lineSize);
                string line = FontDrawer.GetStringFromBytes(lineAsBytes);
                offset += lineSize;
                strToShow += line;
                if (offset < DosScreenRequest.IncomingBuffer.Length)
                    strToShow += "\r\n";
            }
            FlatRectangleEntity tempRectangle = new FlatRectangleEntity
            {
                Left = 0,
                Top = 0,
                Width = RemotePLC.DisplayWidth,
                Height = RemotePLC.DisplayHeight,
                FlatColorIndex = (int)FlatColors.LightGray
            };
            Drawer.Draw(tempRectangle);

            // create temp label
            SimpleTextEntity tempText = new SimpleTextEntity(
            (RemotePLC.DisplayWidth - 320) / 2, (RemotePLC.DisplayHeight - 240) / 2, strToShow, m_FontDrawer, 255, (int)ColorIndexes.Black,
                (int)ColorIndexes.White, -1, false);
            Drawer.Draw(tempText);
        }

        /// <summary>
        /// Shows the info texture at 320 by 240 centered on a gray background; on a 480 by 272
        /// display it lands at (80, 16).
        /// </summary>
        private void handleInfo()
        {

            FlatRectangleEntity tempRectangle = new FlatRectangleEntity
            {
                Left = 0,
                Top = 0,
                Width = RemotePLC.DisplayWidth,
                Height = RemotePLC.DisplayHeight,
                FlatColorIndex = (int)FlatColors.LightGray
            };
            Drawer.Draw(tempRectangle);

            Drawer.DrawStaticImage((RemotePLC.DisplayWidth - 320) / 2, (RemotePLC.DisplayHeight - 240) / 2, 320, 240,
               Textures.InfoScreen);

        }

        /// <summary>
        /// Same centered 320 by 240 layout as handleInfo, using the texture shown when the PLC
        /// reports access to flash.
        /// </summary>
        private void handleSystemMode()
        {

            FlatRectangleEntity tempRectangle = new FlatRectangleEntity
            {
                Left = 0,
                Top = 0,
                Width = RemotePLC.DisplayWidth,
                Height = RemotePLC.DisplayHeight,
                FlatColorIndex = (int)FlatColors.LightGray
            };
            Drawer.Draw(tempRectangle);
            Drawer.DrawStaticImage((RemotePLC.DisplayWidth - 320) / 2, (RemotePLC.DisplayHeight - 240) / 2, 320, 240, Textures.IgicConfigure);

        }

        /// <summary>
        /// Same centered 320 by 240 layout, with the calibration texture.
        /// </summary>
        private void handleCalibration()
        {
            FlatRectangleEntity tempRectangle = new FlatRectangleEntity
            {
                Left = 0,
                Top = 0,
                Width = RemotePLC.DisplayWidth,
                Height = RemotePLC.DisplayHeight,
                FlatColorIndex = (int)FlatColors.LightGray
            };
            Drawer.Draw(tempRectangle);

            Drawer.DrawStaticImage((RemotePLC.DisplayWidth - 320) / 2, (RemotePLC.DisplayHeight - 240) / 2, 320, 240, Textures.CalibrationScreen);
        }

        #endregion

    }

    #endregion
}
