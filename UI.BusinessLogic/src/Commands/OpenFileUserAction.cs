/*
 * User actions that open a project file, with or without a rebuild. OnExecute takes the path given
 * at construction or asks for one through an open-file dialog, then runs the open through
 * FacadelessRunner. It passes the result to Finish, which turns failure results into toasts. The
 * two subclasses differ only in the rebuild flag and the menu text.
 */
using CommonServiceLocator;
using System;
using System.IO.Compression;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.Injection;
using UI.Injection.Services.Interfaces;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands {
    public abstract class OpenFileUserActionBase : UserAction {
        private string _filePath;
        private readonly bool _rebuild;

        #region Constructors

        protected OpenFileUserActionBase(IFacade facade, bool rebuild, string filePath)
            : base(facade) {
            _filePath = filePath;
            _rebuild = rebuild;
        }

        #endregion Constructors

        #region Protected Methods

        protected override async System.Threading.Tasks.Task OnExecute() {
            // A path given at construction skips both the file chooser and the unsaved-changes
            // prompt.
            var filePath = _filePath ?? await GetFilePathInfoIfNeeded(); // pop the file chooser
            if (filePath == null) {
                return;
            }

            await Finish(result: await FacadelessRunner.RunOpenFile(filePath, _rebuild), filePath: filePath);
            // The path is cleared after one use, so executing the same action again shows the
            // chooser.
            _filePath = null;
        }

        /// <summary>
        /// Returns null when the user cancels the file dialog or declines the unsaved-changes
        /// prompt, and OnExecute then stops.
        /// </summary>
        async Task<string> GetFilePathInfoIfNeeded() {
            var ofs = Injector.GetInstance<IOpenFileService>();
            ofs.Filter = Strings.Inspire_Files + " (*.sai)|*.sai|" + Strings.All_Files + " (*.*)|*.*";
            ofs.RestoreDirectory = true;

            bool? dialogResult = ofs.ShowDialog();
            // Only an explicit false cancels; a null dialog result goes on to the prompt.
            if (dialogResult == false) {
                return null;
            }
            // Unsaved changes are dealt with only after a file was chosen, so cancelling the
            // chooser leaves the current work untouched.
            var promptStatus = await UnsavedChangesHelper.ShowDialog(Facade);
            if (!promptStatus) {
                return null;
            }
            return ofs.FileName;
        }
        /// <summary>
        /// Shows a toast for each failure result and for UnableToRestoreFacade; other results, including
        /// success, show nothing.
        /// </summary>
        public static async Task Finish(LoadFileResult result, string filePath, bool mainFacade = true) {
            ShowToastPayload toastSpec = null;
            switch (result.Result) {
                case LoadFileDescription.FileDoesNotExist:
                    toastSpec = new ShowToastPayload(
                        title: Strings.Unable_to_Load_File,
                        message: string.Format(Strings.File___0___does_not_exist__561_0__, filePath),
                        severity: Interfaces.ToastSeverity.Error);
                    break;

                case LoadFileDescription.FileNotReadable:
                    toastSpec = new ShowToastPayload(
                        title: Strings.Unable_to_Load_File,
                        message: string.Format(Strings.Can_not_read_file___0____561_1__, filePath),
                        severity: Interfaces.ToastSeverity.Error);
                    break;

                case LoadFileDescription.UnableToRestoreFacade:
                    toastSpec = new ShowToastPayload(
                        title: Strings.Unable_to_Load_File,
                        message: Strings.Viewing_information_in_file_reconstructed__visibility__tree_expansion__etc____All_physical_data_preserved___561_2_,
                        severity: Interfaces.ToastSeverity.Warning);
                    break;

                case LoadFileDescription.UnableToWrapBuilding:
                    toastSpec = new ShowToastPayload(
                        title: Strings.Unable_to_Load_File,
                        message: string.Format(Strings.Unable_to_load_file___0___Error_23178v, filePath),
                        severity: Interfaces.ToastSeverity.Error);
                    break;
            }
            if (toastSpec != null) {
                // Finish is static and public, so other callers can report a LoadFileResult the
                // same way.
                toastSpec.ToastDuration = TimeSpan.Zero; // until dismissed
                // The toast is published as an event on the aggregator rather than shown directly.
                Aggregator.GetEvent<ShowToastEvent>().Publish(toastSpec);
            }
        }

        #endregion Protected Methods

    }

    /// <summary>
    /// This user action is used for opening a project file
    /// </summary>
    public class OpenFileUserAction : OpenFileUserActionBase, UI.Interfaces.Commands.Base.IMenuUserAction {

        #region Constructors

        /// <summary>
        /// Passes rebuild false, so RunOpenFile opens the file without a rebuild.
        /// </summary>
        public OpenFileUserAction(IFacade facade, string filePath = null) : base(facade, rebuild: false, filePath: filePath) { } 
        #endregion Constructors

        public override string MenuTitle => Strings.Open___;
        public override string InputGestureText => "Ctrl+O";
    }

    /// <summary>
    /// This user action is used for opening a project file
    /// </summary>
    public class OpenAndRebuildFileUserAction : OpenFileUserActionBase, UI.Interfaces.Commands.Base.IMenuUserAction {

        #region Constructors

        /// <summary>
        /// Follows the same flow as OpenFileUserAction but passes rebuild true to RunOpenFile.
        /// </summary>
        public OpenAndRebuildFileUserAction(IFacade facade, string filePath = null) : base(facade, rebuild: true, filePath: filePath) {
        }

        #endregion Constructors

        public override string MenuTitle => Strings.Open_and_Rebuild___;
    }
}
