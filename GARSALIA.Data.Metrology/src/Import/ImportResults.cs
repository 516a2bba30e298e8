/*
 * Output of one file read: results and 1-based error line numbers in file order, plus the source
 * name, units and grouping and cancel flags.
 */
using GARSALIA.Core;
using System.Collections.Generic;

namespace GARSALIA.Data.Metrology.Import
{
    public class ImportResults
    {
        public ImportType ImportType;
        public UnitsProfile FileUnits = new UnitsProfile();
        public string SourceName;
        public bool Cancelled;
        public bool ShouldGroupData;

        public List<ImportResultBase> Results = new List<ImportResultBase>();
        public List<uint> Errors = new List<uint>();
    }
}
