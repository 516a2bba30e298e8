/*
 * User action that saves the project, asking for a path when none is known or a dialog is forced.
 * It runs SaveProjectFileCommand and then handles the SaveState. A read-only file offers Cancel,
 * Save As or Retry; any other failure shows an error box; success adds the path to recent files
 * and sets SaveCompleted.
 */
using System;
using System.IO;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Facade;
using UI.Injection;
using UI.Injection.Services.Interfaces;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings.Base;
using UI.Settings;

namespace UI.BusinessLogic.Commands {

    public class SaveProjectFileUserAction : UserAction {
        private string _filePath;
        private bool _forceDialog;

        public bool SaveCompleted { get; set; }


        #region Constructors

        public SaveProjectFileUserAction(IFacade facade, bool forceDialog=false) : base(facade) {
            // The path is read from the facade once, at construction, and is not read from it
            // again.
            _filePath = facade.FilePath;
            _forceDialog = forceDialog;
        }


        #endregion Constructors

        #region Protected Methods

        protected override async System.Threading.Tasks.Task OnExecute() {
            SaveCompleted = false;
            if (_forceDialog || _filePath == null) {
                var sfs = Injector.GetInstance<ISaveFileService>();
                // An unsaved project proposes Untitled.sai; otherwise the dialog proposes the
                // current file name without its folder.
                sfs.FileName = _filePath == null ? Strings.Untitled + ".sai" : Path.GetFileName(_filePath);
                sfs.DefaultExt = ".sai*";
                sfs.Filter = Strings.Inspire_Files + " (*.sai)|*.sai";
                // A null or false dialog result cancels, leaving SaveCompleted false.
                if (!(sfs.ShowDialog() ?? false)) {
                    return;
                }
                // The chosen path replaces _filePath, so Retry and later runs of this action save
                // there.
                _filePath = sfs.FileName;
            }
            var cmd = new BusinessLogic.Commands.SaveProjectFileCommand(this.Facade, _filePath, forAutosave:false);
            await cmd.Run();
            var result = cmd.SaveState;
            if (result.HasFlag(SaveState.FileIsReadOnly)) {
                var resp = Injector.GetInstance<IGarsaliaMessageBoxService>().ShowCustom(new Interfaces.GarsaliaMessageBox {
                    Title = Strings.Unable_to_Save_Project,
                    Header = string.Format(Strings.Unable_to_Save___0__, _filePath),
                    Message = Strings.The_file_is_read_only_,
                    IconResource = "ExclamationIconForDialog",
                    RightButton = Interfaces.Dialogs.DialogButton.Cancel,
                    RightButtonShortcut = 'C',
                    MiddleButton = Interfaces.Dialogs.DialogButton.SaveAs,
                    MiddleButtonShortcut = 'S',
                    LeftButton = Interfaces.Dialogs.DialogButton.Retry,
                    LeftButtonShortcut = 'R',
                    DefaultButton = Interfaces.Dialogs.DialogButton.Retry,
                    Location = Interfaces.GarsaliaMessageBox.StartupLocation.CenterOwner
                });
                // Cancel, Save As and Retry each return right away, so the general error box below
                // is skipped for them. Any other answer falls through to it.
                switch (resp) {
                    case Interfaces.Dialogs.DialogButton.Cancel:
                        return;
                    case Interfaces.Dialogs.DialogButton.SaveAs:
                        // _forceDialog stays true from here on, so this and every later execution
                        // of the action shows the save dialog.
                        _forceDialog = true;
                        await OnExecute();
                        return;
                    case Interfaces.Dialogs.DialogButton.Retry:
                        // Retry saves again to the same path, and each retry that still finds the
                        // file read-only asks again.
                        await OnExecute();
                        return;
                    default:
                        break;
                }
            }
            if (!result.HasFlag(SaveState.Success)) {
                Injector.GetInstance<IGarsaliaMessageBoxService>().ShowError(
                    Strings.Unable_to_Save_Project,
                    string.Format(Strings.Unable_to_Save___0__, _filePath),
                    Strings.Please_contact_your_support_representative_if_this_problem_continues_,
                    Interfaces.GarsaliaMessageBox.StartupLocation.CenterOwner);
                return;
            }
            // Reached only when the save succeeded.
            var fileInfo = new Settings.FileInfo(_filePath);
            await OverwriteSettingsProfile<RecentFilesSettings>.Instance.AddToListOfRecentFiles(fileInfo);
            SaveCompleted = true;
        }

        #endregion Protected Methods

        public override string MenuTitle => Strings.Save;
    }
}
