/*
 * Binds the control to the shared PatchCreatorViewModel instance and sets its
 * EnvSettingsVisibility to Collapsed when the control is constructed.
 */
using Evnonex.Base.UI;
using System.Windows;

namespace Evnonex.WiX.PatchCreator.Controls
{

    /// <summary>
    /// Interaction logic for PatchCreator.xaml
    /// </summary>
    public partial class PatchCreatorControl
    {

        public PatchCreatorControl()
        {
            this.InitializeComponent();
            PatchCreatorViewModel vm = PatchCreatorViewModel.Instance;
            this.DataContext = vm;
            vm.EnvSettingsVisibility = Visibility.Collapsed;
        }
    }
}
