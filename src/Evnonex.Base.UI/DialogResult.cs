namespace Evnonex.Base.UI
{
    /// <summary>
    /// Specifies identifiers to indicate the return value of a dialog.
    /// </summary>
    public enum DialogResult
    {
        /// <summary>
        /// Nothing is returned from the dialog box.
        /// </summary>
        None = 0,

        /// <summary>
        /// The return value is OK (typically sent from a button labeled OK).
        /// </summary>
        OK = 1,
        
        /// <summary>
        /// The return value is Cancel (typically sent from a button labeled Cancel).
        /// </summary>
        Cancel = 2,

        /// <summary>
        /// The return value is Abort (typically sent from a button labeled Abort).
        /// </summary>
        Abort = 3,

        /// <summary>
        /// The return value is Retry (typically sent from a button labeled Retry).
        /// </summary>
        Retry = 4,

        /// <summary>
        /// The return value is Ignore (typically sent from a button labeled Ignore).
        /// </summary>
        Ingore = 5,

        /// <summary>
        /// The return value is Yes (typically sent from a button labeled &amp;Yes).
        /// </summary>
        Yes = 6,

        /// <summary>
        /// The return value is No (typically sent from a button labeled &amp;No).
        /// </summary>
        No = 7
    }
}
