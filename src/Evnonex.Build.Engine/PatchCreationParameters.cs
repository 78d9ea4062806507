using System;
using System.Collections.Generic;

namespace Evnonex.Build.Engine
{
    /// <summary>
    /// Patch settings. Empty strings are filled from the upgrade MSI during Execute, and the
    /// instance is changed while Execute runs.
    /// </summary>
    public class PatchCreationParameters
    {
        #region Properties

        /// <summary>
        /// msi file name without path
        /// </summary>
        public string MsiFileName { get; set; }

        /// <summary>
        /// Folder of new MSI.
        /// Can be a network share.
        /// </summary>
        public string UpgradeImageFolder { get; set; }

        /// <summary>
        /// Folder path of the msi used for creating for update delta.
        /// Can be a network share.
        /// </summary>
        public IList<string> TargetImageFolders { get; set; }

        /// <summary>
        /// Enables Whole File Transfer optimisation. By default, patches are optimised for file patching. 
        /// The patch will not sequence and differentiate the file patches between versions.
        /// </summary>
        public bool IncludeWholeFiles { get; set; }

        /// <summary>
        /// Gets or sets an attribute indicating whether the patch removal is allowed.
        /// </summary>
        public bool AllowRemoval { get; set; }

        /// <summary>
        /// Gets or sets the description of the patch package.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the manufacturer of the patch package.
        /// </summary>
        public string Manufacturer { get; set; }

        /// <summary>
        /// Gets or sets the comments of the patch package.
        /// </summary>
        public string Comments { get; set; }

        /// <summary>
        /// Gets or sets a url with information of the patch package.
        /// </summary>
        public string AboutUrl { get; set; }

        /// <summary>
        /// Gets or sets the category of the patch package.
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Gets or sets the name of the application which is patch targeted.
        /// </summary>
        public string TargetProductName { get; set; }

        /// <summary>
        /// Gets or sets the display name of the patch package.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the patch family of the patch package.
        /// </summary>
        public string PatchFamily { get; set; }

        /// <summary>
        /// Gets or sets the sequence (version number) of the patch package.
        /// </summary>
        public Version Sequence { get; set; }

        /// <summary>
        /// Gets or sets an attribute indicating should the patch supersede old patches.
        /// </summary>
        public bool Supersede { get; set; }

        /// <summary>
        /// Ignores missing files of the source image.
        /// </summary>
        public bool IgnoreMissingFiles { get; set; }

        /// <summary>
        /// Gets/sets the path where the msp-file will be placed.
        /// </summary>
        public string OutFolder { get; set; }

        /// <summary>
        /// Gets/sets the name of the msp-file. Please provide a name without file extension.
        /// </summary>
        public string PatchFileName { get; set; }

        /// <summary>
        /// Flag to tell PatchCreation if Admin Image should be deleted.
        /// </summary>
        public bool DeleteAdminImgFolder { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public PatchCreationParameters(string msiFileName, string upgradeImageFolder, IList<string> targetImageFolders, string outFolder, string patchFileName)
        {
            MsiFileName = msiFileName;
            UpgradeImageFolder = upgradeImageFolder;
            // The list is stored by reference, and PrepareMsis later replaces its entries.
            TargetImageFolders = targetImageFolders;
            IncludeWholeFiles = false;
            AllowRemoval = true;
            // Empty text fields are filled from the upgrade MSI during PrepareMsis.
            Description = "";
            Manufacturer = "";
            Comments = "";
            AboutUrl = "";
            Category = "Update";
            TargetProductName = "";
            DisplayName = "";
            // Default family "RTM" and sequence 1.0.0.0. Patches in one family are ordered by this
            // sequence.
            PatchFamily = "RTM";
            Sequence = new Version(1, 0, 0, 0);
            Supersede = true;
            IgnoreMissingFiles = false;   
            OutFolder = outFolder;
            // This name is used as the base for the .wxs, .wixobj, .pcp, .msp and .log files.
            PatchFileName = patchFileName;
            DeleteAdminImgFolder = true;
        }

        #endregion
    }
}
