/*
 * Wraps one WPF OpenFileDialog for IOpenFileService callers. The properties read and write that
 * dialog directly, and ShowDialog opens it over an owner window when one is available. The same
 * dialog is kept for the service's lifetime, so filter, title and the last chosen file names carry
 * over between calls.
 */
namespace UI.WpfCore.Services
{
    using System.Composition;
    using System.Windows;

    using Microsoft.Win32;

    using UI.BusinessLogic;
    using UI.Injection;
    using UI.Injection.Services.Interfaces;
    using UI.Interfaces;
    using UI.Interfaces.UI;
    using UI.Localization;

    [Export(typeof(IOpenFileService))]
    public class OpenFileService : IOpenFileService
    {
        #region Dialog members

        /// <summary>
        /// Created when the service is constructed, on the constructing thread, and reused by every
        /// ShowDialog call.
        /// </summary>
        private readonly OpenFileDialog ofd = new OpenFileDialog();

        #endregion

        #region IDialogService members

        public static IGarsaliaWindow DefaultWindow { get; set; }

        /// <summary>
        /// Typed as object. Only a value that is a WPF Window is used as the owner; anything else
        /// is ignored.
        /// </summary>
        public object ParentWindow { get; set; }

        /// <summary>
        /// Owner order is ParentWindow, then DefaultWindow, then none. The dialog's own result is
        /// returned: true when the user confirms a file, false otherwise.
        /// </summary>
        public bool? ShowDialog()
        {
            if (this.ParentWindow is Window)
                return this.ofd.ShowDialog((Window)this.ParentWindow);
            // This branch runs only when the static default is itself a WPF Window; any other
            // IGarsaliaWindow falls through to an unowned dialog.
            if (DefaultWindow is Window)
                return this.ofd.ShowDialog((Window)DefaultWindow);
            return this.ofd.ShowDialog();
        }

        public string FileName
        {
            get => this.ofd.FileName;
            set => this.ofd.FileName = value;
        }

        public string SafeFileName => this.ofd.SafeFileName;

        /// <summary>
        /// With Multiselect on, this holds every selected path, and FileName gives the first.
        /// </summary>
        public string[] FileNames => this.ofd.FileNames;

        public string Filter
        {
            get => this.ofd.Filter;
            set => this.ofd.Filter = value;
        }

        public string InitialDirectory
        {
            get => this.ofd.InitialDirectory;
            set => this.ofd.InitialDirectory = value;
        }

        public string DefaultExt
        {
            get => this.ofd.DefaultExt;
            set => this.ofd.DefaultExt = value;
        }

        public bool RestoreDirectory
        {
            get => this.ofd.RestoreDirectory;
            set => this.ofd.RestoreDirectory = value;
        }

        public bool Multiselect
        {
            get => this.ofd.Multiselect;
            set => this.ofd.Multiselect = value;
        }

        public string Title
        {
            get => this.ofd.Title;
            set => this.ofd.Title = value;
        }

        #endregion
    }
}
