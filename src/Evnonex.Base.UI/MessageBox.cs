using System;
using System.Linq;
using System.Windows;

namespace Evnonex.Base.UI
{
    /// <summary>
    /// Custom message box that can be localized through string resources.
    /// </summary>
    public class MessageBox
    {
        /// <summary>
        /// Shows a message.
        /// </summary>
        /// <param name="text">Displayed text.</param>
        public static DialogResult Show(string text)
        {
            // Empty caption, OK button only and the Evnonex theme are the defaults used by every
            // short overload.
            return Show(text, "", MessageBoxButtons.OK, Theme.Evnonex);
        }

        /// <summary>
        /// Shows a message.
        /// </summary>
        /// <param name="text">Displayed text.</param>
        /// <param name="caption">Caption of the message box.</param>
        public static DialogResult Show(string text, string caption)
        {
            return Show(text, caption, MessageBoxButtons.OK, Theme.Evnonex);
        }

        /// <summary>
        /// Shows a message.
        /// </summary>
        /// <param name="text">Displayed text.</param>
        /// <param name="caption">Caption of the message box.</param>
        /// <param name="buttons">Buttons to display.</param>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return Show(text, caption, buttons, Theme.Evnonex);
        }

        /// <summary>
        /// Shows a message.
        /// </summary>
        /// <param name="text">Displayed text.</param>
        /// <param name="theme">Theme to apply.</param>
        public static DialogResult Show(string text, Theme theme)
        {
            return Show(text, "", MessageBoxButtons.OK, theme);
        }

        /// <summary>
        /// Shows a message.
        /// </summary>
        /// <param name="text">Displayed text.</param>
        /// <param name="caption">Caption of the message box.</param>
        /// <param name="theme">Theme to apply.</param>
        public static DialogResult Show(string text, string caption, Theme theme)
        {
            return Show(text, caption, MessageBoxButtons.OK, theme);
        }

        /// <summary>
        /// Shows a message.
        /// </summary>
        /// <param name="text">Displayed text.</param>
        /// <param name="caption">Caption of the message box.</param>
        /// <param name="buttons">Buttons to display.</param>
        /// <param name="theme">Theme to apply.</param>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, Theme theme)
        {
            // Button labels are read from the string resource file on every call, so a resource
            // change is picked up without restarting.
            return Show(text, caption, buttons, theme, InitializeLocalizationStrings());
        }

        /// <summary>
        /// Shows a message.
        /// </summary>
        /// <param name="text">Displayed text.</param>
        /// <param name="localizationStrings">Custom strings to localize the message box.</param>
        public static DialogResult Show(string text, LocalizationStrings localizationStrings)
        {
            // Custom strings replace all seven labels, so every property of the object should be
            // set, even for buttons that stay hidden.
            return Show(text, "", MessageBoxButtons.OK, Theme.Evnonex, localizationStrings);
        }

        /// <summary>
        /// Shows a message.
        /// </summary>
        /// <param name="text">Displayed text.</param>
        /// <param name="caption">Caption of the message box.</param>
        /// <param name="localizationStrings">Custom strings to localize the message box.</param>
        public static DialogResult Show(string text, string caption, LocalizationStrings localizationStrings)
        {
            return Show(text, caption, MessageBoxButtons.OK, Theme.Evnonex, localizationStrings);
        }

        /// <summary>
        /// Shows a message.
        /// </summary>
        /// <param name="text">Displayed text.</param>
        /// <param name="caption">Caption of the message box.</param>
        /// <param name="buttons">Buttons to display.</param>
        /// <param name="localizationStrings">Custom strings to localize the message box.</param>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, LocalizationStrings localizationStrings)
        {
            return Show(text, caption, buttons, Theme.Evnonex, localizationStrings);
        }

        /// <summary>
        /// Shows a message.
        /// </summary>
        /// <param name="text">Displayed text.</param>
        /// <param name="theme">Theme to apply.</param>
        /// <param name="localizationStrings">Custom strings to localize the message box.</param>
        public static DialogResult Show(string text, Theme theme, LocalizationStrings localizationStrings)
        {
            return Show(text, "", MessageBoxButtons.OK, theme, localizationStrings);
        }

