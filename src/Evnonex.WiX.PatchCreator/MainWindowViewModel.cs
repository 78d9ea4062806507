/*
 * Supplies the main window's bindable state and menu commands, and checks the product license
 * during construction. The constructor first runs the license check, which stores its result in
 * Configuration.Instance.LicenseInfo. It then creates the PatchCreatorControl and binds it to the
 * shared PatchCreatorViewModel.Instance. The document commands forward to that view model. Closing
 * goes through RequestClose, which raises RequestCloseWindow only when the document view model
 * agrees.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

using Evnonex.Base.MVVM;
using Evnonex.License.Activation;
using Evnonex.WiX.PatchCreator.Controls;


namespace Evnonex.WiX.PatchCreator
{
    public class MainWindowViewModel : ViewModelBase
    {
        #region RequestCloseWindow event

        /// <summary>
        /// Raised by RequestClose without a null check, so a handler must be attached before
        /// RequestClose can run.
        /// </summary>
        public delegate void RequestCloseWindowDelegate();
        public event RequestCloseWindowDelegate RequestCloseWindow;

        #endregion


        #region Member

        /// <summary>
        /// Set once in the constructor from PatchCreatorViewModel.Instance; the document commands
        /// and RequestClose all go through it.
        /// </summary>
        private PatchCreatorViewModel _patchCreatorViewModel;

        #endregion

        #region Properties

        public FrameworkElement CurrentMainControl
        {
            // The constructor sets this to PatchCreatorControl, the only value this class assigns.
            get { return GetValue(() => CurrentMainControl); }
            set { SetValue(() => CurrentMainControl, value); }
        }

        public PatchCreatorControl PatchCreatorControl
        {
            get { return GetValue(() => PatchCreatorControl); }
            set { SetValue(() => PatchCreatorControl, value); }
        }
        #endregion


        #region Commands

        /// <summary>
        /// Each command getter builds a new RelayCommand on every read, and each lambda reads
        /// _patchCreatorViewModel only when it executes.
        /// </summary>
        public ICommand NewCommand
        {
            get { return new RelayCommand((cmd) => _patchCreatorViewModel.NewDocument(true)); }
        }
        public ICommand SaveCommand
        {
            get { return new RelayCommand((cmd) => _patchCreatorViewModel.SaveDocument()); }
        }
        public ICommand SaveAsCommand
        {
            get { return new RelayCommand((cmd) => _patchCreatorViewModel.SaveDocumentAs()); }
        }
        public ICommand ExitCommand
        {
            get { return new RelayCommand((cmd) => RequestClose()); }
        }
        public ICommand OpenCommand
        {
            get { return new RelayCommand((cmd) => _patchCreatorViewModel.OpenDocument()); }
        }
        public ICommand BuyNowCommand
        {
            get { return new RelayCommand((cmd) => OpenBuyUrl()); }
        }
        /// <summary>
        /// Passes true for showAlways, where the constructor passes false; either way the
        /// validator's result replaces Configuration.Instance.LicenseInfo.
        /// </summary>
        public ICommand ShowLicenseInfoCommand
        {
            get { return new RelayCommand((cmd) => GetActiveLicense(true)); }
        }
        public ICommand OpenUrlEvnonexCommand
        {
            get { return new RelayCommand((cmd) => OpenCompanyUrl()); }
        }
        public ICommand ShowEnvSettings
        {
            // Toggles the settings panel: Collapsed becomes Visible, and Visible or Hidden becomes
            // Collapsed.
            get { return new RelayCommand((cmd) => _patchCreatorViewModel.EnvSettingsVisibility = (_patchCreatorViewModel.EnvSettingsVisibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed) ); }
        }
        public ICommand ShwoDocumentationCommand
        {
            get { return new RelayCommand((cmd) => OpenDocumentation()); }
        }       
        
        #endregion


        #region Construction

        public MainWindowViewModel()
        {
            // Runs first, so LicenseInfo is already set when MainWindow checks it right after
            // construction.
            GetActiveLicense(false);

            // Init control(s)
            this.PatchCreatorControl = new PatchCreatorControl();        
            _patchCreatorViewModel = PatchCreatorViewModel.Instance;
            this.PatchCreatorControl.DataContext = _patchCreatorViewModel;
           
            // Init display
            this.CurrentMainControl = this.PatchCreatorControl;
        }

        #endregion


        #region Methods

        public void RequestClose()
        {
            // A false result from the document view model leaves the window open and raises no
            // event.
            if (_patchCreatorViewModel.RequestClose())
                RequestCloseWindow();
        }

        /// <summary>
        /// Reads the public key text from an embedded resource and builds a validator from
        /// Configuration.Instance values. It then calls GetActiveLicense with true as the first
        /// argument and showAlways as the second.
        /// </summary>
        private void GetActiveLicense(bool showAlways)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string resourceName = "Evnonex.WiX.PatchCreator.PatchCreator.l42pvk";

            // Read public key        
            String publicKey;
            // If the named resource is absent, GetManifestResourceStream returns null and the
            // StreamReader constructor throws ArgumentNullException.
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (StreamReader reader = new StreamReader(stream))
            {
                publicKey = reader.ReadToEnd();
            }
        
            // Check license
            ProductLicenseValidator validator = new ProductLicenseValidator(publicKey,
                                                Configuration.Instance.BaseRegistryPath,
                                                Configuration.Instance.BaseConfigurationDataFolder,
                                                "license.l42lic",
                                                Configuration.Instance.Product,
                                                Configuration.Instance.Manufacturer,
                                                Configuration.Instance.ProductBuyUrl,
                                                21,
                                                14,
                                                Configuration.Instance.LicenseApplicationId);

            // The result is always written to shared configuration.
            Configuration.Instance.LicenseInfo = validator.GetActiveLicense(true, showAlways);
        }

        private void OpenBuyUrl()
        {
            Process proc = new Process();
            // UseShellExecute lets the shell open the URL with its default handler; exceptions
            // from Start are not caught here, unlike in OpenDocumentation.
            proc.StartInfo.UseShellExecute = true;
            proc.StartInfo.FileName = Configuration.Instance.ProductBuyUrl;
            proc.Start();
        }

        private void OpenCompanyUrl()
        {
            Process proc = new Process();
            proc.StartInfo.UseShellExecute = true;
            proc.StartInfo.FileName = Configuration.Instance.ManufacturerUrl;
            proc.Start();
        }

        private void OpenDocumentation()
        {
            // Any exception from starting the documentation file, such as a missing file or no
            // associated program, is swallowed, so the command then does nothing.
            try
            {
                Process proc = new Process();
                proc.StartInfo.UseShellExecute = true;
                proc.StartInfo.FileName = Configuration.Instance.DocumentationFileName;
                proc.Start();
            }
            catch (Exception) { }
        }

        #endregion
    }
}
