/*
 * Saves a facade to a given path and adds the path to the recent-files list. Do first forces a
 * dirt sweep and waits for the building change queue, so pending changes are settled before the
 * facade manager saves. The resulting SaveState flags are kept for the caller.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands {
    public  class SaveProjectFileCommand : CommandBase {
        private readonly bool _forAutosave;

        public override int? ProgressIndicatorDelay => 0; // always show SSVM

        public SaveProjectFileCommand(IFacade facade, string savedFilePath, bool forAutosave) : base(facade) {
            FilePath = savedFilePath;
            _forAutosave = forAutosave;
        }

        public string FilePath { get; }


        override public string Description {
            get => _forAutosave ? Strings.Autosave : Strings.Save;
            set { }
        }

        protected override bool Undoable => false;

        public override bool BlockDuringExecution => true;

        public SaveState SaveState { get; private set; }

        public override async Task Do() {
            await Facade.DemandDirtSweep();
            await Facade.WaitForBuildingChangeQueueToCatchUp();
            SaveState = await Injection.IoC.Current.Container.GetInstance<Interfaces.Data.IFacadeManager>().Save(Facade, FilePath);
            // A missing Success flag sets LastResult and LastException instead of throwing. The
            // user message depends on whether this was an autosave.
            if (!SaveState.HasFlag(SaveState.Success)) {
                LastResult = false;
                LastException = new CommandFailureException(
                    localizedMessageForUser: _forAutosave ? Strings.AutosaveFailedMessage : Strings.Could_not_save_file_);
            }
            var fileInfo = new Settings.FileInfo(FilePath);
            await Settings.Base.OverwriteSettingsProfile<Settings.RecentFilesSettings>.Instance.AddToListOfRecentFiles(fileInfo);
        }
    }
}
