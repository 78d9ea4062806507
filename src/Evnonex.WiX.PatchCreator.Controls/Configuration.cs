/*
 * Loads the string resource dictionary once and derives names, folders and log file names from it.
 * Instance creates the single object lazily. Manufacturer and Product come from the dictionary and
 * feed the registry path, the machine-wide data folder, the default output folder and the log
 * folder. Some defaults depend on the current directory at the moment they are read.
 */
using Evnonex.Base.UI;
using Evnonex.License.Core;
using System;
using System.IO;
using System.Windows;

namespace Evnonex.WiX.PatchCreator.Controls
{
    public class Configuration
    {
        #region Singleton

        private static Configuration _instance;
        public static Configuration Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Configuration();
                }
                return _instance;
            }
        }
        #endregion //Singleton

        private ResourceDictionary _rd;
        private Configuration()
        {
            // Setting Source loads the dictionary right away, so every string getter below reads
            // from this one instance.
            _rd = new ResourceDictionary() { Source = new Uri("/Evnonex.WiX.PatchCreator.Controls;component/Resources/StringResources.xaml", UriKind.RelativeOrAbsolute) };
        }

        public ResourceDictionary Resources
        {
            get { return _rd; }
        }

        public string Manufacturer
        {
            // The indexer returns object, so the cast throws if the entry is not a string.
            get { return (string)_rd["loc_configManufacturer"]; }
        }

        public string ManufacturerUrl
        {
            get { return (string)_rd["loc_configManufacturerUrl"]; }
        }

        public string Product
        {
            get { return (string)_rd["loc_configProductName"]; }
        }

        public string ProductUrl
        {
            get { return (string)_rd["loc_configProductUrl"]; }
        }

        public string ProductBuyUrl
        {
            get { return (string)_rd["loc_configProductBuyUrl"]; }
        }
        public byte LicenseApplicationId { get { return 7; } }
        public string DocumentationFileName
        {
            get
            {
                // Resolved against the current directory on each read, so changing that directory
                // moves this path and the two default environment folders below.
                return Path.Combine(System.IO.Directory.GetCurrentDirectory(), "PatchCreator.pdf");
            }
        }
        public string BaseRegistryPath
        {
            // Only builds a path string, e.g. HKEY_CURRENT_USER\Software\<Manufacturer>\<Product>;
            // nothing here touches the registry.
            get { return Path.Combine(@"HKEY_CURRENT_USER\Software", Manufacturer, Product); }
        }
        public string BaseConfigurationDataFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Manufacturer, Product); }
        }

        public string DefaultEnvironmentMsiMspFolder
        {
            get { return Path.Combine(Directory.GetCurrentDirectory(), @"MsiMsp"); }
        }
        public string DefaultEnvironmentWixToolsetFolder
        {
            get { return Path.Combine(Directory.GetCurrentDirectory(), @"WiX_Toolset"); }
        }
        public string DefaultEnvironmentWorkingFolder
        {
            get { return BaseConfigurationDataFolder; }
        }
        public string DefaultOutFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Manufacturer, Product); }
        }
        public LicenseInfo LicenseInfo { get; set; }

        public Theme Theme
        {
            get
            {
                return Theme.Evnonex;
            }
        }
        public string LogfileNamePath
        {
            get
            {
                string pathName = Path.Combine(this.BaseConfigurationDataFolder, "Log");
                // Reading this property creates the folder if needed; CreateDirectory does nothing
                // when the folder already exists.
                Directory.CreateDirectory(pathName);
                return pathName;
            }
        }
        public string LogfileName
        {
            get
            {
                // One file per day: the year, then the month and day padded to two digits, so
                // month 3 day 7 gives PatchCreator_<year>_03_07.log. Reading this also creates the
                // Log folder.
                return Path.Combine(this.LogfileNamePath, string.Format(@"PatchCreator_{0}_{1:00}_{2:00}.log", DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day));
            }
        }
    }
}
