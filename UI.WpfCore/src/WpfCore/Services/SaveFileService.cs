/*
 * Wraps a WPF SaveFileDialog for ISaveFileService callers and checks that the chosen file is not
 * locked. The dialog is created lazily on the dispatcher thread the first time any property or
 * ShowDialog reads Prompt, and every property forwards to it. ShowDialog shows the dialog on the
 * dispatcher, blocking a background caller until it closes. If the chosen file is locked, it asks
 * through the message box service whether to cancel or pick again.
 */
namespace UI.WpfCore.Services
{
    using System.Composition;
    using System.Threading;
    using System.Windows;

    using Microsoft.Win32;

    using UI.BusinessLogic;
    using UI.Injection;
    using UI.Injection.Services.Interfaces;
    using UI.Interfaces;
    using UI.Localization;

    /// <inheritdoc />
    [Export(typeof(ISaveFileService))]
    public class SaveFileService : ISaveFileService
    {
        #region Dialog members

        /// <summary>
        /// Null until first read through Prompt; other members reach the dialog only through that
        /// property.
        /// </summary>
        private SaveFileDialog _prompt;

        /// <summary>
        /// Resolved from the container when the service is constructed, so the container must
        /// already hold an IDispatcher by then.
        /// </summary>
        private IDispatcher _dispatcherHelper = IoC.Current.Container.GetInstance<IDispatcher>();

        #endregion

        #region IDialogService members

        /// <summary>
        /// Static, so all instances share one owner. Null shows the dialog without an owner.
        /// </summary>
        public static Window ParentWindow { get; set; }

        private SaveFileDialog Prompt
        {
            get
            {
                // Creation is marshalled to the dispatcher, so the dialog belongs to the UI thread
                // even when a worker first touches it.
                if (this._prompt == null)
                    this._dispatcherHelper.Invoke(() =>
                                                  {
                                                      this._prompt = new SaveFileDialog();
                                                  });
                return this._prompt;
            }
        }

        /// <inheritdoc />
        public bool? ShowDialog()
        {
            if (!string.IsNullOrEmpty(this.Filter))
                this.Prompt.Filter = this.Filter;
            if (!string.IsNullOrEmpty(this.InitialDirectory))
                this.Prompt.InitialDirectory = this.InitialDirectory;
            this.Prompt.OverwritePrompt = this.OverwritePrompt;

            bool? res = default;

            // Same pattern as the message box service: call directly on the dispatcher thread,
            // otherwise queue and wait on the event. Waiting on the UI thread itself would never
            // let the queued work run.
            if (this._dispatcherHelper.CheckAccess())
                res = ParentWindow != null ? this.Prompt.ShowDialog(ParentWindow) : this.Prompt.ShowDialog();
            else
            {
                var allDone = new ManualResetEvent(false);
                this._dispatcherHelper.BeginInvoke(() =>
                {
                    res = ParentWindow != null ? this.Prompt.ShowDialog(ParentWindow) : this.Prompt.ShowDialog();
                    allDone.Set();
                });
                allDone.WaitOne();
            }

            // Checks the file name the dialog holds after it has closed.
            if (this.Prompt.FileName.IsFileLocked())
            {
                var msgOptions = new GarsaliaMessageBox
                                 {
                                     Title = string.Format(Strings.Unable_to_Save___0__, this.Prompt.FileName),
                                     Message = Strings.The_file_is_read_only_or_locked,
                                     IconResource = "ExclamationIconForDialog",
                                     RightButton = Interfaces.Dialogs.DialogButton.Cancel,
                                     RightButtonShortcut = 'C',
                                     MiddleButton = Interfaces.Dialogs.DialogButton.SaveAs,
                                     MiddleButtonShortcut = 'S',
                                     DefaultButton = Interfaces.Dialogs.DialogButton.Cancel,
                                     Location = GarsaliaMessageBox.StartupLocation.CenterOwner
                                 };

                // Resolved from the container at call time. The box offers Cancel and Save As,
                // with Cancel as the default.
                var result = IoC.Current.Container.GetInstance<IGarsaliaMessageBoxService>().ShowCustom(msgOptions);

                switch (result)
                {
                    case Interfaces.Dialogs.DialogButton.Cancel:
                        return false;
                    // Save As reopens this same dialog by recursion, so the user loops until
                    // choosing an unlocked file or cancelling. A null result from the reopened
                    // dialog becomes false.
                    case Interfaces.Dialogs.DialogButton.SaveAs:
                        return this.ShowDialog().GetValueOrDefault();
                }
            }

            // Reached when the file is not locked, or when the box returns a button other than
            // Cancel or SaveAs. In both cases the first dialog's result is returned.
            return res;
        }

        /// <inheritdoc />
        public string FileName
        {
            get => this.Prompt.FileName;
            set => this.Prompt.FileName = value;
        }

        /// <inheritdoc />
        public string Filter
        {
            get => this.Prompt.Filter;
            set => this.Prompt.Filter = value;
        }

        /// <inheritdoc />
        public int FilterIndex
        {
            get => this.Prompt.FilterIndex;
            set => this.Prompt.FilterIndex = value;
        }

        /// <inheritdoc />
        public string InitialDirectory
        {
            get => this.Prompt.InitialDirectory;
            set => this.Prompt.InitialDirectory = value;
        }

        /// <inheritdoc />
        public bool OverwritePrompt
        {
            get => this.Prompt.OverwritePrompt;
            set => this.Prompt.OverwritePrompt = value;
        }

        /// <inheritdoc />
        public string DefaultExt
        {
            get => this.Prompt.DefaultExt;
            set => this.Prompt.DefaultExt = value;
        }

        /// <inheritdoc />
        public string PromptTitle
        {
            get => this.Prompt.Title;
            set => this.Prompt.Title = value;
        }
        
        /// <summary>
        /// Adds file extension when it is missing
        /// </summary>
        public bool AddExtension
        {
            get => this.Prompt.AddExtension;
            set => this.Prompt.AddExtension = value;
        }

        #endregion
    }
}
