using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.Injection.Services.Interfaces;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Import a CAD file into the currently open project
    /// </summary>
    public class ImportCADUserAction : ImportUserActionBase
    {
        /// <summary>
        /// Called whenever this user action is executed 
        /// </summary>
        protected override async Task OnExecute()
        {
            // With no paths given up front, the user picks files in a dialog; cancelling it
            // imports nothing.
            if (_filePaths == null)
            {
                var openFile = UserAction.Injector.GetInstance<IOpenFileService>();
                openFile.Filter = FilterString;
                openFile.RestoreDirectory = true;
                openFile.Multiselect = true;
                openFile.Title = Strings.Select_File_s__to_Import_;
                
                var success = openFile.ShowDialog();
                // ShowDialog returns a nullable bool, so only an explicit true counts as
                // confirmation.
                if (success == true)
                {
                    await ImportFiles(openFile.FileNames, _parentToy);
                }
            }
            else
                await ImportFiles(_filePaths, _parentToy);
        }

        /// <summary>
        /// Perform an AddCadFileCommand on the given list of items to bring it into GARSALIA.
        /// If this list contains any file that does not have a supported file type,
        /// no import will be performed and a popup will appear indicating the file types
        /// that are supported by GARSALIA.
        /// </summary>
        /// <param name="filePaths">A list of CAD file paths to import</param>
        /// <param name="parentToy">An optional parent Toy for the new CAD Toy</param>
        protected override async Task ImportFiles(IEnumerable<string> filePaths, Toy parentToy)
        {
            var filesThatCanBeImported = new List<string>();
            var filesThatCannotBeImported = new List<string>();

            foreach (var file in filePaths)
            {
                // Support is judged per file by the importer, not by the dialog filter, because
                // paths can also come from the caller.
                if (ProviderStubHub.CADImporter.FileIsSupported(file))
                    filesThatCanBeImported.Add(file);
                else
                    filesThatCannotBeImported.Add(file);
            }

            // One unsupported file stops the whole batch, so nothing is imported, not even the
            // supported files.
            if (filesThatCannotBeImported.Any())
            {
                // A single bad file is named in the message; several get a generic message.
                var filenameString = filesThatCannotBeImported.Count == 1 
                    ? string.Format(Strings.__0__could_not_be_imported_, filesThatCannotBeImported[0])
                    : Strings.Several_files_could_not_be_imported_;

                var messageBox = UserAction.Injector.GetInstance<IGarsaliaMessageBoxService>();
                messageBox.ShowError(Strings.Import_Failure, Strings.Invalid_Files_Detected, filenameString, GarsaliaMessageBox.StartupLocation.CenterScreen);
                return;
            }

            if (filesThatCanBeImported.Any())
            {
                // Files import one after another, each as its own undoable command, and each waits
                // for the previous one.
                foreach (var cadFile in filesThatCanBeImported)
                {
                    // Uses the field _parentToy, not the parentToy parameter, so a different
                    // parent passed here is ignored.
                    await new AddCadFileCommand(Facade, cadFile, true, _parentToy)
                    {
                        UnitlessPrompter = async () =>
                        {
                            // The prompt only asks whether to continue; the units returned are
                            // always the preferred import units from settings.
                            var vm = new UnitlessCadPromptViewModel()
                            {
                                FileName = Path.GetFileName(cadFile)
                            };

                            await vm.Show();

                            return new UnitlessPromptResult()
                            {
                                Units = CADSettings.Instance.PreferredImportCADModelUnits,
                                Canceled = !vm.Continue
                            };
                        }
                    }.Run();
                }  
            }
        }

        /// <summary>
        /// Name of the user action
        /// </summary>
        public override string MenuTitle
        {
            get { return Strings.Import_CAD; }
        }

        /// <summary>
        /// Tooltip of the user action
        /// </summary>
        public override string Tooltip
        {
            get { return Strings.Import_CAD_Tooltip; }
        }

        /// <summary>
        /// Icon resource of the user action
        /// </summary>
        public override string IconResource { get; } = "ImportCadIcon";

        /// <summary>
        /// ImportUserActionBase class implementation of FilterString.
        /// Defines which files are selectable in the file chooser 
        /// </summary>
        protected override string FilterString { get; set; } =
            $"{Strings.All_Files} (*.*)|*.*" +
            "|ACIS (*.sat, *.sab)|*.sat;*.sab" +
            "|Inventor (*.ipt, *.iam)|*.ipt;*.iam" +
            "|CATIA v4 (*.model, *.session, *.dlv, *.exp)|*.model;*.session;*.dlv;*.exp" +
            "|CATIA v5 (*.CATDrawing, *.CATPart, *.CATProduct," +
            " *.CATShape, *.cgr)|*.CATDrawing;*.CATPart;*.CATProduct;*.CATShape" +
            ";*.cgr|CATIA v5/v6 (*.3DXML)|*.3DXML|Pro/Engineer (*.asm, *.neu, *.prt, *.xas, *.xpr)" +
            "|*.asm;*.neu;*.prt;*.xas;*.xpr|I-DEAS (*.mf1, *.arc, *.unv, *.pkg)|*.mf1;*.arc;*.unv;*.pkg" +
            "|IFC (*.ifc, *.ifczip)|*.ifc;*.ifczip|IGES (*.igs, *.iges)|*.igs;*.iges" +
            "|JT (*.jt)|*.jt|Parasolid (*.x_b, *.x_t, *.xmt, *.xmt_txt)|*.x_b;*.x_t;*.xmt;*.xmt_txt" +
            "|PDF (*.pdf)|*.pdf|PRC (*.prc)" +
            "|*.prc|Rhino3D v4/v5 (*.3dm)|*.3dm|Solid Edge (*.asm, *.par, *.pwd, *.psm)" +
            "|*.asm;*.par;*.pwd;*.psm|SolidWorks (*.sldasm, *.sldprt)|*.sldasm;*.sldprt" +
            "|STEP (*.stp, *.step)|*.stp;*.step|Stereo Lithography (*.stl)|*.stl|U3D (*.u3d)" +
            "|*.u3d|NX (*.prt)|*.prt|VDA-FS (*.vda)|*.vda|VRML (*.wrl, *.vrml)|*.wrl;*.vrml";

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportCADUserAction"/> class.
        /// </summary>
        /// <param name="facade">The current IFacade instance</param>
        /// <param name="filePaths">The filepaths for the user to import</param>
        /// <param name="parent">The parent toy of the new CAD object - if null it's imported into the Building root</param>
        public ImportCADUserAction(IFacade facade, IEnumerable<string> filePaths = null, Toy parent = null) : base(facade, filePaths, parent)
        {
        }
    }
}
