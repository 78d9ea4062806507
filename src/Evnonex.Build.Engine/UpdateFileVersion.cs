using System;
using System.IO;

namespace Evnonex.Build.Engine
{
    /// <summary>
    /// Stamps version and company details into a single source, resource or WiX file, choosing the
    /// format from its file extension.
    /// </summary>
    public class UpdateFileVersion
    {
    #region Private Fields

        private UpdateFileVersionOptions _updateFileVersionOptions;
        private string _file;
        private string _fileVersionFormat;
        private string _productVersionFormat;
        /// <summary>
        /// Holds the original attributes so they can be put back after writing.
        /// </summary>
        private FileAttributes _fileAttributes;
    
    #endregion

    #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Evnonex.Build.Engine.UpdateFileVersion" /> class.
        /// </summary>
        /// <param name="file">File.</param>
        /// <param name="updateFileVersionOptions">Update fileversion options.</param>
        /// <param name="fileVersionFormat">File version string format.</param>
        /// <param name="productVersionFormat">Product version string format.</param>
        public UpdateFileVersion(string file, UpdateFileVersionOptions updateFileVersionOptions,  string fileVersionFormat, string productVersionFormat)
        {
            _updateFileVersionOptions = updateFileVersionOptions;
            _file = file;
            _fileVersionFormat = fileVersionFormat;
            _productVersionFormat = productVersionFormat;
        }

    #endregion

    #region Public Methods

        /// <summary>
        /// Update the file version informations.
        /// </summary>
        public void UpdateFile()
        {
            string content = this.GetContentFromFile();
            UpdateFileVersionReplacer fileVersionReplacer = this.CreateUpdateFileVersionReplacer(content);
            // A null replacer comes back for a .wxs file with no Product, Module or Bundle; the
            // file is left untouched.
            if (fileVersionReplacer == null) return;

            fileVersionReplacer.FileVersionFormat = _fileVersionFormat;
            fileVersionReplacer.ProductVersionFormat = _productVersionFormat;
            // Each Replace step edits the replacer's Content, so all changes are saved together in
            // one write.
            this.ReplaceFileVersion(ref fileVersionReplacer);
            this.ReplaceProductVersion(ref fileVersionReplacer);
            this.ReplaceCompany(ref fileVersionReplacer);
            this.ReplaceProduct(ref fileVersionReplacer);
            this.ReplaceCopyright(ref fileVersionReplacer);
            this.ReplaceTrademark(ref fileVersionReplacer);
            this.ReplaceAboutUrl(ref fileVersionReplacer);
            this.SaveContentToFile(fileVersionReplacer.Content);
        }

    #endregion

    #region Private Methods

        /// <summary>
        /// Creates the update file version informations.
        /// </summary>
        /// <returns>An UpdateFileVersionReplacer instance.
        /// Null if the file should not be updated.</returns>
        private UpdateFileVersionReplacer CreateUpdateFileVersionReplacer(string content)
        {
            string extension = Path.GetExtension(_file);
            // Unknown extensions throw instead of being skipped, so the caller must filter the
            // file list.
            switch (extension.ToLower())
            {
                case ".cs":
                    return new UpdateFileVersionReplacerAssemblyInfoCs(content);

                case ".vb":
                    return new UpdateFileVersionReplacerAssemblyInfoVb(content);

                case ".cpp":
                    return new UpdateFileVersionReplacerAssemblyInfoCpp(content);

                case ".rc":
                case ".rc2":
                    return new UpdateFileVersionReplacerRc(content);

                case ".wxs":
                    return this.GetWixFileVersionReplacer(content);

                default:
                    throw new EngineException("UpdateFileVersion: Unsupported File Extension");
            }
        }

