/*
 * Creates and binds the main dialog's view model, closes the dialog when the view model asks, and
 * requests closing at once when the license is invalid or expired.
 */
using System.Security.Principal;
using System.Windows;
using Microsoft.Win32;
using Evnonex.Base.MVVM;
using Evnonex.License.Activation;
using Evnonex.WiX.PatchCreator.Controls;


namespace Evnonex.WiX.PatchCreator
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Evnonex.Base.UI.ThemedDialog
    {
        public MainWindow()
        {
            InitializeComponent();

            MainWindowViewModel viewModel = new MainWindowViewModel();
            this.DataContext = viewModel;
            // This handler is attached before the license check below because RequestClose raises
            // this event without a null check.
            viewModel.RequestCloseWindow += new MainWindowViewModel.RequestCloseWindowDelegate(() => { this.Close(); });

            if (Configuration.Instance.LicenseInfo.IsInvalidOrExpired)
                viewModel.RequestClose();                
        }
    }
}
