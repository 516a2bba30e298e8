/*
 * Merges a project file under a parent toy through the IFacadeManager resolved from the IoC
 * container. The LoadFileResult is exposed as Result for the caller. When the merge produced a
 * toy, that toy is registered for undo and the file is recorded among recent imports as a
 * MetrologyProject. The command then waits for the graphics queue to catch up.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using UI.Injection;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Logging;
using UI.BusinessLogic.Helpers;
using FileInfo = UI.Settings.FileInfo;

namespace UI.BusinessLogic.Commands
{
    public class ImportSAIFileCommand: CommandWithCubbyResultsBase
    {
        private readonly string _fileName;
        private readonly Toy _parentToy;

        public ImportSAIFileCommand(IFacade facade, string filePath, Toy parentToy) : base(facade)
        {
            FilePath = filePath;
            _parentToy = parentToy;

            // The file name is captured only if the file exists at construction; otherwise
            // Description shows empty quotes.
            if (File.Exists(filePath))
            {
                _fileName = Path.GetFileName(FilePath);
            }
        }

        public override async Task Do()
        {

            if (!File.Exists(FilePath))
            {
                throw new FileNotFoundException("Unable to find file", FilePath);
            }

            IoC ioc = IoC.Current;                           

            // MergeFile returns a pair: the merged toy and the load result.
            var result = await ioc.Container.GetInstance<IFacadeManager>().MergeFile(FilePath, _parentToy);
                        
            var mergeToy = result.Item1;
            var loadResult = result.Item2;
            // Result is set even when no toy was merged, so the caller can still report the
            // outcome.
            Result = loadResult;
            if (mergeToy != null)
            {
                AddToUndo(mergeToy);
                var fileInfo = new FileInfo(FilePath) { FileType = FileTypes.MetrologyProject };
                await OverwriteSettingsProfile<RecentFilesSettings>.Instance.AddToListOfRecentImportFiles(fileInfo);

                Facade.GraphicsPaneMgr.WaitForQueueToCatchUp();
                
            }
        }

        public string FilePath { get; }
        public LoadFileResult Result { get; private set; }
        public override string Description { get { return Strings.Import_Project + " '" + _fileName + "'"; } set {} }

        public override int? ProgressIndicatorDelay { get; } = 0;

        public override bool BlockDuringExecution => true;
    }
}