        /// <summary>
        /// Wix Product, MergeModule, and Bundle manifests do not use the same version 
        /// hash. You'll find the version informations located in different Product Definitions.
        /// </summary>
        private UpdateFileVersionReplacer GetWixFileVersionReplacer(string content)
        {
            try 
            {
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // Setting the resolver to null stops external DTDs and entities from being fetched
                // while the file is parsed.
                doc.XmlResolver = null;
                doc.LoadXml(content);

                // WiX XmlNamespace was bound to a different prefix 
                // than the one used in the original document.
                // Take care about it: 
                System.Xml.XmlNamespaceManager nsmgr = new System.Xml.XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace("wixns", "http://schemas.microsoft.com/wix/2006/wi");

                // Query if bundle definition exists (WiX 3.6)
                System.Xml.XmlNode updateBundle = doc.SelectSingleNode("//wixns:Bundle", nsmgr);
                

                // Query if module definition exists
                System.Xml.XmlNode updateModule = doc.SelectSingleNode("//wixns:Module", nsmgr);
                // Module is checked before Bundle, and both before Product, so a file containing
                // several of these is handled as the first match.
                if (updateModule != null)
                {
                    return new UpdateFileVersionReplacerWixMergeModule(content);
                }
                else if (updateBundle != null)
                {
                    return new UpdateFileVersionReplacerWixBundle(content);
                }

                // Query if product definition exists
                System.Xml.XmlNode updateProduct = doc.SelectSingleNode("//wixns:Product", nsmgr);
                if (updateProduct != null)
                {
                    return new UpdateFileVersionReplacerWixProduct(content);
                }
            } 
            catch (Exception ex)
            {
                // Any parse error is wrapped, so callers only need to handle EngineException.
                throw new EngineException(string.Format("wxs file detection error. File '{0}' could not be parsed or is corrupt.", _file), ex);
            }

            return null;
        }
                  
        /// <summary>
        /// Gets the contents from file.
        /// </summary>
        private string GetContentFromFile()
        {
            if (!File.Exists(_file))
            {
                throw new FileNotFoundException("File not found:",  _file);
            }

            _fileAttributes = File.GetAttributes(_file);

            return File.ReadAllText(_file);
        }

        /// <summary>
        /// Saves the contents to file.
        /// </summary>
        private void SaveContentToFile(string content)
        {
            // Clears only the read-only flag so the write can succeed, and only here, so a file
            // that is not written keeps its attributes.
            File.SetAttributes(_file, _fileAttributes & ~FileAttributes.ReadOnly);
            File.WriteAllText(_file, content);
            // Restores the original attributes, including read-only.
            File.SetAttributes(_file, _fileAttributes);
        }

        /// <summary>
        /// Replace the file version.
        /// </summary>
        private void ReplaceFileVersion(ref UpdateFileVersionReplacer updateFileVersionReplacer)
        {
            // Never replace the file version case
            if(_updateFileVersionOptions.ReplaceOptionFileVersion == UpdateFileVersionReplaceOptionVersion.Never) return;

            Version oldVersion = updateFileVersionReplacer.GetFileVersion();
            Version newVersion = this.GetUpdatedVersion(_updateFileVersionOptions.FileVersion, oldVersion, _updateFileVersionOptions.ReplaceOptionFileVersion);

            // Writes only when the value changes, so files that are already current keep their
            // formatting.
            if (oldVersion != newVersion) updateFileVersionReplacer.SetFileVersion(newVersion);
        }

        /// <summary>
        /// Replace the product version.
        /// </summary>
        private void ReplaceProductVersion(ref UpdateFileVersionReplacer updateFileVersionReplacer)
        {
            // Never replace the product version case
            if(_updateFileVersionOptions.ReplaceOptionProductVersion == UpdateFileVersionReplaceOptionVersion.Never) return;

            Version oldVersion = updateFileVersionReplacer.GetProductVersion();
            Version newVersion = this.GetUpdatedVersion(_updateFileVersionOptions.ProductVersion, oldVersion, _updateFileVersionOptions.ReplaceOptionProductVersion);

            if (oldVersion != newVersion) updateFileVersionReplacer.SetProductVersion(newVersion);
        }

        /// <summary>
        /// Replace the company.
        /// </summary>
        private void ReplaceCompany(ref UpdateFileVersionReplacer updateFileVersionReplacer)
        {
            // Never replace the company case
            if(_updateFileVersionOptions.ReplaceOptionCompany == UpdateFileVersionReplaceOption.Never) return;

            string oldValue = updateFileVersionReplacer.GetCompany();
            string newValue = this.GetUpdatedValue(_updateFileVersionOptions.Company, oldValue, _updateFileVersionOptions.ReplaceOptionCompany);

            if (!String.Equals(oldValue, newValue)) updateFileVersionReplacer.SetCompany(newValue);
        }

