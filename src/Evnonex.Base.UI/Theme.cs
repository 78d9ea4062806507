namespace Evnonex.Base.UI
{
    /// <summary>
    /// Identifies the available themes.
    /// </summary>
    public enum Theme
    {
        /// <summary>
        /// Invalid value.
        /// </summary>
        None = 0,

        /// <summary>
        /// Evnonex theme.
        /// </summary>
        Evnonex = 1,

        /// <summary>
        /// Evnonex dark theme.
        /// </summary>
        EvnonexDark = 2,

        /// <summary>
        /// Blue theme.
        /// </summary>
        Blue = 3,

        /// <summary>
        /// Blue dark theme.
        /// </summary>
        BlueDark= 4,

        /// <summary>
        /// Green theme.
        /// </summary>
        Green = 5,

        /// <summary>
        /// Green dark theme.
        /// </summary>
        GreenDark = 6,

        /// <summary>
        /// Orange theme.
        /// </summary>
        Orange = 7,

        /// <summary>
        /// Orange dark theme.
        /// </summary>
        OrangeDark = 8,

        /// <summary>
        /// Purple theme.
        /// </summary>
        Purple = 9,

        /// <summary>
        /// Purple dark theme
        /// </summary>
        PurpleDark = 10,

        /// <summary>
        /// Red theme
        /// </summary>
        Red = 11,

        /// <summary>
        /// Red dark theme
        /// </summary>
        RedDark = 12
    }
}
