namespace Evnonex.Build.Engine
{
    /// <summary>
    /// Holds the paths of the tools and the working folder. These do not change from patch to
    /// patch.
    /// </summary>
    public class PatchCreationEnvironmentParameters
    {
        /// <summary>
        /// Gets/sets the working folder.
        /// </summary>
        public string WorkingFolder { get; set; }

        /// <summary>
        /// Gets/sets the wix tool folder
        /// </summary>
        public string WixToolsetFolder { get; set; }

        /// <summary>
        /// Gets/sets the msi tool folder
        /// </summary>
        public string MsiMspFolder { get; set; }

        /// <summary>
        /// No paths are checked; a missing tool shows up only when the process is started.
        /// </summary>
        public PatchCreationEnvironmentParameters(string workingFolder, string wixToolsetFolder, string msiMspFolder)
        {
            WorkingFolder = workingFolder;
            WixToolsetFolder = wixToolsetFolder;
            MsiMspFolder = msiMspFolder;
        }
    }
}
