/*
 * Represents one screen page built from a binary page block. The constructor stores the PLC link
 * and drawers, then reads the page header colours and the list of element guids. It fetches every
 * element's binary data from the controller in one batched memory read, builds an entity subclass
 * for each element from its type byte, and derives each element's active state and touch status.
 * Afterwards, UpdateHmiElementsDluData refreshes all elements with one more batched read, and
 * ResyncColorVisionEntitiesStatus recomputes their states. Draw paints the background, then each
 * element in list order.
 */
namespace Evteria.RemoteOperator.Entities
{
    using ComDriver;
    using Fonts;
    using ImageHandler;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Trends;
    using Xamarin.Forms;

    internal class PageEntity : DisplayEntity
    {
        /// <summary>
        /// Must be assigned before GetTrendIndexByTrendNumber is called, because that method reads
        /// its Length directly.
        /// </summary>
        private Trends.TrendData[] m_TrendsData;
        internal Trends.TrendData[] TrendsData
        {
            get
            {
                return m_TrendsData;
            }
            set
            {
                m_TrendsData = value;
            }
        }

        internal int TrendsBufferAddress { get; set; }

        internal int TrendsHistoryAddress { get; set; }

        /// <summary>
        /// Filled once during construction, in the order of the guid list in the page data; Draw
        /// and both refresh methods walk it in that order.
        /// </summary>
        List<ColorVisionEntity> displayEntityList;

        /// <summary>
        /// Raw page block; Draw reads its background mode byte and bitmap parameters from it later.
        /// </summary>
        private byte[] m_PageDluBinaryData;
        private int m_DisplayGuid;

        /// <summary>
        /// Each index setter also converts the index through the colour table into the matching
        /// Color property. Those properties have private setters, so the index and the Color stay
        /// in step.
        /// </summary>
        public int DisableModeColorAsIndex
        {
            get { return m_DisableModeColorAsIndex; }
            set
            {
                m_DisableModeColorAsIndex = value;
                this.DisableModeColor = DrawingUtils.GetRgbFromColorTable(value);
            }
        }
        public int DisableModeTextColorAsIndex
        {
            get { return m_DisableModeTextColorAsIndex; }
            set
            {
                m_DisableModeTextColorAsIndex = value;
                this.DisableModeTextColor = DrawingUtils.GetRgbFromColorTable(value);
            }
        }
        public int FocusColorAsIndex
        {
            get { return m_FocusColorAsIndex; }
            set
            {
                m_FocusColorAsIndex = value;
                this.FocusColor = DrawingUtils.GetRgbFromColorTable(value);
            }
        }
        public int FocusTextColorAsIndex
        {
            get { return m_FocusTextColorAsIndex; }
            set
            {
                m_FocusTextColorAsIndex = value;
                this.FocusTextColor = DrawingUtils.GetRgbFromColorTable(value);
            }
        }
        public int MarkingViewColorAsIndex
        {
            get { return m_MarkingViewColorAsIndex; }
            set
            {
                m_MarkingViewColorAsIndex = value;
                this.MarkingViewColor = DrawingUtils.GetRgbFromColorTable(value);
            }

        }
        public int MarkingViewTextColorAsIndex
        {
            get { return m_MarkingViewTextColorAsIndex; }
            set
            {
                m_MarkingViewTextColorAsIndex = value;
                this.MarkingViewTextColor = DrawingUtils.GetRgbFromColorTable(value);
            }
        }

        public Color DisableModeColor { get; private set; }
        public Color DisableModeTextColor { get; private set; }
        public Color FocusColor { get; private set; }
        public Color FocusTextColor { get; private set; }
        public Color MarkingViewColor { get; private set; }
        public Color MarkingViewTextColor { get; private set; }
        public PLC Plc { get; set; }
        public int PlcBufferSize { get; set; }
        public Drawer Drawer { get; set; }
        public FontDrawer FontDrawer { get; set; }
        public ImageDrawer ImageDrawer { get; set; }
        public int Guid { get; set; }

