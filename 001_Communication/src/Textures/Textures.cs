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
        CALIBRATION = 0,
        /// <summary>
        /// InfoMode Texture id
        /// </summary>
        INFO_MODE = 1,
        /// <summary>
        /// The KP_ entries are keypad images and have no summaries of their own.
        /// </summary>
        KP_CD = 2,
        KP_CM = 3,
        KP_CW = 4,
        KP_DEC = 5,
        KP_HEX = 6,
        KP_LIMIT_BS = 7,
        KP_LIMIT_DEL = 8,
        /// <summary>
        /// RedX Texture id
        /// </summary>
        RedX = 9,
        /// <summary>
        /// Sd Browse Texture id
        /// </summary>
        SD_BROWSE = 10,
        /// <summary>
        /// System Mode Texture id
        /// </summary>
        SYSTEM_MODE = 11,
        /// <summary>
        /// Touch View Texture id
        /// </summary>
        TouchView = 12,
        /// <summary>
        /// OpenGL loading Texture id
        /// </summary>
        OpenGlLoading = 13
    }
}
