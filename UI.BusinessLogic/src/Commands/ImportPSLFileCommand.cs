/*
 * Imports a PSL scan file as a new cloud bundle at the building root. Do checks the cloud
 * entitlement and that the file exists. It then adds an instrument named after the file through a
 * nested AddInstrumentCommand and resets its transform to identity. ImportPSLData parses the file
 * and scales its extents and scans from FileUnits to millimetres. It creates a CloudBundle and
 * adds one hidden MeasuredCloudToy per scan to the bundle's scan bucket, each tied to that
 * instrument. Afterwards the file is recorded among recent imports and a dirt sweep is awaited.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using System;
using System.IO;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using Strings = UI.Localization.Strings;
using Path = System.IO.Path;
using FileInfo = UI.Settings.FileInfo;

namespace UI.BusinessLogic.Commands
{
    public class ImportPSLFileCommand : CommandWithCubbyResultsBase
    {

        public override bool BlockDuringExecution => true;

        public override int? ProgressIndicatorDelay { get; } = 0;

        public string FilePath { get; set; }

        /// <summary>
        /// Inch by default; every coordinate read from the file is multiplied by the factor from
        /// these units to millimetres.
        /// </summary>
        public UnitOfLength.UnitType FileUnits { get; set; } = UnitOfLength.UnitType.Inch;
        private Instrument MeasurementInstrument { get; set; }
        public override string Description { get; set; } = Strings.Import_PSL_File;

        public ImportPSLFileCommand(IFacade facade)
            : base(facade)
        {
        }

        public override async Task Do()
        {
            // Unlike the text import, every PSL import is checked, whatever its content.
            if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
            {
                throw new CommandFailureException(Strings.License_does_not_include_cloud_operations);
            }
            if (!File.Exists(FilePath))
                throw new FileNotFoundException(Strings.File_Not_Found, FilePath);
            string fileName = Path.GetFileName(FilePath);
            var cmd = new AddInstrumentCommand(Facade, null, GARSALIA.Data.Metrology.Strings.Import_Instrument + ": " + fileName);
            await DoNestedCommand(cmd);
            MeasurementInstrument = cmd.FirstNewCubbyCreated.GetToy() as Instrument;
            // With an identity transform, the scans tied to this instrument are placed without an
            // added transform.
            MeasurementInstrument.InstTrans.SetIdentity();
            await ImportPSLData();
            var fileInfo = new FileInfo(FilePath) { FileType = FileTypes.MetrologyProject };
            await OverwriteSettingsProfile<RecentFilesSettings>.Instance.AddToListOfRecentImportFiles(fileInfo);
            // Unlike RequestDirtSweep, this waits for the sweep to finish.
            await Facade.DemandDirtSweep();
        }

        private async Task ImportPSLData()
        {
            var lanroVelScanLineImporter = new LanroVelScanLineImporter();
            // Numbers scan passes from 1: the first scan is named Scan_Pass followed by 1, the
            // next by 2.
            int i = 1;
            double sf = UnitOfLength.GetConversionFactor(FileUnits, UnitOfLength.UnitType.Millimeter);
            // A file the importer cannot read leads to the Invalid_PSL_File failure in the else
            // branch.
            if (lanroVelScanLineImporter.ImportPSLFile(FilePath))
            {
                var name = Path.GetFileName(FilePath);
                // The extents are in file units; they are scaled to millimetres like the points below.
                var extents = lanroVelScanLineImporter.ExtentsOfData;
                // Empty extents are kept as they are; otherwise both corners are scaled so that
                // the voxel size below is computed in millimetres.
                if (!extents.IsEmpty())
                    extents = new BoundingBox(extents.Min * sf, extents.Max * sf);
                // Whether the cloud is voxelized follows the application setting at the time of
                // import.
                var newCloud = new CloudBundle(OverwriteSettingsProfile<ApplicationSettings>.Instance
                        .VoxelizeNewClouds)
                { 
                Name = name, 
                VoxelCloudVoxelSize = GARSALIA.Data.Metrology.Import.CloudImportService.ComputeVoxelSize(extents)
                    
                };

                // The bundle is added under the root with the label Cloud followed by the file
                // name and registered for undo as one unit.
                var newBlockCubby = Building.AddToy(
                    Building.Root, Strings.Cloud + ": " + name, newCloud);
                AddToUndo(newBlockCubby);
                // Runs before GetScanBucket is read on the next line.
                newCloud.MakeRequiredChildren();

                var bucket = newCloud.GetScanBucket();
                foreach (var nScannedPointCloud in lanroVelScanLineImporter.Scans)
                {
                    // Each scan is scaled by sf before it is wrapped in CloudDataScanLines.
                    nScannedPointCloud.Scale(sf);
                    MeasuredCloudToy toy = new MeasuredCloudToy { Name = Strings.Scan_Pass + i++ };
                    toy.SetInstrument(MeasurementInstrument);
                    toy.SwapPointCloud(new CloudDataScanLines(nScannedPointCloud));

                    var spawnedChanges = new System.Collections.Generic.List<SpawnedChange>();
                    // The spawned changes collected by Compute are not used further here.
                    toy.Compute(spawnedChanges);
                    var newCubby = new Cubby(toy);

                    bucket.AddChild(newCubby, true);

                    // Each scan pass starts hidden once its view model has been wrapped.
                    Facade.OnCubbyWrapped(newCubby, vm => vm.GetToyViewModel().VisibilityState = VisibilityState.Hidden);
                }
            }
            else
            {
                throw new CommandFailureException(Strings.Invalid_PSL_File);
            }
        }

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ImportPSLFileCommand");
    }
}
