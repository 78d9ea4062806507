/*
 * Decides which license a product runs under and, when needed, shows the expiry dialog. All
 * constructors funnel into the last one, which parses the private key document once.
 * GetActiveLicense then decodes the license file through LoadLicense. When no file exists, it
 * recovers an earlier trial through ReadTrialLicenseFallback or creates a fresh one, and rewrites
 * it with StoreTrialLicense. Registry values under the product base path are shared by these
 * helpers: a Base32Z-encoded key document, a copy of the trial license, and the date the dialog
 * was last shown.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace Evnonex.License.Activation
{
    public class ProductLicenseValidator
    {
        #region Constants

        private const string _licRegSubPath = @"";

        /// <summary>
        /// Registry value names for the trial key pair document, the last date the expiry dialog
        /// was shown, and the registry copy of the trial license.
        /// </summary>
        private const string _licRegKeyDoc = @"SummaryInfo";
        private const string _licRegKeyNotify = @"Notify";
        private const string _licRegKeyLic = @"CacheInfo";

        #endregion

        #region Private fields

        private readonly string _productRegistryBasePath;

        private readonly string _productUserDataFolder;
        private readonly string _licenseFileName;
        private readonly string _productName;

        private readonly string _manufacturerName;

        private readonly string _productBuyUrl;

        private readonly int _numberOfTrialDays;
        /// <summary>
        /// How many days before the expire date a timebomb license starts showing the expiry
        /// dialog.
        /// </summary>
        private readonly int _NotifyDaysBeforeExpires;

        private readonly byte _productId;

        /// <summary>
        /// Parsed once in the constructor, used to decode the license file, and handed to the
        /// dialog so a newly entered license can be checked.
        /// </summary>
        private readonly Core.PrivateKeyDocument _pvkDoc;

        private readonly Evnonex.Base.UI.Theme _theme;

        private readonly ProductLicenseValidatorLocalizationStrings _localizationStrings;

        #endregion
        /// <summary>
        /// Uses the Evnonex theme and default localization strings.
        /// </summary>
        public ProductLicenseValidator(string evnonexPrivateKeyDocument, string productRegistryBasePath, string productUserDataFolder, string licenseFileName, string productName, string manufacuterName, string productBuyUrl, int numberOfTrialDays, int notifyDaysBeforeExpires, byte productId)
            : this(evnonexPrivateKeyDocument, productRegistryBasePath, productUserDataFolder, licenseFileName, productName, manufacuterName, productBuyUrl, numberOfTrialDays, notifyDaysBeforeExpires, productId, Enums.Theme.Evnonex, new ProductLicenseValidatorLocalizationStrings())
        {

        }

        /// <summary>
        /// Uses default localization strings with the given theme.
        /// </summary>
        public ProductLicenseValidator(string evnonexPrivateKeyDocument, string productRegistryBasePath, string productUserDataFolder, string licenseFileName, string productName, string manufacuterName, string productBuyUrl, int numberOfTrialDays, int notifyDaysBeforeExpires, byte productId, Enums.Theme theme)
            : this(evnonexPrivateKeyDocument, productRegistryBasePath, productUserDataFolder, licenseFileName, productName, manufacuterName, productBuyUrl, numberOfTrialDays, notifyDaysBeforeExpires, productId, theme, new ProductLicenseValidatorLocalizationStrings())
        {

        }

        public ProductLicenseValidator(string evnonexPrivateKeyDocument, string productRegistryBasePath, string productUserDataFolder, string licenseFileName, string productName, string manufacuterName, string productBuyUrl, int numberOfTrialDays, int notifyDaysBeforeExpires, byte productId, Enums.Theme theme, ProductLicenseValidatorLocalizationStrings localizationStrings)
        {
            _productRegistryBasePath = productRegistryBasePath;

            _productUserDataFolder = productUserDataFolder;
            _licenseFileName = licenseFileName;
            _productName = productName;
            _manufacturerName = manufacuterName;

            _productBuyUrl = productBuyUrl;

            _numberOfTrialDays = numberOfTrialDays;
            _productId = productId;
            _NotifyDaysBeforeExpires = notifyDaysBeforeExpires;
            _localizationStrings = localizationStrings;

            // Any parse failure is wrapped in a LicenseException, so a bad key document fails
            // construction instead of a later license check.
            try
            {
                _pvkDoc = Core.PrivateKeyDocument.CreateFromString(evnonexPrivateKeyDocument);
            }
            catch (Exception ex)
            {
                throw new Core.LicenseException("Invalid Evnonex private key document", ex);
            }

            // The cast maps by underlying number, so both Theme enums must keep matching values.
            _theme = (Evnonex.Base.UI.Theme)theme;
        }

        /// <summary>
        /// If bShowAlways is true, every check is skipped and the dialog always appears. If
        /// bShowExpireDialog is false (and bShowAlways is not set), the license is returned with no
        /// dialog. When the dialog does appear, its license is returned if it closes with true;
        /// otherwise an invalid license is returned.
        /// </summary>
        public Core.LicenseInfo GetActiveLicense(bool bShowExpireDialog, bool bShowAlways)
        {
            Core.LicenseInfo retVal = null;
            // Only the file's existence picks the path: a present but unreadable file throws from
            // LoadLicense instead of falling back to a trial.
            if (File.Exists(Path.Combine(_productUserDataFolder, _licenseFileName)))
            {
                retVal = LoadLicense();
            }
            else
            {
                // The registry copy of an earlier trial is reused, so that trial keeps its expire
                // date after the file is gone. A new trial of _numberOfTrialDays is made only when
                // this copy cannot be decoded.
                retVal = ReadTrialLicenseFallback();
                if (!retVal.IsValid)
                {
                    retVal = Core.LicenseInfo.CreateTrialLicenseInfo(_numberOfTrialDays, _productId);
                }

                // Writes the file on every pass through this branch, so the next call takes the
                // LoadLicense path.
                StoreTrialLicense(retVal);
            }

            if (!bShowAlways)
            {
                // Unlimited licenses never reach the dialog here. Only Timebomb gets the date
                // checks below; any other type goes straight to the dialog.
                if (!bShowExpireDialog || retVal.License == Core.LicenseInfo.LicenseType.Unlimited)
                    return retVal;

                if (retVal.License == Core.LicenseInfo.LicenseType.Timebomb)
                {
                    // Example: with 14 notify days and today 1 March, an expire date of 15 March
                    // or later returns silently, while 14 March continues to the once-a-day check.
                    DateTime showExpireDialogDate = DateTime.Today.AddDays(_NotifyDaysBeforeExpires);

                    if (retVal.ExpireDate >= showExpireDialogDate)
                        return retVal;

                    string checkString = null;
                    try
                    {
                        // If the key is missing, GetValue returns null and ToString throws; the
                        // catch then leaves checkString null, so the dialog is shown.
                        checkString = Registry.GetValue(Path.Combine(_productRegistryBasePath, _licRegSubPath), _licRegKeyNotify, @"").ToString();
                    }
                    catch (Exception) { }

                    var strb = new Core.Base32ZEncoder();
                    DateTime dtToay = DateTime.Today;

                    if (!string.IsNullOrEmpty(checkString))
                    {
                        try
                        {
                            string tmpStr = Core.StringByteConverter.GetString(strb.Decode(checkString));
                            var date = DateTime.Parse(tmpStr, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeLocal);
                            // The stored date is the day the dialog last appeared. If it is today
                            // or later and the license has not expired, the dialog is skipped.
                            // This limits it to once per day before expiry; after expiry it shows
                            // on every call.
                            if (date >= dtToay && !retVal.Expired)
                                return retVal;
                        }
                        catch (Exception) { }
                    }

                    // The invariant "d" format (MM/dd/yyyy) matches the invariant parse above, so
                    // the stored date reads back the same under any culture.
                    string dtStr = dtToay.ToString("d", DateTimeFormatInfo.InvariantInfo);

                    string tmpCheckStrb = strb.Encode(Core.StringByteConverter.GetBytes(dtStr));

                    // Recorded before the dialog opens, so a cancelled dialog still counts as
                    // shown today.
                    Registry.SetValue(Path.Combine(_productRegistryBasePath, _licRegSubPath), _licRegKeyNotify, tmpCheckStrb);
                }
            }

            var dlgVM = new ExpireDialogViewModel(_localizationStrings, _theme);
            var dlg = new ExpireDialog(_theme) { DataContext = dlgVM };

            // The Expiry text is used for timebomb licenses and the Trial text for every other
            // type.
            if (retVal.License == Core.LicenseInfo.LicenseType.Timebomb)
            {
                dlgVM.DialogTitle = _manufacturerName + @" - " + _localizationStrings.Expiry;
            }
            else
            {
                dlgVM.DialogTitle = _manufacturerName + @" - " + _localizationStrings.Trial;
            }

            dlgVM.ProductBuyUrl = _productBuyUrl;
            dlgVM.LicenseFileName = _licenseFileName;
            dlgVM.ValidProductId = _productId;

            dlgVM.LicenseStoreBaseFolder = _productUserDataFolder;

            dlgVM.PrivateKeyDoc = _pvkDoc;

            dlgVM.ProductName = _productName;
            // Whole days from today to the expire date. This is negative once the date has passed:
            // an expire date of 10 March with today 12 March gives -2.
            dlgVM.NumberOfDaysLeft = (retVal.ExpireDate - DateTime.Today).Days + "";
            dlgVM.LicenseInfo = retVal;

            // ShowDialog returns a nullable result, and null is treated as cancelled.
            if (dlg.ShowDialog() ?? false)
            {
                return dlgVM.LicenseInfo;
            }
            else
            {
                // Cancelling yields an invalid license even when the current one was still valid.
                return Core.LicenseInfo.CreateInvalidLicense();
            }
        }

        /// <summary>
        /// Decodes the license file first with the constructor's key document. On a
        /// LicenseException, it retries with the key pair stored at SummaryInfo, which is the pair
        /// that signed a trial written by StoreTrialLicense. A read failure throws
        /// InvalidLicenseException; if both keys fail with a LicenseException, an invalid license
        /// is returned.
        /// </summary>
        private Core.LicenseInfo LoadLicense()
        {
            string encLicense = null;

            try
            {
                using (var sr = new StreamReader(Path.Combine(_productUserDataFolder, _licenseFileName)))
                {
                    encLicense = sr.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                throw new Core.InvalidLicenseException(@"Failed to read license file", ex);
            }

            try
            {
                var licReader = new Core.LicenseReader(_pvkDoc.PrivateKey);
                return licReader.DecodeLicenseInfo(encLicense);
            }
            catch (Core.LicenseException)
            {
                try
                {
                    string keyDoc = Registry.GetValue(Path.Combine(_productRegistryBasePath, _licRegSubPath), _licRegKeyDoc, @"").ToString();

                    if (string.IsNullOrEmpty(keyDoc))
                        throw new Core.InvalidLicenseException("Private key document could not be loaded");

                    var strb = new Core.Base32ZEncoder();
                    var raw = strb.Decode(keyDoc);
                    var tmpkpdoc = Core.PublicKeyDocument.CreateFromString(Core.StringByteConverter.GetString(raw));

                    var licReader = new Core.LicenseReader(tmpkpdoc.PrivateKey);
                    return licReader.DecodeLicenseInfo(encLicense);
                }
                catch (Core.LicenseException)
                {
                    return Core.LicenseInfo.CreateInvalidLicense();
                }
            }
        }

        /// <summary>
        /// Signs licInfo with a freshly made RSA key pair and stores that pair Base32Z-encoded in
        /// the registry for later decoding. It then writes the license to the file and an encoded
        /// copy to the registry. Each call replaces the pair together with both copies, so all
        /// three stay consistent.
        /// </summary>
        private void StoreTrialLicense(Core.LicenseInfo licInfo)
        {
            Core.RsaKeyPair kp = Core.RsaEncryption.CreateKeyPair();
            var kpdoc = new Core.PublicKeyDocument(kp.PublicKey, kp.PrivateKey);

            var strb = new Core.Base32ZEncoder();

            string kpdocStr = strb.Encode(Core.StringByteConverter.GetBytes(kpdoc.ToString()));

            Registry.SetValue(Path.Combine(_productRegistryBasePath, _licRegSubPath), _licRegKeyDoc, kpdocStr);

            // The generator signs with the public key; LoadLicense and ReadTrialLicenseFallback
            // read with the private key of the same pair.
            var licGen = new Core.LicenseGenerator(kp.PublicKey);

            // The text stored with the license is the product name plus the localized trial word.
            string tmpSign = _productName + @" - " + _localizationStrings.Trial;

            string license = licGen.CreateLicense(licInfo, tmpSign);

            // Creates the folder if it is missing, so writing the license does not fail on a first
            // run.
            Directory.CreateDirectory(_productUserDataFolder);

            using (var sw = new StreamWriter(Path.Combine(_productUserDataFolder, _licenseFileName)))
            {
                sw.Write(license);
            }

            // Holds the same text as the file so ReadTrialLicenseFallback can rebuild the trial
            // once the file is gone.
            string encLicense = strb.Encode(Core.StringByteConverter.GetBytes(license));

            Registry.SetValue(Path.Combine(_productRegistryBasePath, _licRegSubPath), _licRegKeyLic, encLicense);
        }

        /// <summary>
        /// Rebuilds a trial from the key document and license copy written by StoreTrialLicense.
        /// Any failure, including missing or undecodable values, returns an invalid license, which
        /// makes GetActiveLicense create a new trial.
        /// </summary>
        private Core.LicenseInfo ReadTrialLicenseFallback()
        {
            try
            {
                string keyDoc = Registry.GetValue(Path.Combine(_productRegistryBasePath, _licRegSubPath), _licRegKeyDoc, @"").ToString();

                if (string.IsNullOrEmpty(keyDoc))
                    throw new Core.InvalidLicenseException("Private key document could not be loaded");

                var strb = new Core.Base32ZEncoder();
                var raw = strb.Decode(keyDoc);
                var tmpkpdoc = Core.PublicKeyDocument.CreateFromString(Core.StringByteConverter.GetString(raw));

                string tmpLicenseU = Registry.GetValue(Path.Combine(_productRegistryBasePath, _licRegSubPath), _licRegKeyLic, @"").ToString();
                string tmpLicense = Core.StringByteConverter.GetString(strb.Decode(tmpLicenseU));
                var licReader = new Core.LicenseReader(tmpkpdoc.PrivateKey);
                var retVal = licReader.DecodeLicenseInfo(tmpLicense);

                return retVal;
            }
            catch (Exception)
            {
                return Core.LicenseInfo.CreateInvalidLicense();
            }
        }
    }
}
