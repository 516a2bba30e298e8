/*
 * Base import command that picks a parent toy and then gets file paths, either from the
 * constructor or from a multi-select open-file dialog. It sorts the files by type and hands each
 * group to a specialised import action. Files the CAD importer supports are routed first, then
 * .psl and .sai by extension, then a zero-byte test separates text files from unknown ones.
 * Non-empty groups are imported one after another, each awaited, and any unknown files are
 * reported in one error box. Derived actions can override the dialog filter and the per-file
 * import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GARSALIA.Core.Interfaces;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels;
using UI.Injection.Services.Interfaces;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class ImportUserActionBase : UserAction, IMenuUserAction
    {
        /// <summary>
        /// Supplied by the constructor or chosen by OnExecute when null; once set it stays set for
        /// later executions.
        /// </summary>
        protected Toy _parentToy;
        /// <summary>
        /// A copy of the constructor's paths; null means OnExecute asks the user with a file
        /// dialog.
        /// </summary>
        protected readonly List<String> _filePaths;

        /// <summary>
        /// Description and pattern pairs joined by bars, with several patterns separated by
        /// semicolons, in the form file dialog filters use.
        /// </summary>
        protected virtual string FilterString { get; set; } = Strings.All_Files + " (*.*)|*.*|" + 
                                                              "CSV/TXT/XYZ (*.csv, *.txt, *.xyz)|*.csv;*.txt;*.xyz|" +
                                                              "ACIS (*.sat, *.sab)|*.sat;*.sab|" +
                                                              "Inventor (*.ipt, *.iam)|*.ipt;*.iam|" +
                                                              "CATIA v4 (*.model, *.session, *.dlv, *.exp)|*.model;*.session;*.dlv;*.exp|" +
                                                              "CATIA v5 (*.CATDrawing, *.CATPart, *.CATProduct, *.CATShape, *.cgr)|*.CATDrawing;*.CATPart;*.CATProduct;*.CATShape;*.cgr|" +
                                                              "CATIA v5/v6 (*.3DXML)|*.3DXML|" +
                                                              "Pro/Engineer (*.asm, *.neu, *.prt, *.xas, *.xpr)|*.asm;*.neu;*.prt;*.xas;*.xpr|" +
                                                              "I-DEAS (*.mf1, *.arc, *.unv, *.pkg)|*.mf1;*.arc;*.unv;*.pkg|" +
                                                              "IFC (*.ifc, *.ifczip)|*.ifc;*.ifczip|" +
                                                              "IGES (*.igs, *.iges)|*.igs;*.iges|" +
                                                              "JT (*.jt)|*.jt|" +
                                                              "Parasolid (*.x_b, *.x_t, *.xmt, *.xmt_txt)|*.x_b;*.x_t;*.xmt;*.xmt_txt|" +
                                                              "PDF (*.pdf)|*.pdf|" +
                                                              "PRC (*.prc)|*.prc|" + 
                                                              "PSL (*.psl)|*.psl|" +
                                                              "Rhino3D v4/v5 (*.3dm)|*.3dm|" + 
                                                              "Solid Edge (*.asm, *.par, *.pwd, *.psm)|*.asm;*.par;*.pwd;*.psm|" +
                                                              "SolidWorks (*.sldasm, *.sldprt)|*.sldasm;*.sldprt|" + 
                                                              "STEP (*.stp, *.step)|*.stp;*.step|" + 
                                                              "Stereo Lithography (*.stl)|*.stl|" +
                                                              "U3D (*.u3d)|*.u3d|" + 
                                                              "NX (*.prt)|*.prt|" + 
                                                              "VDA-FS (*.vda)|*.vda|" + 
                                                              "VRML (*.wrl, *.vrml)|*.wrl;*.vrml|" + 
                                                              "INSPIRE (*.sai)|*.sai";
        

        public ImportUserActionBase(IFacade facade, IEnumerable<string> filePaths = null, Toy parent = null) : base(facade)
        {
            _parentToy = parent;
            // ToList copies the sequence, so the caller's enumerable is enumerated only once and
            // later changes to it have no effect.
            _filePaths = filePaths != null ? filePaths.ToList() : null;
        }

        protected virtual async System.Threading.Tasks.Task ImportFiles(IEnumerable<String> filePaths, Toy parentToy)
        {
            List<String> pslFiles = new List<string>();
            List<String> saiFiles = new List<string>();
            List<String> textFiles = new List<string>();
            List<String> cadFiles = new List<string>();
            List<String> unknownFiles = new List<string>();

            foreach (string file in filePaths)
            {
                // Any file the CAD importer supports joins the CAD group whatever its extension;
                // .psl and .sai are tested only when the importer rejects the file.
                if (!ProviderStubHub.CADImporter.FileIsSupported(file))
                {
                    var ext = Path.GetExtension(file);
                    // Extensions compare case-insensitively, so Model.PSL is routed the same way
                    // as model.psl.
                    if (String.Compare(ext, ".psl", StringComparison.OrdinalIgnoreCase) == 0)
                        pslFiles.Add(file);
                    else if (String.Compare(ext, ".sai", StringComparison.OrdinalIgnoreCase) == 0)
                        saiFiles.Add(file);
                    else if (!ImportFileUserAction.IsBinaryFile(file))
                        textFiles.Add(file);
                    else
                        unknownFiles.Add(file);
                }
                else
                    cadFiles.Add(file);
            }

            
            // Falls back to the building root when no parent has been set.
            var trueParent = _parentToy ?? Facade.Building.Root.Data;

            // Groups run in this fixed order, each awaited. Each sub-action receives only its own
            // files plus the resolved parent. The text group goes to ImportFileUserAction, whose
            // inherited OnExecute sees non-null paths and so skips the dialog.
            if (pslFiles.Any())
                await new ImportPSLFileUserAction(Facade, pslFiles, trueParent).ExecuteAsync(null);
            if (saiFiles.Any())
                await new ImportSAIFileUserAction(Facade, saiFiles, trueParent).ExecuteAsync(null);
            if (textFiles.Any())
                await new ImportFileUserAction(Facade, textFiles, trueParent).ExecuteAsync(null);
            if (cadFiles.Any())
                await new ImportCADUserAction(Facade, cadFiles, trueParent).ExecuteAsync(null);

            if (unknownFiles.Any())
            {
                // Same rule as the text import, one named file versus a generic message, here with
                // an empty second line.
                var message = unknownFiles.Count == 1
                    ? String.Format(Localization.Strings.__0__could_not_be_imported_, unknownFiles[0])
                    : Localization.Strings.Several_files_could_not_be_imported_;
                    
                Injector.GetInstance<IGarsaliaMessageBoxService>().ShowError(Localization.Strings.Import_Failure,
                    "", message);
            }
        }

        protected override async System.Threading.Tasks.Task OnExecute()
        {
            // A single selected drillable container becomes the parent; no selection, several
            // selections, or any other kind of toy uses the building root.
            if (_parentToy == null)
            {
                var selection = Facade.SelectionManager.SelectedToys;
                if (selection.Count == 1 && selection[0] is IDrillableContainer)
                    _parentToy = selection[0];
                else
                    _parentToy = Facade.Building.Root.Data;
            }

            if (_filePaths != null)
                await ImportFiles(_filePaths, _parentToy);
            else
            {
                IOpenFileService fileDlg = Injector.GetInstance<IOpenFileService>();
                fileDlg.Filter = FilterString;
                fileDlg.RestoreDirectory = true;
                fileDlg.Multiselect = true;
                fileDlg.Title = Localization.Strings.Select_File_s__to_Import_;

                // Only an explicit true imports; false or null does nothing.
                bool? result = fileDlg.ShowDialog();

                if (result == true)
                    await ImportFiles(fileDlg.FileNames, _parentToy);
            }
        }

        public override string MenuTitle => Localization.Strings.Import;
    }
}
