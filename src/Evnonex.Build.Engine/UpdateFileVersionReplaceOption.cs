namespace Evnonex.Build.Engine
{
    /// <summary>
    /// When a version field is replaced.
    /// </summary>
    public enum UpdateFileVersionReplaceOptionVersion
    {
        Never,
        Always,
        /// <summary>
        /// Only when the new version is higher than the one in the file, or the file has none.
        /// </summary>
        Newer
    }

    /// <summary>
    /// When a text field is replaced.
    /// </summary>
    public enum UpdateFileVersionReplaceOption
    {
        Never,
        Always,
        /// <summary>
        /// Only when the file's value is empty.
        /// </summary>
        Empty
    }
}
