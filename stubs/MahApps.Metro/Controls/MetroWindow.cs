// Plain stand-in for MahApps.Metro (a WPF control library not served on NuGet here): the window
// class that ThemedDialog derives from, with the one member that the dialogs set.
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        /// <summary>
        /// Colours the window border.
        /// </summary>
        public Brush GlowBrush
        {
            get { return BorderBrush; }
            set
            {
                BorderBrush = value;
                BorderThickness = new Thickness(1);
            }
        }
    }
}
