using System.Windows;

namespace Evnonex.Base.UI
{
    /// <summary>
    /// Hands a view model's dialog result to its window: bound as DialogCloser.DialogResult on a
    /// window shown with ShowDialog, a value set by the view model closes the window with it.
    /// </summary>
    public static class DialogCloser
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached("DialogResult", typeof(bool?), typeof(DialogCloser), new PropertyMetadata(null, OnDialogResultChanged));

        public static bool? GetDialogResult(Window window)
        {
            return (bool?)window.GetValue(DialogResultProperty);
        }

        public static void SetDialogResult(Window window, bool? value)
        {
            window.SetValue(DialogResultProperty, value);
        }

        private static void OnDialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as Window;
            if (window != null && e.NewValue != null)
                window.DialogResult = (bool?)e.NewValue;
        }
    }
}
