/*
 * Writes the criteria of a list of toys to a CSV file, one row per toy. A static column table,
 * built once from the Criteria.Type enum, fixes the order of every value column, and both the
 * header and each row are laid out against it. Do wraps each toy through the facade and skips toys
 * whose wrapper is not ICriteria. For each remaining toy it fills a row of empty cells through
 * StuffIf, then puts the toy name and geometry type in front. Cells are joined with the current
 * culture's list separator.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Criteria;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Settings;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands {
    public class ExportCriteriaToCsvFileCommand : CommandBase {
        private readonly string _newFilePath;
        private readonly List<Toy> _toys; 
        /// <summary>
        /// Column layout shared by all instances, with one (label, type) pair per value column in
        /// output order. StuffIf finds a cell by the pair's index here, and the header is built
        /// from the same list, which keeps the two aligned.
        /// </summary>
        private static readonly List<Tuple<CriteriaLabel, GARSALIA.Data.Metrology.Criteria.Type>> _table;
        public IEnumerable<Toy> Toys => _toys;

        public string FilePath => _newFilePath;

        static ExportCriteriaToCsvFileCommand() {
            _table = new List<Tuple<CriteriaLabel, GARSALIA.Data.Metrology.Criteria.Type>>();
            // Types are sorted by their names, not by numeric value, so the columns follow the
            // enum names alphabetically.
            foreach (var type in
                Enum
                    .GetValues(typeof(GARSALIA.Data.Metrology.Criteria.Type))
                    .OfType<GARSALIA.Data.Metrology.Criteria.Type>()
                    .OrderBy(a => a.ToString())) {
                if (type == GARSALIA.Data.Metrology.Criteria.Type.None) {
                    continue;
                }
                // A type whose name starts with gdt, in any letter case, gets a single Actual
                // column.
                if (type.ToString().ToLower().StartsWith("gdt")) {
                    _table.Add(new Tuple<CriteriaLabel, GARSALIA.Data.Metrology.Criteria.Type>(CriteriaLabel.Actual, type));
                    continue;
                }
                // Every other type gets one column for each of the first five CriteriaLabel values
                // in the enum's value order. For example, three such types plus two gdt types give
                // 3×5+2 = 17 value columns.
                foreach (CriteriaLabel indicator in Enum.GetValues(typeof(CriteriaLabel)).OfType<CriteriaLabel>().Take(5))
                    _table.Add(new Tuple<CriteriaLabel, GARSALIA.Data.Metrology.Criteria.Type>(indicator, type));
            }
        }

        // e.g. German Excel wants semicolon-separated
        readonly string _delimeter = CultureInfo.CurrentCulture.TextInfo.ListSeparator;


        /// <summary>
        /// Initializes a new instance of the <see cref="ExportCriteriaToCsvFileCommand"/> class.
        /// </summary>
        /// <param name="facade">The facade.</param>
        /// <param name="currentFileName">Current name of the file.</param>
        /// <param name="newFilePath">The new file path.</param>
        /// <param name="toys">The toys.</param>
        public ExportCriteriaToCsvFileCommand(IFacade facade, string currentFileName, string newFilePath, List<Toy> toys)
            : base(facade) {
            _toys = toys;
            _newFilePath = newFilePath;
        }

        public override async Task Do() {
            // FileMode.Create replaces any existing file, and FileShare.Read lets others read the
            // file while it is being written.
            using (var fileStream = File.Open(_newFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
            using (var writer = new StreamWriter(fileStream)) {
                // Write Header
                var header = "Name" + _delimeter + "Geometry Type" + _delimeter +
                    string.Join(
                        _delimeter,
                        _table.Select(r => EnumHelper.GetLocalizationKey(r.Item1).Translate() + " " + EnumHelper.GetLocalizationKey(r.Item2).Translate()));
                writer.WriteLine(header);

                // Write each entry
                var vms = _toys.Select(t => Facade.WaitForToyToBeWrapped(t) as ICriteria).Where(vm => vm != null);
                // Toys whose wrapper is null or not ICriteria are dropped, so there can be fewer
                // rows than toys.
                foreach (var crit in vms) {
                    RowValues row;
                    // Every value column starts as an empty string so StuffIf can assign by table
                    // index. A column with no matching criteria item stays empty.
                    row.values = new List<string>(capacity: _table.Count);
                    for (int i = 0; i < _table.Count; i++) {
                        row.values.Add("");
                    }
                    // Items that are not GDT, angle or length details add nothing to the row.
                    foreach (var item in crit.Criteria.CriteriaItems) {
                        var tag = item.Tag;
                        if (item is CriteriaDetailGDT gdt) {
                            StuffIf(CriteriaLabel.Actual, tag, rawValue: gdt.Actual.DisplayValue.Value, addIt: true, row: ref row);
                        } else if (item is CriteriaDetailAngle angle) {
                            StuffIf(CriteriaLabel.Nominal, tag, rawValue: angle.Nominal.DisplayValue.Value, addIt: true, row: ref row);
                            StuffIf(CriteriaLabel.Actual, tag, rawValue: angle.Actual.DisplayValue.Value, addIt: true, row: ref row);
                            StuffIf(CriteriaLabel.Delta, tag, rawValue: angle.Delta.DisplayValue.Value, addIt: true, row: ref row);
                            // Tolerance cells are filled only when the matching Use flag's
                            // BuildingValue is true.
                            StuffIf(CriteriaLabel.HighTol, tag, rawValue: angle.HighTol.DisplayValue.Value, addIt: angle.UseHighTol.BuildingValue, row: ref row);
                            StuffIf(CriteriaLabel.LowTol, tag, rawValue: angle.LowTol.DisplayValue.Value, addIt: angle.UseLowTol.BuildingValue, row: ref row);
                        } else if (item is CriteriaDetailLength length) {
                            StuffIf(CriteriaLabel.Nominal, tag, rawValue: length.Nominal.DisplayValue.Value, addIt: true, row: ref row);
                            StuffIf(CriteriaLabel.Actual, tag, rawValue: length.Actual.DisplayValue.Value, addIt: true, row: ref row);
                            StuffIf(CriteriaLabel.Delta, tag, rawValue: length.Delta.DisplayValue.Value, addIt: true, row: ref row);
                            StuffIf(CriteriaLabel.HighTol, tag, rawValue: length.HighTol.DisplayValue.Value, addIt: length.UseHighTol.BuildingValue, row: ref row);
                            StuffIf(CriteriaLabel.LowTol, tag, rawValue: length.LowTol.DisplayValue.Value, addIt: length.UseLowTol.BuildingValue, row: ref row);
                        }
                    }

                    // The name and geometry type are inserted only after all values are placed,
                    // because they shift every value two places right, away from the table indexes
                    // StuffIf uses.
                    row.values.Insert(0, crit.GetToy().Name);
                    // A toy that is not a Construction, or has no Behavior, gets an empty geometry
                    // type cell.
                    row.values.Insert(1, (crit.GetToy() as Construction)?.Behavior?.DescriptiveName ?? "");
                    writer.WriteLine(string.Join(_delimeter, row.values));
                }
            }
        }

        protected override bool Undoable => false;

        public override string Description { get => Strings.ExportCriteriaToCSVFile; set { } }

        [StructLayout(LayoutKind.Auto)]
        private struct RowValues {
            public List<string> values;
        }

        /// <summary>
        /// Writes rawValue's text into the column for the (label, tag) pair. A null value, or addIt
        /// false, leaves the cell unchanged.
        /// </summary>
        private static void StuffIf(CriteriaLabel label, GARSALIA.Data.Metrology.Criteria.Type tag, object rawValue, bool addIt, ref RowValues row) {
            if (rawValue == null) {
                return;
            }
            if (addIt) {
                // Tuple compares by its items, so a freshly built tuple finds the equal entry in
                // the table.
                var index = _table.IndexOf(new Tuple<CriteriaLabel, GARSALIA.Data.Metrology.Criteria.Type>(label, tag));
                // A pair with no column throws and ends the export. An example is a tag whose name
                // starts with gdt, given any label but Actual.
                if (index < 0) {
                    throw new ArgumentOutOfRangeException();
                }
                row.values[index] = rawValue.ToString();
            }
        }
    }
}
