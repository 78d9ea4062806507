/*
 * Supplies the code-behind for the license-entry user control and a holder for every text the
 * license dialogs show. The holder can be built empty or from explicit strings. Either constructor
 * then runs InitializeStrings, which fills each blank property from a XAML resource dictionary
 * embedded in this assembly. Before loading that dictionary, it makes sure a WPF Application
 * exists. Values set through an object initializer are applied after this fill-in pass, so they
 * replace the resource defaults. An empty value set that way stays empty.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evnonex.License.Activation
{
  /// <summary>
  /// Interaction logic for EnterLicensePage.xaml
  /// </summary>
  public partial class EnterLicensePage : UserControl
  {
    /// <summary>
    /// InitializeComponent builds the visual tree from the XAML; the DataContext is assigned
    /// afterwards by ExpireDialogViewModel, which pairs this control with an
    /// EnterLicensePageViewModel.
    /// </summary>
    public EnterLicensePage()
    {
      InitializeComponent();
    }
  }

  /// <summary>
  /// Localization strings for ProductLicenseValidator.
  /// Strings left blank are filled from resource dictionary.
  /// </summary>
  public class ProductLicenseValidatorLocalizationStrings
  {
    /// <summary>
    /// Read by ExpirePageViewModel as the label of its enter-license button.
    /// </summary>
    public string EnterLicense { get; set; }

    /// <summary>
    /// Read by ExpirePageViewModel as the label of its continue button.
    /// </summary>
    public string Continue { get; set; }

    /// <summary>Optional.</summary>
    public string Trial { get; set; }
    /// <summary>Optional.</summary>
    public string TrialDescription { get; set; }
    /// <summary>Optional.</summary>
    public string Expiry { get; set; }
    /// <summary>Optional.</summary>
    public string ExpiryDescription { get; set; }
    /// <summary>Optional.</summary>
    public string ExpireDialogDescription { get; set; }
    /// <summary>Optional.</summary>
    public string ExpiryDaysLeft { get; set; }
    /// <summary>Optional.</summary>
    public string Expired { get; set; }
    /// <summary>Optional.</summary>
    public string Invalid { get; set; }
    /// <summary>Optional.</summary>
    public string Unlimited { get; set; }

    /// <summary>
    /// Although not marked optional, these four are also filled from the resources when blank;
    /// BuyNow is read by both page view models, the other three only by EnterLicensePageViewModel.
    /// </summary>
    public string BuyNow { get; set; }
    public string ValidateLicense { get; set; }
    public string Cancel { get; set; }
    public string EnterLicenseText { get; set; }

    /// <summary>Optional.</summary>
    public string MessageInvalidLicenseKey { get; set; }
    /// <summary>Optional.</summary>
    public string MessageInvalidProduct { get; set; }
    /// <summary>Optional.</summary>
    public string MessageLicenseAlreadyExpired { get; set; }
    /// <summary>Optional.</summary>
    public string MessageLicenseSaveError { get; set; }
    /// <summary>Optional.</summary>
    public string MessageTrialLicenseAcceppted { get; set; }
    /// <summary>Optional.</summary>
    public string MessageThanksForRegistering { get; set; }

    /// <summary>Optional.</summary>
    public string LicenseCheckMessageBoxCaption { get; set; }

    /// <summary>Optional.</summary>
    public string MessageBoxTrialErrorCaption { get; set; }
    /// <summary>Optional.</summary>
    public string MessageTrialLoadDocumentError { get; set; }

    /// <summary>
    /// Private, so a caller can supply it only through the explicit constructor; the parameterless
    /// path always ends with a freshly constructed default instance.
    /// </summary>
    private Base.UI.MessageBox.LocalizationStrings MessageBoxLocalizationStrings { get; set; }

    /// <summary>
    /// Every property starts null here, so InitializeStrings loads all of them from the resource
    /// dictionary.
    /// </summary>
    public ProductLicenseValidatorLocalizationStrings()
    {
      InitializeStrings();
    }

    /// <summary>
    /// Any argument passed as null or empty falls back to the resource text of the same name.
    /// MessageBoxTrialErrorCaption and MessageTrialLoadDocumentError have no parameter here, and
    /// InitializeStrings does not fill them either.
    /// </summary>
    public ProductLicenseValidatorLocalizationStrings(
      string enterLicense,
      string sContinue,
      string trial,
      string trialDescription,
      string expiry,
      string expiryDescription,
      string expireDialogDescription,
      string expiryDaysLeft,
      string expired,
      string invalid,
      string unlimited,
      string buyNow,
      string validateLicense,
      string cancel,
      string enterLicenseText,
      string messageInvalidlicenseKey,
      string messageInvalidProduct,
      string messageLicenseAlreadyExpired,
      string messageLicenseSaveError,
      string messageTrialLicenseAccepted,
      string messageThanksForRegistering,
      string licenseCheckMessageBoxCaption,
      Base.UI.MessageBox.LocalizationStrings messageBoxLocalizationStrings
      )
    {
      EnterLicense = enterLicense;
      Continue = sContinue;
      Trial = trial;
      TrialDescription = trialDescription;
      Expiry = expiry;
      ExpireDialogDescription = expireDialogDescription;
      ExpiryDescription = expiryDescription;
      ExpiryDaysLeft = expiryDaysLeft;
      Expired = expired;
      Invalid = invalid;
      Unlimited = unlimited;
      BuyNow = buyNow;
      ValidateLicense = validateLicense;
      Cancel = cancel;
      EnterLicenseText = enterLicenseText;
      MessageInvalidLicenseKey = messageInvalidlicenseKey;
      MessageInvalidProduct = messageInvalidProduct;
      MessageLicenseAlreadyExpired = messageLicenseAlreadyExpired;
      MessageLicenseSaveError = messageLicenseSaveError;
      MessageTrialLicenseAcceppted = messageTrialLicenseAccepted;
      MessageThanksForRegistering = messageThanksForRegistering;
      LicenseCheckMessageBoxCaption = licenseCheckMessageBoxCaption;
      MessageBoxLocalizationStrings = messageBoxLocalizationStrings;
      
      // Runs after the assignments so that only the arguments that arrived null or empty are
      // replaced.
      InitializeStrings();
    }

    /// <summary>
    /// Each property is overwritten only when null or empty, so a whitespace-only string counts as
    /// set and is kept. The cast to string expects every loc_ entry in the dictionary to be a
    /// string; any other type throws an InvalidCastException.
    /// </summary>
    private void InitializeStrings()
    {
      // Must come before the ResourceDictionary is created so that WPF application services are in
      // place when the component URI is loaded.
      EnsureApplicationExists();

      // The relative component path is resolved against the Evnonex.License.Activation assembly,
      // so the XAML must stay an embedded resource at this path.
      var uri = new System.Uri("/Evnonex.License.Activation;component/Resources/StringResources.xaml", System.UriKind.RelativeOrAbsolute);
      // Assigning Source loads and parses the XAML at once; a new dictionary is loaded on every
      // construction, with nothing cached between instances.
      var rd = new ResourceDictionary() { Source = uri };
      if (string.IsNullOrEmpty(EnterLicense)) EnterLicense = (string)rd["loc_EnterLicense"];

      if (string.IsNullOrEmpty(Continue)) Continue = (string)rd["loc_Continue"];

      if (string.IsNullOrEmpty(Trial)) Trial = (string)rd["loc_Trial"];
      if (string.IsNullOrEmpty(TrialDescription)) TrialDescription = (string)rd["loc_TrialDescription"];
      if (string.IsNullOrEmpty(Expiry)) Expiry = (string)rd["loc_Expiry"];
      if (string.IsNullOrEmpty(ExpiryDescription)) ExpiryDescription = (string)rd["loc_ExpiryDescription"];
      if (string.IsNullOrEmpty(ExpireDialogDescription)) ExpireDialogDescription = (string)rd["loc_ExpireDialogDescription"];
      if (string.IsNullOrEmpty(ExpiryDaysLeft)) ExpiryDaysLeft = (string)rd["loc_ExpiryDaysLeft"];
      if (string.IsNullOrEmpty(Expired)) Expired = (string)rd["loc_Expired"];
      if (string.IsNullOrEmpty(Invalid)) Invalid = (string)rd["loc_Invalid"];
      if (string.IsNullOrEmpty(Unlimited)) Unlimited = (string)rd["loc_Unlimited"];

      if (string.IsNullOrEmpty(BuyNow)) BuyNow = (string)rd["loc_BuyNow"];
      if (string.IsNullOrEmpty(ValidateLicense)) ValidateLicense = (string)rd["loc_ValidateLicense"];
      if (string.IsNullOrEmpty(Cancel)) Cancel = (string)rd["loc_Cancel"];
      if (string.IsNullOrEmpty(EnterLicenseText)) EnterLicenseText = (string)rd["loc_EnterLicenseText"];
      if (string.IsNullOrEmpty(MessageInvalidLicenseKey)) MessageInvalidLicenseKey = (string)rd["loc_MessageInvalidLicenseKey"];
      if (string.IsNullOrEmpty(MessageInvalidProduct)) MessageInvalidProduct = (string)rd["loc_MessageInvalidProduct"];
      if (string.IsNullOrEmpty(MessageLicenseAlreadyExpired)) MessageLicenseAlreadyExpired = (string)rd["loc_MessageLicenseAlreadyExpired"];
      if (string.IsNullOrEmpty(MessageLicenseSaveError)) MessageLicenseSaveError = (string)rd["loc_MessageLicenseSaveError"];
      if (string.IsNullOrEmpty(MessageTrialLicenseAcceppted)) MessageTrialLicenseAcceppted = (string)rd["loc_MessageTrialLicenseAcceppted"];
      if (string.IsNullOrEmpty(MessageThanksForRegistering)) MessageThanksForRegistering = (string)rd["loc_MessageThanksForRegistering"];
      if (string.IsNullOrEmpty(LicenseCheckMessageBoxCaption)) LicenseCheckMessageBoxCaption = (string)rd["loc_LicenseCheckMessageBoxCaption"];

      // A caller-supplied instance with a blank Ok text is not merged field by field but replaced
      // whole by the default instance.
      if (MessageBoxLocalizationStrings == null || string.IsNullOrEmpty(MessageBoxLocalizationStrings.Ok))
        MessageBoxLocalizationStrings = new Base.UI.MessageBox.LocalizationStrings();
    }

    /// <summary>
    /// Creates an Application only when the process has none yet, since WPF allows just one per
    /// AppDomain and constructing a second would throw.
    /// </summary>
    private void EnsureApplicationExists()
    {
      if (Application.Current == null)
      {
        // Constructing it registers the instance as Application.Current. OnExplicitShutdown keeps
        // that instance from shutting down when the last window, such as this dialog, closes.
        var app = new Application();
        app.ShutdownMode = ShutdownMode.OnExplicitShutdown;
      }
    }
  }
}