        private int m_DisableModeColorAsIndex, m_DisableModeTextColorAsIndex,
                    m_FocusColorAsIndex, m_FocusTextColorAsIndex, m_MarkingViewColorAsIndex, m_MarkingViewTextColorAsIndex;

        private PlcVersion m_PlcVersion;

        /// <summary>
        /// Plc, PlcBufferSize and the drawers are assigned before analysePageDluData runs, because
        /// parsing reads element data through Plc right away.
        /// </summary>
        public PageEntity(byte[] pageDluData, int displayGuid, PLC plc, int plcBufferSize, Drawer drawer, int width, int height, FontDrawer fontDrawer, ImageDrawer imageDrawer, PlcVersion plcVersion)
        {
            this.displayEntityList = new List<ColorVisionEntity>();
            this.PlcBufferSize = plcBufferSize;
            this.m_PlcVersion = plcVersion;
            this.m_DisplayGuid = displayGuid;
            this.Plc = plc;
            this.Drawer = drawer;
            this.Width = width;
            this.Height = height;
            this.FontDrawer = fontDrawer;
            this.ImageDrawer = imageDrawer;

            // Parsing must come last: it performs the first controller read and creates every
            // entity, which takes this page as its parent.
            this.analysePageDluData(pageDluData);
        }

        //this function will update all dluHmiElements on screen. for each hmielement it will read the memory address that is corresponding to some operand,
        // in order to see if the dlu object modify was active.
        //in addition, some elements require to update thier values in addition to the active tell-me
        public void UpdateHmiElementsDluData()
        {
            // Each element is paired with the requests it produced, so the results of the single
            // combined read can be handed back to the right element.
            List<KeyValuePair<ColorVisionEntity, IEnumerable<Utils.MultiReadStruct>>> requestResponseHelpers = new List<KeyValuePair<ColorVisionEntity, IEnumerable<Utils.MultiReadStruct>>>();
            List<Utils.MultiReadStruct> completeRequests = new List<Utils.MultiReadStruct>();

            foreach (ColorVisionEntity hmiElement in displayEntityList)
            {
                List<Utils.MultiReadStruct> requests = hmiElement.GetMultiReadRequests().ToList<Utils.MultiReadStruct>();
                completeRequests.AddRange(requests);
                requestResponseHelpers.Add(new KeyValuePair<ColorVisionEntity, IEnumerable<Utils.MultiReadStruct>>(hmiElement, requests));
            }

            // One batched read serves all elements on the page, split as needed under
            // PlcBufferSize.
            Utils.MultiMemoryRead(ref completeRequests, this.PlcBufferSize, this.Plc);

            foreach (KeyValuePair<ColorVisionEntity, IEnumerable<Utils.MultiReadStruct>> hmiElementReqestKeyValuePair in requestResponseHelpers)
            {
                ColorVisionEntity hmiElement = hmiElementReqestKeyValuePair.Key;
                IEnumerable<Utils.MultiReadStruct> modifiedrequests = hmiElementReqestKeyValuePair.Value;
                // Each element gets back the same sequence it contributed and takes its own
                // results from it.
                hmiElement.SetMultiReadResponses(modifiedrequests);
            }
        }

        /// <summary>
        /// This function is resynching the list of color vision entity with their binary data
        /// the binary data is used when updating the entities colors, and sort of image using the state 1 and 2
        /// </summary>
        public void ResyncColorVisionEntitiesStatus()
        {
            // Uses each entity's current binary data, so the new states follow whatever that array
            // holds now. While TouchStatus is 1, each call flips byte 51 again.
            for (int i = 0; i < displayEntityList.Count(); i++)
            {
                ColorVisionEntity currEntity = displayEntityList[i];
                byte[] binaryData = currEntity.HmiElementBinaryData;
                this.updateHmiElementBinaryData(binaryData, ref currEntity);
            }
        }

