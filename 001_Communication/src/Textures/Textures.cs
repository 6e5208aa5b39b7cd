namespace Communication.Textures
{
    /// <summary>
    /// Values are explicit and consecutive from zero, so they can serve as array indexes or stored
    /// ids; renumbering changes existing meanings.
    /// </summary>
    public enum Textures
    {
        /// <summary>
        /// Calibration Texture id
        /// </summary>
        CalibrationScreen = 0,
        /// <summary>
        /// InfoMode Texture id
        /// </summary>
        InfoScreen = 1,
        /// <summary>
        /// The keypad and date-picker entries below have no summaries of their own.
        /// </summary>
        TAG_ChooseDate = 2,
        TAG_ChooseDayOfMonth = 3,
        TAG_ChooseDayOfWeek = 4,
        ComplexNumeric = 5,
        ComplexNumericHex = 6,
        SimpleNumericBack = 7,
        SimpleNumericDel = 8,
        /// <summary>
        /// RedX Texture id
        /// </summary>
        MISSING = 9,
        /// <summary>
        /// Sd Browse Texture id
        /// </summary>
        TAG_FileBrowser = 10,
        /// <summary>
        /// System Mode Texture id
        /// </summary>
        IgicConfigure = 11,
        /// <summary>
        /// Touch View Texture id
        /// </summary>
        Led_Red = 12,
        /// <summary>
        /// OpenGL loading Texture id
        /// </summary>
        opengl_icon = 13,
        /// <summary>
        /// The same red-X picture as MISSING.
        /// </summary>
        ERROR = 14,
        led_0 = 15,
        led_1 = 16,
        led_2 = 17,
        led_3 = 18,
        led_4 = 19,
        led_5 = 20,
        led_6 = 21,
        led_7 = 22,
        led_8 = 23,
        led_9 = 24,
        Led_Grey = 25,
        Led_Green = 26
    }
}