        /// <summary>
        /// Shows a message.
        /// </summary>
        /// <param name="text">Displayed text.</param>
        /// <param name="caption">Caption of the message box.</param>
        /// <param name="theme">Theme to apply.</param>
        /// <param name="localizationStrings">Custom strings to localize the message box.</param>
        public static DialogResult Show(string text, string caption, Theme theme, LocalizationStrings localizationStrings)
        {
            return Show(text, caption, MessageBoxButtons.OK, theme, localizationStrings);
        }

        /// <summary>
        /// Shows a message.
        /// </summary>
        /// <param name="text">Displayed text.</param>
        /// <param name="caption">Caption of the message box.</param>
        /// <param name="buttons">Buttons to display.</param>
        /// <param name="theme">Theme to apply.</param>
        /// <param name="localizationStrings">Custom strings to localize the message box.</param>
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, Theme theme, LocalizationStrings localizationStrings)
        {
            // The theme is applied in the dialog constructor, before the view model and bindings
            // exist.
            var dialog = new MessageBoxDialog(theme);
            MessageBoxDialogViewModel viewModel = new MessageBoxDialogViewModel();
            viewModel.Caption = caption;
            viewModel.Text = text;
            viewModel.LocOk = localizationStrings.Ok;
            viewModel.LocCancel = localizationStrings.Cancel;
            viewModel.LocAbort = localizationStrings.Abort;
            viewModel.LocRetry = localizationStrings.Retry;
            viewModel.LocIgnore = localizationStrings.Ignore;
            viewModel.LocYes = localizationStrings.Yes;
            viewModel.LocNo = localizationStrings.No;
            // Setting the data context here lets the bindings read the labels set just above
            // before the window is shown.
            dialog.DataContext = viewModel;

            // Every button starts collapsed so that each branch below only has to switch on the
            // buttons of its own set.
            viewModel.ShowOkButton = Visibility.Collapsed;
            viewModel.ShowCancelButton = Visibility.Collapsed;
            viewModel.ShowAbortButton = Visibility.Collapsed;
            viewModel.ShowRetryButton = Visibility.Collapsed;
            viewModel.ShowIgnoreButton = Visibility.Collapsed;
            viewModel.ShowYesButton = Visibility.Collapsed;
            viewModel.ShowNoButton = Visibility.Collapsed;

            if (buttons == MessageBoxButtons.OK)
            {
                viewModel.ShowOkButton = Visibility.Visible;
            }
            else if (buttons == MessageBoxButtons.OKCancel)
            {
                viewModel.ShowOkButton = Visibility.Visible;
                viewModel.ShowCancelButton = Visibility.Visible;
            }
            else if (buttons == MessageBoxButtons.AbortRetryIgnore)
            {
                viewModel.ShowAbortButton = Visibility.Visible;
                viewModel.ShowRetryButton = Visibility.Visible;
                viewModel.ShowIgnoreButton = Visibility.Visible;
            }
            else if (buttons == MessageBoxButtons.YesNoCancel)
            {
                viewModel.ShowYesButton = Visibility.Visible;
                viewModel.ShowNoButton = Visibility.Visible;
                viewModel.ShowCancelButton = Visibility.Visible;
            }
            else if (buttons == MessageBoxButtons.YesNo)
            {
                viewModel.ShowYesButton = Visibility.Visible;
                viewModel.ShowNoButton = Visibility.Visible;
            }
            else if (buttons == MessageBoxButtons.RetryCancel)
            {
                viewModel.ShowRetryButton = Visibility.Visible;
                viewModel.ShowCancelButton = Visibility.Visible;
            }
            else
            {
                viewModel.ShowOkButton = Visibility.Visible;
            }

            // Blocks until the window closes; the clicked button is read from the view model, not
            // from the window's return value.
            dialog.ShowDialog();

            DialogResult dialogResult = viewModel.Result;
            // None means no button was clicked, for example the window was closed from its title
            // bar. The result then falls back to the least committing choice of the set: OK,
            // Ignore, No, or Cancel for OKCancel, YesNoCancel, RetryCancel and any other value.
            if (dialogResult == DialogResult.None)
            {
                if (buttons == MessageBoxButtons.OK)
                {
                    dialogResult = DialogResult.OK;
                }
                else if (buttons == MessageBoxButtons.AbortRetryIgnore)
                {
                    // Ingore is the enum's own spelling of the Ignore result.
                    dialogResult = DialogResult.Ingore;
                }
                else if (buttons == MessageBoxButtons.YesNo)
                {
                    dialogResult = DialogResult.No;
                }
                else
                {
                    dialogResult = DialogResult.Cancel;
                }
            }
            return dialogResult;
        }

        /// <summary>
        /// Gets the localization strings from the resource file.
        /// </summary>
        private static LocalizationStrings InitializeLocalizationStrings()
        {
            var resources = new ResourceDictionary();
            // Pack URI into this library's own assembly, so the strings load whichever application
            // hosts the dialog.
            resources.Source = new Uri("pack://application:,,,/Evnonex.Base.UI;component/Resources/StringResources.xaml");
            // Each key must exist in the resource file and hold a string; a missing key yields
            // null and a non-string value makes the cast throw.
            return new LocalizationStrings((string)resources["loc_Ok"], (string)resources["loc_Cancel"], (string)resources["loc_Abort"], (string)resources["loc_Retry"],
                (string)resources["loc_Ignore"], (string)resources["loc_Yes"], (string)resources["loc_No"]);
        }

        /// <summary>
        /// Custom strings to localize the message box.
        /// </summary>
        public class LocalizationStrings
        {
            /// <summary>
            /// Gets or sets the 'OK' string.
            /// </summary>
            public string Ok { get; set; }

            /// <summary>
            /// Gets or sets the 'Cancel' string.
            /// </summary>
            public string Cancel { get; set; }

            /// <summary>
            /// Gets or sets the 'Abort' string.
            /// </summary>
            public string Abort { get; set; }

            /// <summary>
            /// Gets or sets the 'Retry' string.
            /// </summary>
            public string Retry { get; set; }

            /// <summary>
            /// Gets or sets the 'Ignore' string.
            /// </summary>
            public string Ignore { get; set; }

            /// <summary>
            /// Gets or sets the 'Yes' string.
            /// </summary>
            public string Yes { get; set; }

            /// <summary>
            /// Gets or sets the 'No' string.
            /// </summary>
            public string No { get; set; }

            /// <summary>
            /// Initializes a new instance of the <see cref="Evnonex.Base.UI.MessageBox.LocalizationStrings"/> class.
            /// </summary>
            /// <param name="ok">The 'OK' string.</param>
            /// <param name="cancel">The 'Cancel' string.</param>
            /// <param name="abort">The 'Abort' string.</param>
            /// <param name="retry">The 'Retry' string.</param>
            /// <param name="ignore">The 'Ignore' string.</param>
            /// <param name="yes">The 'Yes' string.</param>
            /// <param name="no">The 'No' string.</param>
            public LocalizationStrings(string ok, string cancel, string abort, string retry, string ignore, string yes, string no)
            {
                this.Ok = ok;
                this.Cancel = cancel;
                this.Abort = abort;
                this.Retry = retry;
                this.Ignore = ignore;
                this.Yes = yes;
                this.No = no;
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="Evnonex.Base.UI.MessageBox.LocalizationStrings"/> class with default strings.
            /// </summary>
            public LocalizationStrings()
            {
                // Loads the resource strings, so callers can start from the defaults and overwrite
                // only the labels they want to change.
                var defaultValues = InitializeLocalizationStrings();
                this.Ok = defaultValues.Ok;
                this.Cancel = defaultValues.Cancel;
                this.Abort = defaultValues.Abort;
                this.Retry = defaultValues.Retry;
                this.Ignore = defaultValues.Ignore;
                this.Yes = defaultValues.Yes;
                this.No = defaultValues.No;
            }
        }
    }
}
