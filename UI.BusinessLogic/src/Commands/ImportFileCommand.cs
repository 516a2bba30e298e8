/*
 * Imports a text or point file into the building through Building.ImportFile, with cancellation
 * and progress reporting. The constructor posts an in-progress status and builds a progress
 * updater that reports the file path once progress begins. Do checks the cloud entitlement for
 * cloud-point imports and pauses the building change processor while the import runs. It then
 * makes imported names unique when names were part of the import and registers the new blocks for
 * undo. Finally it records the file among recent imports and requests a dirt sweep. An empty
 * result is reported as a failure; a null result ends the command quietly.
 */
using System;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Data;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Import;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using System.Linq;
using System.Collections.Generic;
using Strings = UI.Localization.Strings;
using FileInfo = UI.Settings.FileInfo;

namespace UI.BusinessLogic.Commands
{
    public class ImportFileCommand : CommandWithCubbyResultsBase
    {
        /// <summary>
        /// Passed to ImportFile as the target parent; it is null when the caller gives none.
        /// </summary>
        private readonly Cubby _parent;
        private readonly ProgressUpdater _progressUpdater;

        public string FilePath { get; set; }
        public FileParseDetails ParseDetails { get; set; }

        public ImportTargetOptions TargetOptions { get; set; }

        public ImportFileCommand(IFacade facade, string filePath, FileParseDetails parseDetails,
            ImportTargetOptions targetOptions, Cubby parent = null) : base(facade)
        {
            _parent = parent;
            FilePath = filePath;
            ParseDetails = parseDetails;
            TargetOptions = targetOptions;


            _progressUpdater = new ProgressUpdaterWithBegin
            {
                OnProgessBegun = () =>
                {
                    StatusUpdater.Update(string.Format(Strings.Import_Text_File___0__, FilePath));
                }
            };
            // This status is posted at construction, before Do runs.
            StatusUpdater.Update(Strings.Import_In_Progress, Strings.Parsing_File_for_Import___);
        }

        public override string Description
        {
            get => Strings.Import_Points;
            // The setter ignores assignments, so the description is always Import_Points.
            set { }
        }

        public override IUpdateProgress ProgressUpdater => _progressUpdater;

        public override bool IsCancelable => true;

        /// <summary>
        /// Once this command has created cubbies, the progress indicator delay is 1000 rather than
        /// 0.
        /// </summary>
        public override int? ProgressIndicatorDelay => (NewCubbiesCreated.Any()) ? 1000 : 0;

        public override bool BlockDuringExecution => true;
        
        public override async Task Do()
        {
            // Only cloud-point imports are checked against the entitlement; other import types go
            // ahead.
            if (ParseDetails.ImportType == ImportType.CloudPoints && ProviderStubHub.Entitlement.IsBlockingCloudOperations)
            {
                throw new CommandFailureException(Strings.License_does_not_include_cloud_operations);
            }
            try
            {
                // Keeps the change processor from handling the building while ImportFile adds
                // data; the finally block resumes it even if the import throws or is cancelled.
                Facade.PauseBuildingChangeProcessor();

                List<Cubby> blocksCreated = Facade.Building.ImportFile(
                    FilePath, ParseDetails, TargetOptions,_parent, CancelToken, ProgressUpdater);

                Facade.ResumeBuildingChangeProcessor();

                // A null list ends the command with no undo entry, no status message and no error.
                if (blocksCreated == null) return;

                if (blocksCreated.Any())
                {                    
                    // Only when Name was one of the imported fields is each toy's own name passed
                    // back to be made unique among existing names.
                    if (ParseDetails.FieldsToImport.Contains(ImportField.Name))
                    {
                        foreach (Cubby block in blocksCreated)
                        {
                            var toy = block.GetToy();                            
                            GARSALIA.Data.Framework.Building.GiveToyUniqueNameUsingThingAugmenter(toy, toy.Name);                            
                        }
                    }
                    AddToUndo(blocksCreated);

                    var fileInfo = new FileInfo(FilePath) { FileType = FileTypes.TextImport };
                    await OverwriteSettingsProfile<RecentFilesSettings>.Instance.AddToListOfRecentImportFiles(fileInfo);
                    RequestDirtSweep();
                }
                else
                {
                    // An empty list both shows the message in the status bar and fails the command
                    // with the same text.
                    StatusUpdater.Update(Strings.Import_failed__No_data_found_that_matches_import_format_);
                    throw new CommandFailureException(Strings.Import_failed__No_data_found_that_matches_import_format_);
                }
            }
            finally
            {
                Facade.ResumeBuildingChangeProcessor();
            }

            
        }
    }
}
