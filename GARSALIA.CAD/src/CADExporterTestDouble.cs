/*
 * Stub ICADExporter that reports null instead of a format list, and whose export writes nothing.
 */
using System.Collections.Generic;
using GARSALIA.Core;

namespace GARSALIA.CAD
{
    public class CADExporterTestDouble : ICADExporter
    {
        public List<ExportFormatType> GetSupportedCADExportFormats()
        {
            return null;
        }

        public void ExportToCADFile(string filePath, UnitsProfile sourceUnits, ExportBundle exportBundle,
            UnitsProfile exportUnits)
        {
            
        }
    }
}
