/*
 * Drives the license dialog. It creates both pages with their view models, switches between them
 * through CurrentPage and carries settings that callers fill in, such as product name, buy URL,
 * days left, license store location, valid product id and key document. The page view models call
 * back into it to open the shop link, validate and save a typed key, or close the dialog by
 * setting DialogResult. Setting LicenseInfo, by a caller or after a successful validation,
 * recomputes the expire page texts, so LocalizationStrings, ProductName and NumberOfDaysLeft
 * should be in place first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Evnonex.Base.UI;
using Evnonex.Base.MVVM;
using MessageBox = Evnonex.Base.UI.MessageBox;
using Evnonex.License.Core;

namespace Evnonex.License.Activation
{
  public class ExpireDialogViewModel : ViewModelBase
  {
    public EnterLicensePage EnterLicensePage
    {
      get { return GetValue(() => EnterLicensePage); }
      set { SetValue(() => EnterLicensePage, value); }
    }

    public ExpirePage ExpirePage
    {
      get { return GetValue(() => ExpirePage); }
      set { SetValue(() => ExpirePage, value); }
    }

    public string DialogTitle
    {
      get { return GetValue(() => DialogTitle); }
      set { SetValue(() => DialogTitle, value); }
    }

    public string ProductBuyUrl
    {
      get { return GetValue(() => ProductBuyUrl); }
      set { SetValue(() => ProductBuyUrl, value); }
    }

    public string NumberOfDaysLeft
    {
      get { return GetValue(() => NumberOfDaysLeft); }
      set { SetValue(() => NumberOfDaysLeft, value); }
    }

    public string ProductName
    {
      get { return GetValue(() => ProductName); }
      set { SetValue(() => ProductName, value); }
    }

    public string ManufactuerName
    {
      get { return GetValue(() => ManufactuerName); }
      set { SetValue(() => ManufactuerName, value); }
    }

    /// <summary>
    /// SetExpirePageTexts reads the new value right away, so assigning null throws a
    /// NullReferenceException there.
    /// </summary>
    public LicenseInfo LicenseInfo
    {
      get { return GetValue(() => LicenseInfo); }
      set
      {
        SetValue(() => LicenseInfo, value);
        SetExpirePageTexts();
      }
    }

    /// <summary>
    /// Page currently shown; the page view models switch it between ExpirePage and
    /// EnterLicensePage.
    /// </summary>
    public FrameworkElement CurrentPage
    {
      get { return GetValue(() => CurrentPage); }
      set { SetValue(() => CurrentPage, value); }
    }

    /// <summary>
    /// Set to true by Continue on the expire page or after a successful save; nothing in this class
    /// sets it to false.
    /// </summary>
    public bool? DialogResult
    {
      get { return GetValue(() => DialogResult); }
      set { SetValue(() => DialogResult, value); }
    }

    /// <summary>
    /// Created if missing and combined with LicenseFileName to form the path the typed key is
    /// written to.
    /// </summary>
    public string LicenseStoreBaseFolder { get; set; }

    public string LicenseFileName { get; set; }

    /// <summary>
    /// Compared with the decoded license's ProductId; a key issued for another product id is
    /// rejected as an invalid product.
    /// </summary>
    public byte ValidProductId { get; set; }

    public PrivateKeyDocument PrivateKeyDoc { get; set; }

    public ProductLicenseValidatorLocalizationStrings LocalizationStrings { get; set; }

    private ExpirePageViewModel _expirePageVM;
    private EnterLicensePageViewModel _enterLicensePageVM;

    private readonly Theme _theme;

    public ExpireDialogViewModel(ProductLicenseValidatorLocalizationStrings localizationStrings) : this(localizationStrings, Theme.Evnonex)
    { }
    /// <summary>
    /// LocalizationStrings is assigned before the page view models are created because their
    /// constructors copy button labels from it. _expirePageVM must exist before LicenseInfo is set,
    /// since SetExpirePageTexts writes into it.
    /// </summary>
    public ExpireDialogViewModel(ProductLicenseValidatorLocalizationStrings localizationStrings, Theme theme)
    {
      _theme = theme;
      LocalizationStrings = localizationStrings;

      //create expirepage and viewmodel
      ExpirePage = new ExpirePage();
      _expirePageVM = new ExpirePageViewModel(this);
      ExpirePage.DataContext = _expirePageVM;

      //create enterlicensepage and viewmodel
      EnterLicensePage = new EnterLicensePage();
      _enterLicensePageVM = new EnterLicensePageViewModel(this);
      EnterLicensePage.DataContext = _enterLicensePageVM;

      //show the ExpirePage first
      CurrentPage = ExpirePage;
    }

    /// <summary>
    /// UseShellExecute hands the URL to the operating system to open with its default handler.
    /// Exceptions from Start propagate to the calling command.
    /// </summary>
    public void OpenProductBuyUrl()
    {
      var sInfo = new ProcessStartInfo { UseShellExecute = true, FileName = ProductBuyUrl };
      var proc = new Process();

      proc.StartInfo = sInfo;
      proc.Start();
    }

    //validate license entered by user and if ok, save to file
    public bool ValidateAndSaveLicenseKey()
    {
      // The checks run in order and stop at the first failure, each showing its own message and
      // returning false: undecodable key, wrong product or invalid license, already expired, save
      // failure. Any exception during decoding, including one from a null PrivateKeyDoc, lands in
      // the first catch and is reported as an invalid key.
      string encLicense = _enterLicensePageVM.LicenseKeyTextBoxContent;
      string messageBoxCaption = LocalizationStrings.LicenseCheckMessageBoxCaption;
      LicenseInfo licInfo;
      LicenseReader dec;

      try
      {
        dec = new LicenseReader(this.PrivateKeyDoc.PrivateKey);
        licInfo = dec.DecodeLicenseInfo(encLicense);
      }
      catch (Exception)
      {
        MessageBox.Show(LocalizationStrings.MessageInvalidLicenseKey, messageBoxCaption, _theme);
        return false;
      }

      // Example: a key that decodes with ProductId 3 while ValidProductId is 5 is refused here
      // even if IsValid is true.
      if ((licInfo.ProductId != this.ValidProductId) || (!licInfo.IsValid))
      {
        MessageBox.Show(LocalizationStrings.MessageInvalidProduct, messageBoxCaption, _theme);
        return false;
      }

      // DateTime.Today is midnight of the current day, so a license expiring today is still
      // accepted.
      if (licInfo.ExpireDate < DateTime.Today)
      {
        MessageBox.Show(LocalizationStrings.MessageLicenseAlreadyExpired, messageBoxCaption, _theme);
        return false;
      }

      // Assigned before saving, so the expire page texts are updated even if writing the file
      // fails afterwards.
      LicenseInfo = licInfo;

      //license seems ok, save the license key to file in the licensestore
      try
      {
        // CreateDirectory does nothing when the folder already exists. The StreamWriter overwrites
        // any existing license file with the key text exactly as typed.
        Directory.CreateDirectory(this.LicenseStoreBaseFolder);
        using (var w = new StreamWriter(Path.Combine(LicenseStoreBaseFolder, LicenseFileName)))
        {
          w.Write(encLicense);
        }
      }
      catch (Exception)
      {
        MessageBox.Show(LocalizationStrings.MessageLicenseSaveError, messageBoxCaption, _theme);
        return false;
      }

      if (LicenseInfo.License == LicenseInfo.LicenseType.Trial)
      {
        MessageBox.Show(LocalizationStrings.MessageTrialLicenseAcceppted, messageBoxCaption, _theme);
        return true;
      }

      // ProductName is passed as {0} to the localized thank-you format string.
      string message = String.Format(LocalizationStrings.MessageThanksForRegistering, ProductName);
      MessageBox.Show(message, messageBoxCaption, _theme);
      return true;
    }

    /// <summary>
    /// The top text picks the trial or expiry description, each formatted with ProductName. The
    /// status line then takes the first match of: invalid, unlimited, not yet expired, or expired.
    /// Example: a valid license that is neither trial nor unlimited, with Expired false and
    /// NumberOfDaysLeft "12", gets ExpiryDaysLeft formatted with 12.
    /// </summary>
    private void SetExpirePageTexts()
    {
      if (LicenseInfo.License == LicenseInfo.LicenseType.Trial)
        _expirePageVM.ExpiryDescriptionTop = string.Format(LocalizationStrings.TrialDescription, ProductName);
      else
        _expirePageVM.ExpiryDescriptionTop = string.Format(LocalizationStrings.ExpiryDescription, ProductName);

      _expirePageVM.ExpireDialogDescription = LocalizationStrings.ExpireDialogDescription;

      // An invalid license is reported as invalid whatever its type or dates.
      if (!LicenseInfo.IsValid)
      {
        _expirePageVM.ExpiryMessage = LocalizationStrings.Invalid;
        return;
      }

      if (LicenseInfo.License == LicenseInfo.LicenseType.Unlimited)
      {
        _expirePageVM.ExpiryMessage = String.Format(LocalizationStrings.Unlimited, NumberOfDaysLeft);
        return;
      }

      if (!LicenseInfo.Expired)
      {
        _expirePageVM.ExpiryMessage = String.Format(LocalizationStrings.ExpiryDaysLeft, NumberOfDaysLeft);
        return;
      }

      _expirePageVM.ExpiryMessage = LocalizationStrings.Expired;
    }
  }
}
