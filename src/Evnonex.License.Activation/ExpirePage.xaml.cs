using System.Windows.Controls;

namespace Evnonex.License.Activation
{
  /// <summary>
  /// Interaction logic for ExpirePage.xaml
  /// </summary>
  public partial class ExpirePage : UserControl
  {
    /// <summary>
    /// Its DataContext is set by ExpireDialogViewModel.
    /// </summary>
    public ExpirePage()
    {
      InitializeComponent();
    }
  }
}
