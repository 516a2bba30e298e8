/*
 * Writes the chosen toys to a CAD file through the ICADExporter that the IoC container supplies.
 * Do turns each exportable physical toy into an export item and bundles the items under the title.
 * It then hands the bundle, the building's units and the chosen export units to the exporter. The
 * static helpers ask the same exporter for file extensions and a file-dialog filter, and the
 * command cannot be undone.
 */
namespace UI.BusinessLogic.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using Base;
    using Interfaces.Data;
    using GARSALIA.Core;
    using GARSALIA.Data.Framework;
    using GARSALIA.Data.Metrology;
    using GARSALIA.CAD;
    using UI.Injection;
    using UI.BusinessLogic.Base;

    public class ExportToCADFileCommand : CommandBase
    {
        /// <summary>
        /// Units chosen for the output file, passed to the exporter together with the building's
        /// own units.
        /// </summary>
        private readonly UnitsProfile _exportUnits;

        public string Title { get; set; }
        public string FilePath { get; set; }
        public List<Toy> ToysToExport { get; set; }

        protected override bool Undoable => false;
        public override string Description { get; set; } = Localization.Strings.Export_To_CAD_File;

        public ExportToCADFileCommand(IFacade facade, string title, string filePath, List<Toy> toysToExport, UnitsProfile exportUnits) :
            base(facade)
        {
            Title = title;
            FilePath = filePath;
            ToysToExport = toysToExport;
            _exportUnits = exportUnits;
        }

        public static List<String> GetCADExportFileExtensions()
        {
            var cadExporter = IoC.Current.Container.GetInstance<ICADExporter>();
            var allExtensions = cadExporter?.GetSupportedCADExportFormats().Select(fmt => fmt.DefaultExtension);
            // If no exporter is registered, allExtensions is null and an empty list is returned.
            return allExtensions?.ToList() ?? new List<String>();
        }

        /// <summary>
        /// Joins the filter strings of all formats with '|'; for example, two formats with 'A|*.a'
        /// and 'B|*.b' give 'A|*.a|B|*.b'. It returns an empty string when no formats are listed.
        /// </summary>
        public static string GetCADExportFilterStringForFileDialog()
        {
            var sb = new StringBuilder();
            var formatInfos = IoC.Current.Container.GetInstance<ICADExporter>()?.GetSupportedCADExportFormats();
            if (formatInfos.HasElements())
            {
                foreach (var fmt in formatInfos)
                {
                    if (sb.Length > 0)
                        sb.Append("|");
                    sb.Append(fmt.FileDialogFilterString);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns without writing when FilePath has no elements or nothing is exportable; when no
        /// exporter is registered, the write is skipped without any message.
        /// </summary>
        public override async Task Do()
        {
            if (FilePath.HasElements() == false)
                return;

            // create export bundle
            var itemsToExport =  ToysToExport.OfType<PhysicalToy>()
                .Where(pt => pt.Valid || pt is CADToy)
                .Select(CreateExportItemForPhysicalToy)
                .Where(ei => ei != null)
                .ToList();
            // CAD toys are kept even when not Valid, while other physical toys must be Valid. Toys
            // with no exportable data became null items and were dropped before this check.
            if (itemsToExport.HasElements() == false)
                return;

            var exportBundle = new ExportBundle() { Title = this.Title };
            exportBundle.Items.AddRange(itemsToExport);

            var cadExporter = IoC.Current.Container.GetInstance<ICADExporter>();
            if (cadExporter != null)
            {
                // calculate scaling between our building units and the exporting units (remember the export units were
                // chosen from the viewport, so they might not match our building units, or might not match the units setting
                // or this might be a measure-csv project with no units!)
                cadExporter.ExportToCADFile(FilePath, Building.Converter.BuildingUnits, exportBundle, _exportUnits);
            }
        }

        /// <summary>
        /// Empty because Undoable is false, so an export is never rolled back.
        /// </summary>
        public override async Task Undo()
        {
        }

        /// <summary>
        /// Chooses one item type by testing CADToy, then CloudToy, FrameToy, MeshToy and PointToy,
        /// and falls back to the toy's generic geometry; only the first matching branch runs. It
        /// returns null for cloud toys and whenever the matched toy lacks its model, frame, point
        /// or geometry.
        /// </summary>
        private ExportItem CreateExportItemForPhysicalToy(PhysicalToy physToy)
        {
            ExportItem result = null;
            var sb = new StringBuilder();
            sb.Append("exporting item: ");

            var cadToy = physToy as CADToy;
            if (cadToy != null)
            {
                if (cadToy.Model != null)
                {
                    result = new ExportItemCAD() { Model = cadToy.Model };
                    sb.Append("CAD: ");
                }
            }
            else if (physToy is CloudToy)
            {
                // no export for cloud toys
            }
            else
            {
                var frameToy = physToy as FrameToy;
                if (frameToy != null)
                {
                    if (frameToy.Frame != null)
                    {
                        result = new ExportItemFrame() { Frame = new NTransform(frameToy.Frame) };
                        sb.Append("Frame: ");
                    }
                }
                else
                {
                    var meshToy = physToy as MeshToy;
                    if (meshToy != null)
                    {
                        result = new ExportItemMesh() { MeshData = meshToy.GetMeshCopy() };
                        sb.Append("Mesh: ");
                    }
                    else
                    {
                        var pointToy = physToy as PointToy;
                        if (pointToy != null)
                        {
                            if (pointToy.Point != null)
                            {
                                result = new ExportItemPoint() { Pt = new NVector(pointToy.Point) };
                                sb.Append("Point: ");
                            }
                        }
                        else
                        {
                            if (physToy.GetGeometry() != null)
                            {
                                result = new ExportItemGeom() { Geom = physToy.GetGeometry() };
                                sb.Append("Geom: " + ((ExportItemGeom)result).Geom.GetType().Name + ": ");
                            }
                        }
                    }
                }
            }

            // The toy's name is set only when an item was produced.
            if (result != null)
            {
                result.Name = physToy.Name;
                sb.Append(result.Name);
            }
            
            return result;
        }
    }
}
