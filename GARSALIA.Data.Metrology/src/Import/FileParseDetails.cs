/*
 * Holds the settings that FileImporter uses to split and parse a text file. It maps the delimiter,
 * decimal-mark and thousands-separator choices to the strings used for splitting and number
 * parsing, and falls back to defaults for unset or unlisted values.
 */
using GARSALIA.Core;
using System.Collections.Generic;

namespace GARSALIA.Data.Metrology.Import
{
    public class FileParseDetails
    {
        /// <summary>
        /// A line whose first character appears in this string is skipped as a comment.
        /// </summary>
        public string CommentCharacters = "#/\\$'<>?*[]&";
        public UnitsProfile FileUnits = new UnitsProfile();
        public ImportType ImportType;
        /// <summary>
        /// LinesToSkip counts leading lines to drop. A LinesToImport of 0 means no limit; otherwise
        /// it caps the physical line count, skipped lines included.
        /// </summary>
        public int LinesToSkip;
        public DelimeterType DelimeterType;
        public string OtherDelimiter;
        /// <summary>
        /// The order of fields matches the file's columns.
        /// </summary>
        public List<ImportField> FieldsToImport;
        public DecimalMark DecimalMark;
        public ThousandsSeparator ThousandsSeparator;
        public int LinesToImport;

        public FileParseDetails()
        {
            FieldsToImport = new List<ImportField>();
        }

        public string GetDelimiter()
        {
            switch (this.DelimeterType)
            {
                case DelimeterType.Comma:
                    return ",";
                case DelimeterType.Space:
                    return " ";
                case DelimeterType.Tab:
                    return "\t";
                // Other with an empty OtherDelimiter falls back to a comma, as does any unlisted
                // delimiter type.
                case DelimeterType.Other:
                    if (!string.IsNullOrEmpty(OtherDelimiter))
                        return OtherDelimiter;
                    return ",";
            }

            return ",";
        }

        public string GetDecimalMark()
        {
            switch (this.DecimalMark)
            {
                case DecimalMark.Comma:
                    return ",";
                case DecimalMark.Point:
                    return ".";
                case DecimalMark.Single_Quote:
                    return "'";
            }

            return ".";
        }

        public string GetThousandsSeperator()
        {
            switch (this.ThousandsSeparator)
            {
                case ThousandsSeparator.Comma:
                    return ",";
                case ThousandsSeparator.Point:
                    return ".";
                case ThousandsSeparator.Single_Quote:
                    return "'";
                case ThousandsSeparator.Space:
                    return " ";
            }

            // Any unlisted separator yields an empty string, so no grouping character is set.
            return "";
        }
    }
}
