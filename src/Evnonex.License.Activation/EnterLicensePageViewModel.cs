/*
 * View model behind the license-entry page. It holds the key the user types and four button texts,
 * copied once from the parent dialog view model's localization strings. Every button is forwarded
 * to that parent: Cancel switches back to the expire page, and Buy Now opens the shop URL. The
 * validate button asks the parent to decode, check and store the key, closing the dialog with a
 * true result only on success.
 */
using System.Windows.Input;
using Evnonex.Base.MVVM;

namespace Evnonex.License.Activation
{
  public class EnterLicensePageViewModel : ViewModelBase
  {
    private ExpireDialogViewModel _expireDlgVm;

    public string LicenseKeyTextBoxContent
    {
      get { return GetValue(() => LicenseKeyTextBoxContent); }
      set { SetValue(() => LicenseKeyTextBoxContent, value); }
    }

    public string loc_ValidateLicense { get { return GetValue(() => loc_ValidateLicense); } set { SetValue(() => loc_ValidateLicense, value); } }
    public string loc_BuyNow { get { return GetValue(() => loc_BuyNow); } set { SetValue(() => loc_BuyNow, value); } }
    public string loc_Cancel { get { return GetValue(() => loc_Cancel); } set { SetValue(() => loc_Cancel, value); } }
    public string loc_EnterLicenseText { get { return GetValue(() => loc_EnterLicenseText); } set { SetValue(() => loc_EnterLicenseText, value); } }

    /// <summary>
    /// The parent's LocalizationStrings must already be set because the labels are read here;
    /// ExpireDialogViewModel assigns it before creating this view model.
    /// </summary>
    public EnterLicensePageViewModel(ExpireDialogViewModel expireDialogViewModel)
    {
      _expireDlgVm = expireDialogViewModel;

      loc_ValidateLicense = _expireDlgVm.LocalizationStrings.ValidateLicense;
      loc_BuyNow = _expireDlgVm.LocalizationStrings.BuyNow;
      loc_Cancel = _expireDlgVm.LocalizationStrings.Cancel;
      loc_EnterLicenseText = _expireDlgVm.LocalizationStrings.EnterLicenseText;
    }


    public ICommand CancelButtonClickCommand
    {
      get { return new RelayCommand(cmd => { _expireDlgVm.CurrentPage = _expireDlgVm.ExpirePage; }); }
    }

    public ICommand BuyNowButtonClickCommand
    {
      get { return new RelayCommand(cmd => { _expireDlgVm.OpenProductBuyUrl(); }); }
    }

    public ICommand SaveLicenseButtonClickCommand
    {
      get
      {
        return new RelayCommand(cmd =>
        {
          // On failure the parent has already shown a message box and DialogResult is left
          // unchanged, so the page stays open for another attempt.
          bool success = _expireDlgVm.ValidateAndSaveLicenseKey();
          if (success) _expireDlgVm.DialogResult = true;
        });
      }
    }
  }
}
