/*
 * Application-level defaults for text import: import type, lines to skip, comment characters,
 * delimiter, decimal and thousands marks, file units, and a set of field layouts with one of them
 * selected. Each property keeps its value through the base class's Get/Set. The constructor and
 * the two deserialization hooks keep ImportFormats non-empty. BuildParseDetails snapshots the
 * current choices into a FileParseDetails for the parser.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology.Import;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UI.Settings.Base;

namespace UI.Settings
{
    [Setting(SettingType.Application)]
    public class ImportSettings : OverwriteSettingsProfile<ImportSettings>
    {
        public ImportSettings()
        {
            ImportType = ImportType.Points;
            LinesToSkip = 0;
            CommentCharacters = "#/\\$'<>?*[]&";
            DelimeterType = DelimeterType.Comma;
            DefaultImportFormats();
            FileUnits = new UnitsProfile();
            DecimalMark = DecimalMark.Point;
            ThousandsSeparator = ThousandsSeparator.Comma;
            ImportAsMeasurements = false;
        }

        /// <summary>
        /// Empties the constructor's default layouts before stored data is applied, so a loaded
        /// instance ends up holding only the stored layouts.
        /// </summary>
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            //ensure import formats is empty
            ImportFormats.Clear();
            SelectedImportFormat?.Clear();
        }

        /// <summary>
        /// A blank stored comment string falls back to the constructor's character set, and an
        /// empty layout list is rebuilt with both default layouts.
        /// </summary>
        [OnDeserialized]
        void OnDeserialization(StreamingContext context)
        {
            //clean up
            if (string.IsNullOrWhiteSpace(CommentCharacters))
            {
                CommentCharacters = "#/\\$'<>?*[]&";
            }
            //ensure import formats aren't empty
            if (!ImportFormats.Any())
            {
                DefaultImportFormats();
            }
        }

        #region properties
        public ImportType ImportType
        {
            get { return Get<ImportType>(); }
            set { Set(value); }
        }
        public int LinesToSkip
        {
            get { return Get<int>(); }
            set { Set(value); }
        }
        public string CommentCharacters
        {
            get { return Get<string>(); }
            set { Set(value); }
        }
        public DelimeterType DelimeterType
        {
            get { return Get<DelimeterType>(); }
            set { Set(value); }
        }
        public string OtherDelimiter
        {
            get { return Get<string>(); }
            set { Set(value); }
        }
        /// <summary>
        /// Each inner list is one column layout in file order, for example Name, X, Y, Z.
        /// </summary>
        public List<List<ImportField>> ImportFormats
        {
            get { return Get<List<List<ImportField>>>(); }
            set { Set(value); }
        }
        public List<ImportField> SelectedImportFormat
        {
            get { return Get<List<ImportField>>(); }
            set { Set(value); }
        }
        public UnitsProfile FileUnits
        {
            get { return Get<UnitsProfile>(); }
            set { Set(value); }
        }
        public DecimalMark DecimalMark
        {
            get { return Get<DecimalMark>(); }
            set { Set(value); }
        }
        public ThousandsSeparator ThousandsSeparator
        {
            get { return Get<ThousandsSeparator>(); }
            set { Set(value); }
        }
        public bool ImportAsMeasurements
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }
        #endregion

        private const int _codeSchema = 0;
        /// <summary>
        /// Initialised to the code schema, 0, so a new instance counts as current.
        /// </summary>
        public override ulong FileSchema { get; protected set; } = _codeSchema;
        protected override ulong CodeSchema => _codeSchema;

        /// <summary>
        /// Calls the FileParseDetails constructor and returns
        /// </summary>
        public FileParseDetails BuildParseDetails()
        {
            // FileUnits is copied, so later unit edits here do not reach the returned details.
            // FieldsToImport, by contrast, is the same list object as SelectedImportFormat.
            return new FileParseDetails()
            {
                ImportType = ImportType,
                CommentCharacters = CommentCharacters,
                DecimalMark = DecimalMark,
                DelimeterType = DelimeterType,
                FieldsToImport = SelectedImportFormat,
                FileUnits = FileUnits.MakeCopy(),
                LinesToSkip = LinesToSkip,
                OtherDelimiter = OtherDelimiter,
                ThousandsSeparator = ThousandsSeparator
            };
        }

        public void DefaultImportFormats()
        {
            // The primary layout reads a name and then X, Y, Z on each line; the secondary layout
            // reads only X, Y, Z.
            List<ImportField> primaryImportFormat = new List<ImportField>() { ImportField.Name, ImportField.X, ImportField.Y, ImportField.Z };
            List<ImportField> secondaryImportFormat = new List<ImportField>() { ImportField.X, ImportField.Y, ImportField.Z };
            ImportFormats = new List<List<ImportField>>() { primaryImportFormat, secondaryImportFormat };
            // The selection is the same list object as ImportFormats[0], so editing one edits the
            // other.
            SelectedImportFormat = primaryImportFormat;
        }
    }
}
