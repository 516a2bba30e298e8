/*
 * Describes how to parse an imported text file: delimiter, separators, comment tokens, lines to
 * skip, column structure and units.
 */
using System.Collections.Generic;
using LanreFen.FennoVan.Core.Math.Units;

namespace LanreFen.FennoVan.Core.ImportExport
{
    public class ImportFormat
    {
        /// <summary>
        /// Creates empty lists and a new UnitSystem; the enums stay at their zero members, giving a
        /// comma delimiter, a point decimal and no thousands separator.
        /// </summary>
        public ImportFormat()
        {
            this.DataStructureItems = new List<DataStructureItem>();
            this.CommentTokens = new List<string>();
            UnitSystem = new UnitSystem();
        }

        public DelimiterType Delimiter { get; set; }
        public DecimalNumberSeparators DecimalSeparator { get; set; }
        public ThousandsNumberSeparators ThousandsSeparator { get; set; }
        public List<string> CommentTokens { get; set; }
        public int SkipFirstNLines { get; set; }
        public List<DataStructureItem> DataStructureItems { get; set; }
        public UnitSystem UnitSystem { get; set; }
    }
}
