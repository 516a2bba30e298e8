/*
 * Opens a project file into a new facade under a status dialog and keeps the LoadFileResult for
 * the caller. A missing file is reported in Result without showing the dialog. On success it
 * connects the instrument to the loaded facade, adds the file to the recent-files list and waits
 * for the graphics queue. It also pushes the workspace view model when the workspace is connected.
 */
using CommonServiceLocator;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.IO;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.WorkSpace;
using UI.Settings.Base;
using UI.Settings;

namespace UI.BusinessLogic.Commands {
    public class OpenFileCommand : CommandBase {

        public string FilePath { get; set; } = null;

        public override string Description { get; set; } = Strings.OpenFile;

        public OpenFileCommand(string filePath, bool rebuild) : base(facade: null) {
            FilePath = filePath;
            Rebuild = rebuild;
        }

        public bool Rebuild { get; set; }
        public override async Task Do() {
            // Result stays null until Do has run, so callers should read it only afterwards.
            if (!File.Exists(FilePath)) {
                Result = new LoadFileResult { Result = LoadFileDescription.FileDoesNotExist };
                return;
            }
            using (new StatusDialogViewModel(
                isVisible: true,
                statusUpdate: new StatusUpdater(Strings.Please_Wait___, string.Format(Strings._0__in_progress___, Description))))
            {
                Result = await IoC.Current.Container.GetInstance<IFacadeManager>().OpenFile(FilePath, Rebuild);
                // Any result other than NoError skips every follow-up step; reporting it is left
                // to the caller.
                if (Result.Result == LoadFileDescription.NoError) {
                    await new ConnectInstrumentFileOpenCommand(Result.LoadedFacade).Do();
                    var fileInfo = new Settings.FileInfo(FilePath);
                    await OverwriteSettingsProfile<RecentFilesSettings>.Instance.AddToListOfRecentFiles(fileInfo);
                    Result.LoadedFacade.GraphicsPaneMgr.WaitForQueueToCatchUp();
                    if (IoC.Current.Container.GetInstance<IWorkSpaceConnect>().Connected) {
                        Result.LoadedFacade.FennoVanWorkSpaceViewModel.PushAll();
                    }
                }
            }
        }

        public override int? ProgressIndicatorDelay { get; } = null;
        public override bool BlockDuringExecution => false;
        protected override bool Undoable => false;
        public LoadFileResult Result { get; private set; } = null;
        public override IFacade Facade { get => null; set { } } // we are creating a new one
    }
}
