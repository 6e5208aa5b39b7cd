/*
 * XML-serializable description of a PLC's display and keypad, read by PresenterFactory with
 * XmlSerializer from the model's config resource, whose root element is PLCConfig. It holds screen
 * size, default colors, key rectangles, keyboard placement, and the image-processing steps and
 * byte layout for screen data.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Xamarin.Forms;

namespace Evteria.RemoteOperator
{
    [XmlRoot("PLCConfig")]
    public class RemotePLC
    {
        #region Ctor
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor. Setting AlarmUIVersion here
        /// means a config that omits it keeps 1 instead of 0.
        /// </summary>
        public RemotePLC()
        {
            AlarmUIVersion = 1;
        }
        #endregion
        #region Properties
        public String PresenterName { get; set; }
        public int DisplayWidth { get; set; }
        public int DisplayHeight { get; set; }
        /// <summary>
        /// Colors are kept as raw strings, and no parsing happens in this class.
        /// </summary>
        public String DefaultForeColor { get; set; }
        public String DefaultBackColor { get; set; }
        public List<Key> Keys { get; set; }
        public Boolean IsTouchable { get; set; }
        public int KeyUpValue { get; set; }
        public int KeyDownValue { get; set; }
        public SymbolsScreenRect SymbolsScreenRect { get; set; }
        public DosScreen DosScreen { get; set; }
        public int NumOfTextLines { get; set; }
        public int MaxKeyID { get; set; }
        public int KeyboardTexboxLeft { get; set; }
        public int KeyboardTexboxTop { get; set; }
        public int KeyboardVarNameTop { get; set; }
        public Boolean IsEnhancedNumericKeyboard { get; set; }
        public Size EnhancedKeyboardSize { get; set; }
        public int EnhancedKeyboardTexboxLeft { get; set; }
        public int EnhancedKeyboardTexboxTop { get; set; }
        public int EnhancedKeyboardVarNameTop { get; set; }
        public int AlarmUIVersion { get; set; }
        public String MinOsVerForEnhancedNumericKeyboard { get; set; }    
        /// <summary>
        /// Being nullable, this stays null when absent, whereas EnhancedKeyboardSize falls back to
        /// an empty Size.
        /// </summary>
        public Size? KeyboardSize { get; set; }
        public String Version { get; set; }
        /// <summary>
        /// Backed by a plain field with no initial value, so it stays null unless it is assigned or
        /// deserialized.
        /// </summary>
        public List<en_ImageProcessingRoutines> ImageProcessingRoutines {
            get { return m_ImageProcessingRoutines; }
            set { m_ImageProcessingRoutines = value; }
        }
        public en_ScreenMemType ScreenMemType
        {
            get { return m_ScreenMemType; }
            set { m_ScreenMemType = value; }
        }

        #endregion

        #region Private Fields
        private en_ScreenMemType m_ScreenMemType;
        private List<en_ImageProcessingRoutines> m_ImageProcessingRoutines;
        
        #region Enums
        public enum en_ImageProcessingRoutines
        {
            V130ImageFlipping,
            V230ImageFlipping,
            AddEmptyBytes,
            ByteInverse,
            ByteMirroring
        };
        /// <summary>
        /// An omitted value leaves StandingBytes, the first member, as the default.
        /// </summary>
        public enum en_ScreenMemType { StandingBytes, LayingBytes }
        #endregion
        #endregion

    }
}