        //check first mode: Display or Screen
        public override void Draw()
        {
            // Byte 15 chooses the background: 0 means a flat fill in BackColor; any other value
            // means a bitmap described by the 14 bytes at offset 16.
            if (m_PageDluBinaryData[15] == 0)
            {
                DrawingUtils.DrawFlatRectangle(0, 0, Width, Height, this.BackColor);
            }
            else //draw Bitmap
            {
                byte[] currPageParameters = new byte[14];
                System.Array.Copy(m_PageDluBinaryData, 16, currPageParameters, 0, currPageParameters.Length);
                // Passes -1 as the second argument to DrawImage.
                this.ImageDrawer.DrawImage(currPageParameters, -1, this.Width, this.Height);
            }

            // Elements are drawn after the background, each through the shared Drawer, in list
            // order.
            foreach (ColorVisionEntity hmiElement in displayEntityList)
            {
                this.Drawer.Draw(hmiElement);
            }
        }

        /// <summary>
        /// This function is used to calculate from version number to number (from 3.0.1 to 30100)
        /// </summary>
        /// <returns>The calculates os number for comparison</returns>
        public int GetPlsOsVersion()
        {
            // OSVersion needs at least two dot-separated numeric parts; any third part is ignored,
            // and the last component comes from OSBuildNum instead. Example: "3.2" with build "15"
            // gives (3000 + 2) * 100 + 15 = 300215.
            string[] osVersion = m_PlcVersion.OSVersion.Split('.');
            int osNumber = Convert.ToInt32(osVersion[0]) * 1000; //1.*.*
            int osMidNumber = Convert.ToInt32(osVersion[1]);

            int finalOsNumber = (osNumber + osMidNumber) * 100;
            //in case we were not able to convert, just GO
            try
            {
                // Only the build number is guarded; if it fails to convert, the result stays at
                // (major * 1000 + minor) * 100. Failures on the major or minor part still throw.
                finalOsNumber += Convert.ToInt32(m_PlcVersion.OSBuildNum);
            }
            catch { }

            return finalOsNumber;
        }

        internal int GetTrendIndexByTrendNumber(int trendNumber)
        {
            // Returns the index of the first trend with that number, or -1 if there is none.
            int res = -1;
            for (int i = 0; i < m_TrendsData.Length; i++)
            {
                if (m_TrendsData[i].TrendNumber == trendNumber)
                {
                    res = i;
                    break;
                }
            }
            return res;
        }
        #region Private methods

        private void analysePageDluData(byte[] pageDluData)
        {
            // Header byte 4 is the page back colour. Bytes 5/6, 8/9 and 11/12 are the text/fill
            // index pairs for focus, disable and marking, set through the index properties so the
            // Color values are filled in too.
            this.BackColor = DrawingUtils.GetRgbFromColorTable(pageDluData[4]);
            this.DisableModeColorAsIndex = pageDluData[9];
            this.DisableModeTextColorAsIndex = pageDluData[8];
            this.FocusColorAsIndex = pageDluData[6];
            this.FocusTextColorAsIndex = pageDluData[5];
            this.MarkingViewColorAsIndex = pageDluData[12];
            this.MarkingViewTextColorAsIndex = pageDluData[11];
            // Stored before getHmiElementsDluData, which reads the element count and guids from
            // this field.
            m_PageDluBinaryData = pageDluData;

            this.getHmiElementsDluData();
        }

