using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Evnonex.Base.UI
{
    /// <summary>
    /// Interaction logic for MessageBoxDialog.xaml.
    /// </summary>
    public partial class MessageBoxDialog : ThemedDialog
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Evnonex.Base.UI.MessageBoxDialog"/> class with the Evnonex theme.
        /// </summary>
        public MessageBoxDialog()
        {
            // The accent brush is read from the theme resources merged by the base constructor, so
            // it must come before InitializeComponent. A theme without an accent makes this lookup
            // return null.
            this.GlowBrush = (SolidColorBrush)this.Resources["AccentColorBrush"];
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Evnonex.Base.UI.MessageBoxDialog"/> class with a given theme.
        /// </summary>
        /// <param name="theme">Theme to apply.</param>
        public MessageBoxDialog(Theme theme) : base(theme)
        {
            // Runs after base(theme) has merged the chosen theme, so the glow takes that theme's
            // accent colour.
            this.GlowBrush = (SolidColorBrush)this.Resources["AccentColorBrush"];
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
        }
    }
}
