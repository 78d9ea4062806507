/*
 * Code-behind for the themed dialog window that hosts the license pages; both constructors center
 * it on screen before building the XAML, and one also passes a theme to the base.
 */
namespace Evnonex.License.Activation
{
  using System.Windows;
  using Base.UI;


  /// <summary>
  /// Interaction logic for ExpireDialog.xaml
  /// </summary>
  public partial class ExpireDialog : ThemedDialog
  {
    public ExpireDialog()
    {
      this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
      InitializeComponent();
    }

    public ExpireDialog(Theme theme)
      : base(theme)
    {
      this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
      InitializeComponent();
    }
  }
}