        private void getHmiElementsDluData()
        {
            // The element count is a UInt16 at offset 32, followed by one UInt16 guid per element.
            // With 3 elements, the guids sit at offsets 34, 36 and 38.
            int elementCount = BitConverter.ToUInt16(m_PageDluBinaryData, 32);

            List<KeyValuePair<int, Utils.ColorVisionEntityMultiReadRequestsContainer>> requestResponseHelpers = new List<KeyValuePair<int, Utils.ColorVisionEntityMultiReadRequestsContainer>>();
            List<Utils.MultiReadStruct> completeRequests = new List<Utils.MultiReadStruct>();

            for (int elementIndex = 0; elementIndex < elementCount; elementIndex++)
            {
                int currHmiElementGuid = BitConverter.ToUInt16(m_PageDluBinaryData, 34 + elementIndex * 2);
                int address;
                int length;
                // Looks up where this element's binary data sits in controller memory and how long
                // it is.
                Utils.GetDluAddressAndLengthByGuid(currHmiElementGuid, this.Plc, out address, out length);

                List<Utils.MultiReadStruct> requests = ColorVisionEntity.GetFirstTimeGetMultiReadRequests(address, length).ToList<Utils.MultiReadStruct>();
                completeRequests.AddRange(requests);
                // Address and length are kept with the requests so the results can later be placed
                // into a buffer of the right size.
                Utils.ColorVisionEntityMultiReadRequestsContainer container = new Utils.ColorVisionEntityMultiReadRequestsContainer { Address = address, Length = (ushort)length, Requests = requests };
                requestResponseHelpers.Add(new KeyValuePair<int, Utils.ColorVisionEntityMultiReadRequestsContainer>(currHmiElementGuid, container));
            }

            // All first-time reads for the page happen here in one batch; no entity exists until
            // the read returns.
            Utils.MultiMemoryRead(ref completeRequests, this.PlcBufferSize, this.Plc);

            foreach (KeyValuePair<int, Utils.ColorVisionEntityMultiReadRequestsContainer> hmiElementReqestKeyValuePair in requestResponseHelpers)
            {
                Utils.ColorVisionEntityMultiReadRequestsContainer valueContainer = hmiElementReqestKeyValuePair.Value;
                // Entities are built and added in guid order, after the batch read has filled
                // every request.
                ColorVisionEntity colorVisionEntity = getColorVisionEntityByGuidAndBinarydata(hmiElementReqestKeyValuePair.Key, valueContainer.Requests, valueContainer.Address, valueContainer.Length);
                this.displayEntityList.Add(colorVisionEntity);
            }
        }

