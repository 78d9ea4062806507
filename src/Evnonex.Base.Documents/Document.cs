/*
 * Saves a document object as XML by running a DataContractSerializer over its runtime type, and
 * gets paths from the Win32 save and open dialogs. Derived classes supply the type name, version,
 * extension, default file name and filter. Every save ends in SaveProvideDefaultFilename, which
 * prompts only while no path is stored in the shared field.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Win32;

namespace Evnonex.Base.Documents
{
    [Serializable]
    public abstract class Document
    {
        /// <summary>
        /// Full path of the last save target; null until a dialog is confirmed or Save(String)
        /// supplies one.
        /// </summary>
        private String _fileName;
        [DataMember]
        public Version DocumentTypeVersion { get; set; }
        [DataMember]
        public String DocumentTypeName { get; set; }

        /// <summary>
        /// These run from the base constructor, before any derived constructor body, so overrides
        /// must not rely on derived fields; the version string must parse as a Version, such as
        /// "1.2".
        /// </summary>
        protected abstract String GetDocumentTypeVersion();
        protected abstract String GetDocumentTypeName();
        protected abstract String GetDocumentFileExtension();
        protected abstract String GetDocumentDefaultFileName();
        protected abstract String GetDocumentDefaultFileFilter();

        public String PathFileName
        {
            get { return _fileName; }
        }

        /// <summary>
        /// For "C:\docs\plan.xml" this gives "plan"; with no stored path it falls back to
        /// "untitled".
        /// </summary>
        public String FileNameWithoutExtension
        {
            get
            {
                String result = Path.GetFileNameWithoutExtension(_fileName);
                if ( String.IsNullOrEmpty( result ) )
                {
                    return "untitled";
                }
                return result;
            }
        }

        public Document()
        {
            this.DocumentTypeVersion = new Version( GetDocumentTypeVersion() );
            this.DocumentTypeName = GetDocumentTypeName();
        }

        public bool Save()
        {
            return ( this.SaveProvideDefaultFilename( GetDocumentDefaultFileName() ) );
        }

        /// <summary>
        /// The given name is used only while no path is stored; afterwards it is ignored and the
        /// old path is overwritten.
        /// </summary>
        public bool Save(String fileName)
        {
            if (String.IsNullOrEmpty(_fileName))
            {
                _fileName = fileName;
            }
            return Save();
        }

        public bool SaveProvideDefaultFilename(String defaultFileName)
        {
            if ( String.IsNullOrEmpty( PathFileName ) )
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.DefaultExt = this.GetDocumentFileExtension();
                saveFileDialog.FileName = defaultFileName;
                saveFileDialog.Filter = this.GetDocumentDefaultFileFilter();
                // ShowDialog returns a nullable bool, so cancel and null both return false without
                // writing.
                if (saveFileDialog.ShowDialog() == true)
                {
                    _fileName = saveFileDialog.FileName;
                }
                else
                {
                    return ( false );
                }
            }
            XDocument xmlDocument = new XDocument();
            // Disposing the writer before saving completes the serialized content in the
            // XDocument.
            using (XmlWriter xw = xmlDocument.CreateWriter())
            {
                DataContractSerializer dcs = new DataContractSerializer(this.GetType());
                dcs.WriteObject(xw, this); 
            }
            xmlDocument.Save(_fileName); 
            return true;
        }

        public bool SaveAs()
        {
            return SaveAs(GetDocumentDefaultFileName());
        }
        /// <summary>
        /// Always prompts, even with a stored path; on confirm the new path replaces it before Save
        /// writes.
        /// </summary>
        public bool SaveAs(String defaultFilename)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = this.GetDocumentFileExtension();
            saveFileDialog.FileName = defaultFilename;
            saveFileDialog.Filter = this.GetDocumentDefaultFileFilter();
            if (saveFileDialog.ShowDialog() == true)
            {
                _fileName = saveFileDialog.FileName;
                return (this.Save());
            }
            return (false);
        }

        /// <summary>
        /// Only picks a path and loads nothing; the dialog's FileName is returned whether or not
        /// the user confirmed.
        /// </summary>
        public String Open()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = this.GetDocumentFileExtension();
            openFileDialog.Filter = this.GetDocumentDefaultFileFilter();
             openFileDialog.ShowDialog();
            return (openFileDialog.FileName);
        }

        /// <summary>
        /// Returns the same XML a save writes to disk.
        /// </summary>
        public override String ToString()
        {
            XDocument xmlDocument = new XDocument();
            using (XmlWriter xw = xmlDocument.CreateWriter())
            {
                DataContractSerializer dcs = new DataContractSerializer(this.GetType());
                dcs.WriteObject(xw, this);
            }
            return (xmlDocument.ToString());
        }
    }

}
