/*
 * Defines the saved patch creation document and the settings model it carries, both as data
 * contracts. PatchCreatorDocument gives the base Document its type name, version and default file
 * name, plus the file extension and filter, which it reads from Configuration's string resources.
 * OpenDocument parses the file into an XDocument with DTDs prohibited and no resolver, then
 * DataContractSerializer builds the document from it. PatchCreatorModel holds the inputs that
 * Creator copies into its parameter objects, and its Equals compares each of them.
 */
using Evnonex.Base.Documents;
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;

namespace Evnonex.WiX.PatchCreator.Controls
{
    /// <summary>
    /// Saved files carry this contract namespace. ReadObject rejects a file whose root element is
    /// in another namespace, so changing it stops existing documents from opening.
    /// </summary>
    [DataContract(Namespace = "http://Evnonex.WiX.PatchCreator.Controls.PatchCreatorDocument")]
    public class PatchCreatorDocument : Document
    {
        protected override string GetDocumentTypeVersion()
        {
            return "1.0.0.0";
        }

        protected override string GetDocumentTypeName()
        {
            return @"Evnonex_PatchCreatorFile";
        }

        protected override string GetDocumentFileExtension()
        {
            return (string)Configuration.Instance.Resources["loc_fileExtension"];
        }

        protected override string GetDocumentDefaultFileName()
        {
            return @"PatchCreatorDocument";

        }
        protected override string GetDocumentDefaultFileFilter()
        {
            return (string)Configuration.Instance.Resources["loc_fileExtensionName"];
        }

        /// <summary>
        /// Member names default to the property names, so renaming a property changes the element
        /// it is read from, and old files then load it as null.
        /// </summary>
        [DataMember]
        public PatchCreatorModel PatchCreatorModel { get; set; }

        [DataMember]
        public string PatchDescription { get; set; }

        public static PatchCreatorDocument OpenDocument(string fileName)
        {
            XDocument xDoc;
            // With DtdProcessing.Prohibit, a file containing a DTD throws XmlException, and a null
            // XmlResolver resolves no external resources. IgnoreWhitespace drops whitespace-only
            // text before deserialization.
            XmlReaderSettings settings = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, IgnoreWhitespace = true };
            using (XmlReader reader = XmlReader.Create(fileName, settings))
            {
                xDoc = XDocument.Load(reader);
            }
            DataContractSerializer dcs = new DataContractSerializer(typeof(PatchCreatorDocument));
            // ReadObject does not run constructors, so members missing from the file keep their
            // defaults: null for strings, lists and Version, and false for flags.
            return (PatchCreatorDocument)dcs.ReadObject(xDoc.CreateReader());
        }

    }

    /// <summary>
    /// Uses a different contract namespace from the document, so both namespaces must stay
    /// unchanged for saved files to load.
    /// </summary>
    [DataContract(Namespace = @"http://Evnonex.WiX.PatchCreator.Controls")]
    public class PatchCreatorModel
    {
        [DataMember]
        public string MsiFileName { get; set; }

        [DataMember]
        public string UpgradeImageFolder { get; set; }

        [DataMember]
        public System.Collections.Generic.IList<String> TargetImageFolders { get; set; }

        [DataMember]
        public bool IncludeWholeFiles { get; set; }

        [DataMember]
        public bool AllowRemoval { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Manufacturer { get; set; }

        [DataMember]
        public string Comments { get; set; }

        [DataMember]
        public string AboutUrl { get; set; }

        [DataMember]
        public string Category { get; set; }

        [DataMember]
        public string TargetProductName { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string PatchFamily { get; set; }

        [DataMember]
        public System.Version Sequence { get; set; }

        [DataMember]
        public bool Supersede { get; set; }

        [DataMember]
        public bool IgnoreMissingFiles { get; set; }

        [DataMember]
        public string OutFolder { get; set; }

        [DataMember]
        public string PatchFileName { get; set; }

        [DataMember]
        public bool DeleteAdminImgFolder { get; set; }

        [DataMember]
        public string EnvironmentWorkingFolder { get; set; }

        [DataMember]
        public string EnvironmentWixToolsetFolder { get; set; }

        [DataMember]
        public string EnvironmentMsiMspFolder { get; set; }

        /// <summary>
        /// An overload for this type only. object.Equals and GetHashCode are not overridden, so
        /// object.Equals(object) and hash-based collections still compare references.
        /// </summary>
        public bool Equals(PatchCreatorModel patchCreatorModel)
        {
            // String members compare ordinally and case-sensitively, so paths that differ only in
            // case count as different. If either TargetImageFolders is null, SequenceEqual throws
            // ArgumentNullException.
            if (patchCreatorModel == null) return false;

            // TargetImageFolders must hold the same folders in the same order. Sequence uses
            // Version's value equality, and two nulls are equal.
            return System.Linq.Enumerable.SequenceEqual(this.TargetImageFolders, patchCreatorModel.TargetImageFolders) &&
                    this.MsiFileName == patchCreatorModel.MsiFileName &&
                    this.UpgradeImageFolder == patchCreatorModel.UpgradeImageFolder &&
                    this.IncludeWholeFiles == patchCreatorModel.IncludeWholeFiles &&
                    this.AllowRemoval == patchCreatorModel.AllowRemoval &&
                    this.Description == patchCreatorModel.Description &&
                    this.Manufacturer == patchCreatorModel.Manufacturer &&
                    this.Comments == patchCreatorModel.Comments &&
                    this.AboutUrl == patchCreatorModel.AboutUrl &&
                    this.Category == patchCreatorModel.Category &&
                    this.TargetProductName == patchCreatorModel.TargetProductName &&
                    this.DisplayName == patchCreatorModel.DisplayName &&
                    this.PatchFamily == patchCreatorModel.PatchFamily &&
                    this.Supersede == patchCreatorModel.Supersede &&
                    this.Sequence == patchCreatorModel.Sequence &&
                    this.IgnoreMissingFiles == patchCreatorModel.IgnoreMissingFiles &&
                    this.OutFolder == patchCreatorModel.OutFolder &&
                    this.PatchFileName == patchCreatorModel.PatchFileName &&
                    this.DeleteAdminImgFolder == patchCreatorModel.DeleteAdminImgFolder &&
                    this.EnvironmentWorkingFolder == patchCreatorModel.EnvironmentWorkingFolder &&
                    this.EnvironmentWixToolsetFolder == patchCreatorModel.EnvironmentWixToolsetFolder &&
                    this.EnvironmentMsiMspFolder == patchCreatorModel.EnvironmentMsiMspFolder;
        }

    }

}