        //step one - open the dluHmiElement corresponding to the controller address
        //step two - corresponding to the type, instantiate a new entity, adjust its height, width and Token and return it
        private ColorVisionEntity getColorVisionEntityByGuidAndBinarydata(int hmiElementGuid, IEnumerable<Utils.MultiReadStruct> mrRequests, int baseAddress, int length)
        {
            // Each request result is copied at its offset from the element's base address. A
            // request at 1040 of length 20, with base 1000, fills bytes 40 to 59. Bytes that no
            // request covers stay zero.
            byte[] currObjectBinaryData = new byte[length];

            foreach (Utils.MultiReadStruct request in mrRequests)
            {
                Buffer.BlockCopy(request.ResultBuffer, 0, currObjectBinaryData, request.Address - baseAddress, request.Length);
            }

            // Byte 2 of the element data is the object type. Each paired NoAction and action type
            // maps to the same class, Timer objects become TimeFunctions, and Stopwatch objects
            // become Timer.
            int objType = currObjectBinaryData[2];
            ColorVisionEntity hmiElement;

            switch (objType)
            {
                case (int)Utils.en_ObjectsType.Line:
                    {
                        hmiElement = new Entities.ColorVisionEntities.Line();
                        break;
                    }
                case (int)Utils.en_ObjectsType.Rectangle:
                    {
                        hmiElement = new Entities.ColorVisionEntities.Rectangle();
                        break;
                    }
                case (int)Utils.en_ObjectsType.Ellipse:
                    {
                        hmiElement = new Entities.ColorVisionEntities.Ellipse();
                        break;
                    }
                case (int)Utils.en_ObjectsType.RoundRect:
                    {
                        hmiElement = new Entities.ColorVisionEntities.RoundRectangle();
                        break;
                    }
                //just treated the same as text...
                case (int)Utils.en_ObjectsType.NoAction_Text:
                case (int)Utils.en_ObjectsType.Text:
                    {
                        hmiElement = new Entities.ColorVisionEntities.StaticText();
                        break;
                    }

                case (int)Utils.en_ObjectsType.Button:
                    {
                        hmiElement = new Entities.ColorVisionEntities.Button();
                        break;
                    }
                case (int)Utils.en_ObjectsType.BinaryText:
                    {
                        hmiElement = new Entities.ColorVisionEntities.BinaryText();
                        break;
                    }
                case (int)Utils.en_ObjectsType.ListOfText:
                    {
                        hmiElement = new Entities.ColorVisionEntities.ListOfText();
                        break;
                    }
                case (int)Utils.en_ObjectsType.RangeOfText:
                    {
                        hmiElement = new Entities.ColorVisionEntities.RangeOfText();
                        break;
                    }
                case (int)Utils.en_ObjectsType.NoAction_Numeric:
                case (int)Utils.en_ObjectsType.Numeric:
                    {
                        hmiElement = new Entities.ColorVisionEntities.Numeric();
                        break;
                    }
                
                case (int)Utils.en_ObjectsType.NoAction_Ascii:
                case (int)Utils.en_ObjectsType.Ascii:
                    {
                        hmiElement = new Entities.ColorVisionEntities.AsciiString();
                        break;
                    }
                case (int)Utils.en_ObjectsType.NoAction_NumRange:
                case (int)Utils.en_ObjectsType.NumericRange:
                    {
                        hmiElement = new Entities.ColorVisionEntities.NumericRange();
                        break;
                    }
                case (int)Utils.en_ObjectsType.BarGraph:
                    {
                        hmiElement = new Entities.ColorVisionEntities.BarGraph();
                        break;
                    }
                case (int)Utils.en_ObjectsType.Timer:
                case (int)Utils.en_ObjectsType.NoAction_Timer:
                    {
                        hmiElement = new Entities.ColorVisionEntities.TimeFunctions();
                        break;
                    }
                case (int)Utils.en_ObjectsType.RTClock:
                case (int)Utils.en_ObjectsType.NoAction_RTC:
                    {
                        hmiElement = new Entities.ColorVisionEntities.RTC();
                        break;
                    }
                case (int)Utils.en_ObjectsType.UTCTime:
                case (int)Utils.en_ObjectsType.NoAction_UTC:
                    {
                        hmiElement = new Entities.ColorVisionEntities.UTC();
                        break;
                    }
                case (int)Utils.en_ObjectsType.TaskCounter:
                case (int)Utils.en_ObjectsType.NoAction_Counter:
                    {
                        hmiElement = new Entities.ColorVisionEntities.Counter();
                        break;
                    }
                case (int)Utils.en_ObjectsType.Stopwatch:
                case (int)Utils.en_ObjectsType.NoAction_StopW:
                    {
                        hmiElement = new Entities.ColorVisionEntities.Timer();
                        break;
                    }
                case (int)Utils.en_ObjectsType.LEDGraph:
                    {
                        hmiElement = new Entities.ColorVisionEntities.LedGraph();
                        break;
                    }
                case (int)Utils.en_ObjectsType.Image:
                    {
                        hmiElement = new Entities.ColorVisionEntities.StaticImage();
                        break;
                    }
                case (int)Utils.en_ObjectsType.BinaryImage:
                    {
                        hmiElement = new Entities.ColorVisionEntities.BinaryImage();
                        break;
                    }
                case (int)Utils.en_ObjectsType.ListOfImagesByPointer:
                    {
                        hmiElement = new Entities.ColorVisionEntities.ListOfImagesByPointer();
                        break;
                    }
                case (int)Utils.en_ObjectsType.ListOfImagesByRange:
                    {
                        hmiElement = new Entities.ColorVisionEntities.ListOfImagesByRange();
                        break;
                    }
                case (int)Utils.en_ObjectsType.TankGraph:
                    {
                        hmiElement = new Entities.ColorVisionEntities.TankGraph();
                        break;
                    }
                case (int)Utils.en_ObjectsType.ThermometerGraph:
                    {
                        hmiElement = new Entities.ColorVisionEntities.ThermometerGraph();
                        break;
                    }
                case (int)Utils.en_ObjectsType.SDMemoryBrowser:
                    {
                        hmiElement = new Entities.ColorVisionEntities.SdBrowser();
                        break;
                    }
                case (int)Utils.en_ObjectsType.Meter:
                    {
                        hmiElement = new Entities.ColorVisionEntities.Meter();
                        break;
                    }
                case (int)Utils.en_ObjectsType.Trend:
                    {
                        hmiElement = new Entities.ColorVisionEntities.Trend();
                        break;
                    }
                case (int)Utils.en_ObjectsType.PasswordString:
                    hmiElement = new Entities.ColorVisionEntities.PasswordString();
                    break;

                case (int)Utils.en_ObjectsType.ListOfMeters:
                    {
                        hmiElement = new Entities.ColorVisionEntities.ListOfMeters();
                        break;
                    }
                default:
                    {
                        // An unrecognised type still yields a plain ColorVisionEntity, so every
                        // guid produces one list entry.
                        hmiElement = new ColorVisionEntity();
                        break;
                    }
            }

            hmiElement.HmiElementGuid = hmiElementGuid;
            // The entity keeps this same array, so the in-place change made by
            // updateHmiElementBinaryData below is what the entity later draws from.
            hmiElement.HmiElementBinaryData = currObjectBinaryData;
            hmiElement.Address = baseAddress;
            hmiElement.Length = length;
            hmiElement.ParentPageEntity = this;

            // Runs after ParentPageEntity is set, so the entity is fully set up before its state
            // is derived.
            this.updateHmiElementBinaryData(currObjectBinaryData, ref hmiElement);

            return hmiElement;
        }

