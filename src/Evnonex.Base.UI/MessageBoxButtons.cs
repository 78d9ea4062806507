namespace Evnonex.Base.UI
{
    /// <summary>
    /// Specifies identifiers to indicate the buttons that are displayed on a message box.
    /// </summary>
    public enum MessageBoxButtons
    {
        /// <summary>
        /// The message box displays an OK button.
        /// </summary>
        OK = 0,

        /// <summary>
        /// The message box displays OK and Cancel buttons.
        /// </summary>
        OKCancel = 1,

        /// <summary>
        /// The message box displays Abort, Retry, and Ignore buttons.
        /// </summary>
        AbortRetryIgnore = 2,

        /// <summary>
        /// The message box displays Yes, No, and Cancel buttons.
        /// </summary>
        YesNoCancel = 3,

        /// <summary>
        /// The message box displays Yes and No buttons.
        /// </summary>
        YesNo = 4,

        /// <summary>
        /// The message box displays Retry and Cancel buttons.
        /// </summary>
        RetryCancel = 5,
    }
}