        /// <summary>
        /// Replace the product name.
        /// </summary>
        private void ReplaceProduct(ref UpdateFileVersionReplacer updateFileVersionReplacer)
        {
            // Never replace the product name case
            if(_updateFileVersionOptions.ReplaceOptionProduct == UpdateFileVersionReplaceOption.Never) return;

            string oldValue = updateFileVersionReplacer.GetProduct();
            string newValue = this.GetUpdatedValue(_updateFileVersionOptions.Product, oldValue, _updateFileVersionOptions.ReplaceOptionProduct);

            if (!String.Equals(oldValue, newValue)) updateFileVersionReplacer.SetProduct(newValue);
        }

        /// <summary>
        /// Replace the copyright.
        /// </summary>
        private void ReplaceCopyright(ref UpdateFileVersionReplacer updateFileVersionReplacer)
        {
            // Never replace the copyright case
            if(_updateFileVersionOptions.ReplaceOptionCopyright == UpdateFileVersionReplaceOption.Never) return;

            string oldValue = updateFileVersionReplacer.GetCopyright();
            string newValue = this.GetUpdatedValue(_updateFileVersionOptions.Copyright, oldValue, _updateFileVersionOptions.ReplaceOptionCopyright);

            if (!String.Equals(oldValue, newValue)) updateFileVersionReplacer.SetCopyright(newValue);
        }

        /// <summary>
        /// Replace the trademark.
        /// </summary>
        private void ReplaceTrademark(ref UpdateFileVersionReplacer updateFileVersionReplacer)
        {
            // Never replace the trademark case
            if(_updateFileVersionOptions.ReplaceOptionTrademark == UpdateFileVersionReplaceOption.Never) return;

            string oldValue = updateFileVersionReplacer.GetTrademark();
            string newValue = this.GetUpdatedValue(_updateFileVersionOptions.Trademark, oldValue, _updateFileVersionOptions.ReplaceOptionTrademark);

            if (!String.Equals(oldValue, newValue)) updateFileVersionReplacer.SetTrademark(newValue);
        }

        /// <summary>
        /// Replace the about url. A specific url where more information about the file  
        /// can be found.
        /// </summary>
        private void ReplaceAboutUrl(ref UpdateFileVersionReplacer updateFileVersionReplacer)
        {
            // Never replace the about url case
            if(_updateFileVersionOptions.ReplaceOptionAboutUrl == UpdateFileVersionReplaceOption.Never) return;

            string oldValue = updateFileVersionReplacer.GetAboutUrl();
            string newValue = this.GetUpdatedValue(_updateFileVersionOptions.AboutUrl, oldValue, _updateFileVersionOptions.ReplaceOptionAboutUrl);

            if (!String.Equals(oldValue, newValue)) updateFileVersionReplacer.SetAboutUrl(newValue);
        }

        /// <summary>
        /// Gets the updated version.
        /// </summary>
        private Version GetUpdatedVersion(Version newVersion, Version oldVersion, UpdateFileVersionReplaceOptionVersion versionRule)
        {
            if (versionRule == UpdateFileVersionReplaceOptionVersion.Newer)
            {
                // With Newer, the version can only move up. For example, an old 2.1 and a new 2.0
                // keep 2.1, and a missing old version always takes the new one.
                if (oldVersion == null || oldVersion < newVersion)  return newVersion;
                return oldVersion;
            } 
            return newVersion;
        }

        /// <summary>
        /// Gets the updated value.
        /// </summary>
        private string GetUpdatedValue(string newValue, string oldValue, UpdateFileVersionReplaceOption versionRule)
        {
            if (versionRule == UpdateFileVersionReplaceOption.Empty)
            {
                // With Empty, a value is only filled in when none is present. A null old value
                // does not equal String.Empty, so it is kept.
                if (String.Empty == oldValue)  return newValue;
                return oldValue;
            } 
            return newValue;
        }

    #endregion

    }
}
