/*
 * Lists the colour themes callers can pick; the validator casts the chosen value to the UI theme
 * by number.
 */
namespace Evnonex.License.Activation.Enums
{
    #region Enum

    public enum Theme
    {
        None = 0,
        Evnonex = 1,
        EvnonexDark = 2,
        Blue = 3,
        BlueDark = 4,
        Green = 5,
        GreenDark = 6,
        Orange = 7,
        OrangeDark = 8,
        Purple = 9,
        PurpleDark = 10,
        Red = 11,
        RedDark = 12
    }

    #endregion
}
