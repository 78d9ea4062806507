/*
 * View model for the expire page, the first page the dialog shows. It exposes three texts that the
 * parent dialog view model writes whenever its LicenseInfo is set, plus button labels copied once
 * from the parent's localization strings. Its commands only delegate to the parent: Enter License
 * switches to the license-entry page, and Buy Now opens the shop URL. Continue closes the dialog
 * with a true result without checking the license.
 */
using System.Windows.Input;
using Evnonex.Base.MVVM;

namespace Evnonex.License.Activation
{
  public class ExpirePageViewModel : ViewModelBase
  {
    /// <summary>
    /// Filled by ExpireDialogViewModel.SetExpirePageTexts; stays null until LicenseInfo is first
    /// set there.
    /// </summary>
    public string ExpiryDescriptionTop
    {
      get { return GetValue(() => ExpiryDescriptionTop); }
      set { SetValue(() => ExpiryDescriptionTop, value); }
    }

    public string ExpireDialogDescription
    {
      get { return GetValue(() => ExpireDialogDescription); }
      set { SetValue(() => ExpireDialogDescription, value); }
    }

    public string ExpiryMessage
    {
      get { return GetValue(() => ExpiryMessage); }
      set { SetValue(() => ExpiryMessage, value); }
    }

    public string loc_EnterLicense { get { return GetValue(() => loc_EnterLicense); } set { SetValue(() => loc_EnterLicense, value); } }
    public string loc_BuyNow { get { return GetValue(() => loc_BuyNow); } set { SetValue(() => loc_BuyNow, value); } }
    public string loc_Continue { get { return GetValue(() => loc_Continue); } set { SetValue(() => loc_Continue, value); } }

    //ExpireDialogViewModel that links the ExpirePage and the EnterLicensePage together
    private ExpireDialogViewModel _expireDlgVm;

    /// <summary>
    /// Created by ExpireDialogViewModel's constructor after it assigns LocalizationStrings, so the
    /// labels read here are already available.
    /// </summary>
    public ExpirePageViewModel(ExpireDialogViewModel expireDialogViewModel)
    {
      _expireDlgVm = expireDialogViewModel;

      loc_EnterLicense = _expireDlgVm.LocalizationStrings.EnterLicense;
      loc_BuyNow = _expireDlgVm.LocalizationStrings.BuyNow;
      loc_Continue = _expireDlgVm.LocalizationStrings.Continue;
    }

    public ICommand EnterLicenseButtonClickCommand
    {
      get { return new RelayCommand(cmd => { _expireDlgVm.CurrentPage = _expireDlgVm.EnterLicensePage; }); }
    }

    public ICommand BuyNowButtonClickCommand
    {
      get { return new RelayCommand(cmd => { _expireDlgVm.OpenProductBuyUrl(); }); }
    }

    public ICommand ContinueButtonClickCommand
    {
      // Sets the result without any license check, so closing through Continue always reports
      // true.
      get { return new RelayCommand(cmd => { _expireDlgVm.DialogResult = true; }); }
    }
  }
}