        /// <summary>
        /// This function will update the entities that should be updated when the controller is up and running
        /// for example, touch, hide, gradients, etc..
        /// </summary>
        /// <param name="hmiElementBinData">The collected binary data reveived from the Read_Memory_Request request</param>
        /// <param name="hmiElement">The color vision object that should be update - some depends on a fixed event</param>
        private void updateHmiElementBinaryData(byte[] hmiElementBinData, ref ColorVisionEntity hmiElement)
        {
            // Only the first flag that equals 1 applies, in the order Hide, Disable, Marking,
            // Focus. With bytes 18 and 30 both set, the element becomes Disable.
            if (hmiElementBinData[14] == 1) //Hide
            {
                hmiElement.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.Hide;
            }
            else if (hmiElementBinData[18] == 1) //disable dim color
            {
                hmiElement.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.Disable;
            }
            else if (hmiElementBinData[22] == 1) //marking dim color
            {
                hmiElement.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.Marking;
            }
            else if (hmiElementBinData[30] == 1) //focus dim color
            {
                hmiElement.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.Focus;
            }
            else
            {
                hmiElement.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.None;
            }

            // Byte 29 is the default touch status; the type checks below may replace it with a
            // byte at another offset.
            hmiElement.TouchStatus = hmiElementBinData[29];

            switch (hmiElementBinData[2])
            {
                //Binary
                case 1:
                case 2:
                    // Offset 58 is used only when subtype byte 4 is 6.
                    if (hmiElementBinData[4] == 6)
                        hmiElement.TouchStatus = hmiElementBinData[58];
                    break;
                //Static
                case 21:
                case 24:
                    {
                        // Subtype 8 is the same subtype for which AsciiString switches to the
                        // touch colours.
                        if (hmiElementBinData[4] == 8)
                        {
                            hmiElement.TouchStatus = hmiElementBinData[81];
                        }
                        break;
                    }

            }

            // if the instance is a button and listening to a single memory bit - handle pressed / unpressed status
            if (hmiElement.TouchStatus == 1)
            {
                // The stored button state at byte 51 is inverted in the shared array. An entity
                // that draws from it, such as AsciiString reading its object table, shows the
                // opposite state while touched.
                DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)hmiElementBinData[51];
                if (buttonState == DrawingUtils.en_ButtonState.Pressed)
                    buttonState = DrawingUtils.en_ButtonState.Unpressed;
                else
                    buttonState = DrawingUtils.en_ButtonState.Pressed;

                // update binary data
                hmiElementBinData[51] = (byte)buttonState;
            }
        }

        #endregion
    }
}
