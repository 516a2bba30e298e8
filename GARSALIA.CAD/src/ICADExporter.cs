/*
 * Defines what an exporter receives: an ExportBundle with a title and a list of named items, where
 * each ExportItem subclass carries one kind of payload. It also defines the interface that lists
 * supported formats and writes a bundle to a file, given source units and export units.
 */
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.CAD
{
    public class ExportItem
    {
        public string Name { get; set; }
    }

    public class ExportItemGeom : ExportItem
    {
        public GeometryBase Geom { get; set; }
    }

    public class ExportItemPoint : ExportItem
    {
        public NVector Pt { get; set; }
    }

    public class ExportItemCAD : ExportItem
    {
        public CADModel Model { get; set; }
    }

    public class ExportItemFrame : ExportItem
    {
        public NTransform Frame { get; set; }
    }

    public class ExportItemMesh : ExportItem
    {
        public NMesh MeshData { get; set; }
    }

    public class ExportBundle
    {
        public string Title { get; set; }
        /// <summary>
        /// Only ExportBundle can replace the list, but it starts empty, so callers fill it with
        /// Add.
        /// </summary>
        public List<ExportItem> Items { get; private set; } = new List<ExportItem>();
    }

    public interface ICADExporter
    {
        List<ExportFormatType> GetSupportedCADExportFormats();

        void ExportToCADFile(string filePath, UnitsProfile sourceUnits, ExportBundle exportBundle, UnitsProfile exportUnits);
    }
}
