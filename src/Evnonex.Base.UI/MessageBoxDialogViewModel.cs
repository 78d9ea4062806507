using System.Windows;
using Evnonex.Base.MVVM;
using System.Windows.Input;

namespace Evnonex.Base.UI
{
    /// <summary>
    /// Bound by MessageBoxDialog; Result stays None until a button command runs, which lets the
    /// caller tell a button click from a plain close.
    /// </summary>
    internal class MessageBoxDialogViewModel : ViewModelBase
    {
        /// <summary>
        /// Gets or sets the result of that dialog.
        /// </summary>
        public DialogResult Result
        {
            // Stored through the base class by property name; each set raises change notification
            // for bindings.
            get { return GetValue(() => Result); }
            set { SetValue(() => Result, value); }
        }

        /// <summary>
        /// Gets or sets the Visibility of the OK button.
        /// </summary>
        public Visibility ShowOkButton
        {
            get { return GetValue(() => ShowOkButton); }
            set { SetValue(() => ShowOkButton, value); }
        }

        /// <summary>
        /// Gets or sets the Visibility of the Cancel button.
        /// </summary>
        public Visibility ShowCancelButton
        {
            get { return GetValue(() => ShowCancelButton); }
            set { SetValue(() => ShowCancelButton, value); }
        }

        /// <summary>
        /// Gets or sets the Visibility of the Abort button.
        /// </summary>
        public Visibility ShowAbortButton
        {
            get { return GetValue(() => ShowAbortButton); }
            set { SetValue(() => ShowAbortButton, value); }
        }

        /// <summary>
        /// Gets or sets the Visibility of the Retry button.
        /// </summary>
        public Visibility ShowRetryButton
        {
            get { return GetValue(() => ShowRetryButton); }
            set { SetValue(() => ShowRetryButton, value); }
        }

        /// <summary>
        /// Gets or sets the Visibility of the Ignore button.
        /// </summary>
        public Visibility ShowIgnoreButton
        {
            get { return GetValue(() => ShowIgnoreButton); }
            set { SetValue(() => ShowIgnoreButton, value); }
        }

        /// <summary>
        /// Gets or sets the Visibility of the Yes button.
        /// </summary>
        public Visibility ShowYesButton
        {
            get { return GetValue(() => ShowYesButton); }
            set { SetValue(() => ShowYesButton, value); }
        }

        /// <summary>
        /// Gets or sets the Visibility of the No button.
        /// </summary>
        public Visibility ShowNoButton
        {
            get { return GetValue(() => ShowNoButton); }
            set { SetValue(() => ShowNoButton, value); }
        }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        public string Caption
        {
            get { return GetValue(() => Caption); }
            set { SetValue(() => Caption, value); }
        }

        /// <summary>
        /// Gets or sets the displayed message text.
        /// </summary>
        public string Text
        {
            get { return GetValue(() => Text); }
            set { SetValue(() => Text, value); }
        }

        /// <summary>
        /// Gets or sets the dialog result.
        /// </summary>
        public bool? ShowDialogResult
        {
            // Set to true when a button is clicked; the window is expected to bind to it and close
            // itself.
            get { return GetValue(() => ShowDialogResult); }
            set { SetValue(() => ShowDialogResult, value); }
        }

        /// <summary>
        /// Gets or sets the localized string for the OK button.
        /// </summary>
        public string LocOk
        {
            get { return GetValue(() => LocOk); }
            set { SetValue(() => LocOk, value); }
        }

        /// <summary>
        /// Gets or sets the localized string for the Cancel button.
        /// </summary>
        public string LocCancel
        {
            get { return GetValue(() => LocCancel); }
            set { SetValue(() => LocCancel, value); }
        }

        /// <summary>
        /// Gets or sets the localized string for the Abort button.
        /// </summary>
        public string LocAbort
        {
            get { return GetValue(() => LocAbort); }
            set { SetValue(() => LocAbort, value); }
        }

        /// <summary>
        /// Gets or sets the localized string for the Retry button.
        /// </summary>
        public string LocRetry
        {
            get { return GetValue(() => LocRetry); }
            set { SetValue(() => LocRetry, value); }
        }

        /// <summary>
        /// Gets or sets the localized string for the Ignore button.
        /// </summary>
        public string LocIgnore
        {
            get { return GetValue(() => LocIgnore); }
            set { SetValue(() => LocIgnore, value); }
        }

        /// <summary>
        /// Gets or sets the localized string for the Yes button.
        /// </summary>
        public string LocYes
        {
            get { return GetValue(() => LocYes); }
            set { SetValue(() => LocYes, value); }
        }

        /// <summary>
        /// Gets or sets the localized string for the No button.
        /// </summary>
        public string LocNo
        {
            get { return GetValue(() => LocNo); }
            set { SetValue(() => LocNo, value); }
        }

        /// <summary>
        /// Gets the command to click the OK button.
        /// </summary>
        public ICommand OkClickCommand
        {
            get
            {
                // A new command object is returned on every read; they all carry no state, so
                // repeated reads act the same.
                return new RelayCommand((cmd) =>
                {
                    SetResultAndClose(DialogResult.OK);
                });
            }
        }

        /// <summary>
        /// Gets the command to click the Cancel button.
        /// </summary>
        public ICommand CancelClickCommand
        {
            get
            {
                return new RelayCommand((cmd) =>
                {
                    SetResultAndClose(DialogResult.Cancel);
                });
            }
        }

        /// <summary>
        /// Gets the command to click the Abort button.
        /// </summary>
        public ICommand AbortClickCommand
        {
            get
            {
                return new RelayCommand((cmd) =>
                {
                    SetResultAndClose(DialogResult.Abort);
                });
            }
        }

        /// <summary>
        /// Gets the command to click the Retry button.
        /// </summary>
        public ICommand RetryClickCommand
        {
            get
            {
                return new RelayCommand((cmd) =>
                {
                    SetResultAndClose(DialogResult.Retry);
                });
            }
        }

        /// <summary>
        /// Gets the command to click the Ignore button.
        /// </summary>
        public ICommand IgnoreClickCommand
        {
            get
            {
                return new RelayCommand((cmd) =>
                {
                    // Ingore is the enum's own spelling of the Ignore result.
                    SetResultAndClose(DialogResult.Ingore);
                });
            }
        }

        /// <summary>
        /// Gets the command to click the Yes button.
        /// </summary>
        public ICommand YesClickCommand
        {
            get
            {
                return new RelayCommand((cmd) =>
                {
                    SetResultAndClose(DialogResult.Yes);
                });
            }
        }

        /// <summary>
        /// Gets the command to click the No button.
        /// </summary>
        public ICommand NoClickCommand
        {
            get
            {
                return new RelayCommand((cmd) =>
                {
                    SetResultAndClose(DialogResult.No);
                });
            }
        }

        /// <summary>
        /// Sets the result of the dialog.
        /// </summary>
        /// <param name="result">Result of the dialog.</param>
        private void SetResultAndClose(DialogResult result)
        {
            // Result is set before ShowDialogResult, because setting ShowDialogResult may close
            // the window, and the caller reads Result as soon as ShowDialog returns.
            this.Result = result;
            this.ShowDialogResult = true;
        }
    }
}
