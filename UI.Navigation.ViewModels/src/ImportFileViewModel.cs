/*
 * Runs a file-import dialog in which the user chooses how a text file is parsed, sees a live
 * preview, and on import has those choices stored in the shared import settings profile. The
 * constructor seeds one FileParseDetails and one ImportTargetOptions from
 * OverwriteSettingsProfile<ImportSettings>. Each lazily built bindable reads its value from those
 * objects, writes the user's BuildingValue back, then requests a refresh. Initialize must be
 * called with the file path before use, because it fills the raw text preview and the first parsed
 * preview. ProcessorRefresh re-parses the preview, and OnImport sets UserCancelled to false only
 * after copying the choices into the settings.
 */
using GARSALIA.Core;
using static GARSALIA.Core.UnitOfAngle;
using static GARSALIA.Core.UnitOfLength;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Metrology.Import;
using GARSALIA.Logging;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Interfaces.UI;
using UI.Localization;
using Strings = UI.Localization.Strings;
using UI.Settings;
using UI.Settings.Base;

namespace UI.Navigation.ViewModels
{
    [Export(typeof(IImportFileViewModel))]
    [Export]
    public sealed class ImportFileViewModel : ViewBoss, IImportFileViewModel
    {
        /// <summary>
        /// Backing fields for the bindables below; each stays null until its property is first
        /// read, and is then kept for the life of the view model.
        /// </summary>
        SelectableValue<ImportType> _importTypes;
        BoolValue _importAsMeasurements;
        IntValue _linesToSkip;
        IntIterator _linesToSkipIterator;
        TextValue _commentCharacters;
        SelectableValue<DelimeterType> _delimiterType;
        TextValue _otherDelimiter;
        SelectableValue<GARSALIA.Core.UnitOfLength.UnitType> _fileLengthUnits;
        SelectableValue<GARSALIA.Core.UnitOfAngle.UnitType> _fileAngleUnits;
        SelectableValue<DecimalMark> _decimalMarkValue;
        SelectableValue<ThousandsSeparator> _thousandsValue;
        SelectableValue<InstrumentItem> _instruments;
        SelectableValue<List<ImportField>> _importFormats;

        #region Public ----------------

        /// <summary>
        /// Starts true, so closing by any path other than OnImport, including OnCancel, reports a
        /// cancellation.
        /// </summary>
        public bool UserCancelled { get; private set; } = true;

        public ImportFileViewModel()
            : base(new WindowParameters(null, true, null, true, true), null, true, true, true, true, null)
        {
            // Field initializers run before the constructor body, so _addNewInstrumentItem already
            // exists here and the instrument selector starts on the add-new entry.
            _selectedInstrument = _addNewInstrumentItem;
            // A fresh profile takes its file units from the application's current units profile
            // rather than from what ImportSettings holds by default.
            if (OverwriteSettingsProfile<ImportSettings>.IsNew)
            {
                OverwriteSettingsProfile<ImportSettings>.Instance.FileUnits.AngleUnits = Facade.Settings.UnitsProfile.AngleUnits;
                OverwriteSettingsProfile<ImportSettings>.Instance.FileUnits.LengthUnits = Facade.Settings.UnitsProfile.LengthUnits;
            }
            // Built once and kept for the view model's lifetime; every bindable below reads and
            // writes this single instance.
            CurrentFileParseDetails = OverwriteSettingsProfile<ImportSettings>.Instance.BuildParseDetails();
            CurrentImportTargetOptions = new ImportTargetOptions { ImportAsMeasurements = OverwriteSettingsProfile<ImportSettings>.Instance.ImportAsMeasurements };
        }

        #endregion Public ----------------

        #region IImportFileViewModel ----------------

        #region Header
        /// <summary>
        /// FilePath is only set by Initialize, so the title shows no path before that call.
        /// </summary>
        public override string Title => string.Format(Strings.Import_Text_File___0__, FilePath);
        public FileParseDetails CurrentFileParseDetails { get; }
        public ImportTargetOptions CurrentImportTargetOptions { get; }
        public string FilePath { get; set; }
        #endregion Header

        #region Step 1
        [Refreshable]
        public SelectableValue<ImportType> ImportTypes
        {
            get
            {
                if (_importTypes == null)
                {
                    _importTypes = new SelectableValue<ImportType>(
                        false,
                        () => new List<ImportType> { ImportType.Points, ImportType.CloudPoints, ImportType.PointFeatures },
                        () => CurrentFileParseDetails.ImportType,
                        () => Strings.Import_As)
                    {
                        // Same pattern as the other bindables: copy the user's BuildingValue into
                        // the shared parse details, then request a refresh so the preview reflects
                        // it.
                        OnUserChanged = () =>
                        {
                            CurrentFileParseDetails.ImportType = _importTypes.BuildingValue;
                            Facade.RequestRefresh(this);
                            return null;
                        }
                    };
                    _importTypes.NamerFunc = ((type =>
                        EnumHelper.GetLocalizationKey(type).Translate()));
                }
                return _importTypes;
            }
        }

        [Refreshable]
        public BoolValue ImportAsMeasurements
        {
            get
            {
                if (_importAsMeasurements == null)
                {
                    _importAsMeasurements = new BoolValue(() => Strings.Measurements)
                    {
                        DataSource = () => CurrentImportTargetOptions.ImportAsMeasurements,
                        OnUserChanged = () =>
                        {
                            CurrentImportTargetOptions.ImportAsMeasurements = _importAsMeasurements.BuildingValue;
                            Facade.RequestRefresh(this);
                            return null;
                        }
                    };
                }
                return _importAsMeasurements;
            }
        }

        [Refreshable]
        public IntValue LinesToSkip
        {
            get
            {
                if (_linesToSkip == null)
                {
                    // MinValue 0 keeps negative skip counts out; CommandWhenChanged ignores its
                    // value argument and reads BuildingValue, like the other bindables.
                    _linesToSkip = new IntValue(() => Facade, () => Strings.Skip_the_first)
                    {
                        DataSource = () => CurrentFileParseDetails.LinesToSkip,
                        MinValue = 0,
                        CommandWhenChanged = value =>
                        {
                            CurrentFileParseDetails.LinesToSkip = _linesToSkip.BuildingValue;
                            Facade.RequestRefresh(this);
                            return null;
                        }
                    };
                }
                return _linesToSkip;
            }
        }

        [Refreshable]
        public IntIterator LinesToSkipIterator
        {
            get
            {
                if (_linesToSkipIterator == null)
                {
                    // Wraps LinesToSkip; its callback writes the stepped value straight into the
                    // parse details.
                    _linesToSkipIterator = new IntIterator(Facade, LinesToSkip, value => { CurrentFileParseDetails.LinesToSkip = value; });
                }
                return _linesToSkipIterator;
            }
        }

        [Refreshable]
        public TextValue CommentCharacters
        {
            get
            {
                if (_commentCharacters == null)
                {
                    _commentCharacters = new TextValue(() => Facade, () => Strings.Comment_Characters)
                    {
                        DataSource = () => CurrentFileParseDetails.CommentCharacters,
                        OnUserChanged = () =>
                        {
                            CurrentFileParseDetails.CommentCharacters = _commentCharacters.BuildingValue;
                            Facade.RequestRefresh(this);
                            return null;
                        }
                    };
                }
                return _commentCharacters;
            }
        }

        [Refreshable]
        public SelectableValue<DelimeterType> DelimiterType
        {
            get
            {
                if (_delimiterType == null)
                {
                    _delimiterType = new SelectableValue<DelimeterType>(
                        false,
                        () =>
                            new List<DelimeterType>
                            {
                                DelimeterType.Tab, DelimeterType.Comma, DelimeterType.Space, DelimeterType.Other
                            },
                        () => CurrentFileParseDetails.DelimeterType,
                        () => Strings.Delimiter)
                    {
                        OnUserChanged = () =>
                        {
                            CurrentFileParseDetails.DelimeterType = _delimiterType.BuildingValue;

                            // OtherDelimiter's VisibilityCheck reads this selection, so it is
                            // refreshed here before the refresh of the whole view model.
                            OtherDelimiter.ProcessorRefresh();
                            Facade.RequestRefresh(this);
                            return null;
                        }
                    };
                    _delimiterType.NamerFunc = ((type =>
                        EnumHelper.GetLocalizationKey(type).Translate()));
                }
                return _delimiterType;
            }
        }

        [Refreshable]
        public TextValue OtherDelimiter
        {
            get
            {
                if (_otherDelimiter == null)
                {
                    _otherDelimiter = new TextValue(() => Facade, () => Strings.Other)
                    {
                        DataSource = () => CurrentFileParseDetails.OtherDelimiter ?? "",
                        VisibilityCheck = () => DelimiterType.CurrentSelection == GARSALIA.Data.Metrology.Import.DelimeterType.Other,
                        OnUserChanged = () =>
                        {
                            CurrentFileParseDetails.OtherDelimiter = _otherDelimiter.BuildingValue;
                            Facade.RequestRefresh(this);
                            return null;
                        }
                    };
                }
                return _otherDelimiter;
            }
        }

        [Refreshable]
        public SelectableValue<GARSALIA.Core.UnitOfLength.UnitType> FileLengthUnits
        {
            get
            {
                if (_fileLengthUnits == null)
                {
                    _fileLengthUnits = new SelectableValue<GARSALIA.Core.UnitOfLength.UnitType>(
                        false,
                        () => new List<GARSALIA.Core.UnitOfLength.UnitType>((GARSALIA.Core.UnitOfLength.UnitType[])Enum.GetValues(typeof(GARSALIA.Core.UnitOfLength.UnitType))),
                        () => CurrentFileParseDetails.FileUnits.LengthUnits,
                        () => Strings.Length,
                        DisplayPropertyTooltip.None,
                        null,
                        v => v.GetLocalizationKey(false).Translate())
                    {
                        OnUserChanged = () =>
                        {
                            CurrentFileParseDetails.FileUnits.LengthUnits = _fileLengthUnits.BuildingValue;
                            Facade.RequestRefresh(this);
                            return null;
                        }
                    };
                }
                return _fileLengthUnits;
            }
        }

        [Refreshable]
        public SelectableValue<GARSALIA.Core.UnitOfAngle.UnitType> FileAngleUnits
        {
            get
            {
                if (_fileAngleUnits == null)
                {
                    _fileAngleUnits = new SelectableValue<GARSALIA.Core.UnitOfAngle.UnitType>(
                        false,
                        () => new List<GARSALIA.Core.UnitOfAngle.UnitType>((GARSALIA.Core.UnitOfAngle.UnitType[])Enum.GetValues(typeof(GARSALIA.Core.UnitOfAngle.UnitType))),
                        () => CurrentFileParseDetails.FileUnits.AngleUnits,
                        () => Strings.Angle)
                    {
                        OnUserChanged = () =>
                        {
                            CurrentFileParseDetails.FileUnits.AngleUnits = _fileAngleUnits.BuildingValue;
                            Facade.RequestRefresh(this);
                            return null;
                        }
                    };
                    _fileAngleUnits.NamerFunc = ((type =>
                        EnumHelper.GetLocalizationKey(type, false).Translate()));
                }
                return _fileAngleUnits;
            }
        }

        [Refreshable]
        public SelectableValue<DecimalMark> DecimalMarkValue
        {
            get
            {
                if (_decimalMarkValue == null)
                {
                    _decimalMarkValue = new SelectableValue<DecimalMark>(
                        false,
                        () => new List<DecimalMark> { DecimalMark.Point, DecimalMark.Comma, DecimalMark.Single_Quote },
                        () => CurrentFileParseDetails.DecimalMark,
                        () => Strings.Decimal)
                    {
                        OnUserChanged = () =>
                        {
                            CurrentFileParseDetails.DecimalMark = _decimalMarkValue.BuildingValue;

                            Facade.RequestRefresh(this);
                            return null;
                        }
                    };
                    _decimalMarkValue.NamerFunc = ((type =>
                        EnumHelper.GetLocalizationKey(type).Translate()));
                }
                return _decimalMarkValue;
            }
        }

        [Refreshable]
        public SelectableValue<ThousandsSeparator> ThousandsValue
        {
            get
            {
                if (_thousandsValue == null)
                {
                    _thousandsValue = new SelectableValue<ThousandsSeparator>(
                        false,
                        () =>
                            new List<ThousandsSeparator>
                            {
                                ThousandsSeparator.None, ThousandsSeparator.Comma, ThousandsSeparator.Single_Quote, ThousandsSeparator.Space, ThousandsSeparator.Point
                            },
                        () => CurrentFileParseDetails.ThousandsSeparator,
                        () => Strings.Thousands)
                    {
                        OnUserChanged = () =>
                        {
                            CurrentFileParseDetails.ThousandsSeparator = _thousandsValue.BuildingValue;
                            Facade.RequestRefresh(this);
                            return null;
                        }
                    };
                    _thousandsValue.NamerFunc = ((type =>
                        EnumHelper.GetLocalizationKey(type).Translate()));
                }
                return _thousandsValue;
            }
        }

        /// <summary>
        /// Holds the chosen instrument here rather than in the parse details, since it feeds
        /// CurrentImportTargetOptions.
        /// </summary>
        InstrumentItem _selectedInstrument;
        /// <summary>
        /// A single instance that AllInstruments inserts into every rebuilt list, so the default
        /// selection is always among the options.
        /// </summary>
        InstrumentItem _addNewInstrumentItem = new InstrumentItem(null, Strings.Add_New_Instrument);

        List<InstrumentItem> AllInstruments
        {
            get
            {
                // Rebuilt from the facade's current instrument toys on every read, so instruments
                // added while the dialog is open show up after a refresh.
                var allInstruments = Facade.AllToyViewModelsOfType<InstrumentToyViewModelBase>().Select(i => new InstrumentItem(i, null)).ToList();

                //add option for a new instrument to the top of the list.
                allInstruments.Insert(0, _addNewInstrumentItem);

                return allInstruments;
            }
        }
        [Refreshable]
        public SelectableValue<InstrumentItem> Instruments
        {
            get
            {
                if (_instruments == null)
                {
                    _instruments = new SelectableValue<InstrumentItem>(
                        false,
                        () => AllInstruments,
                        () => _selectedInstrument,
                        () => Strings.Instrument)
                    {
                        OnUserChanged = () =>
                        {
                            // The chosen item's Toy becomes the measurement target of the import.
                            _selectedInstrument = _instruments.BuildingValue;

                            CurrentImportTargetOptions.MeasurementInstrument = _selectedInstrument.Toy;

                            Facade.RequestRefresh(this);
                            return null;
                        },
                        VisibilityCheck = () => ImportAsMeasurements.BuildingValue
                    };
                }
                return _instruments;
            }
        }

        [Refreshable]
        public SelectableValue<List<ImportField>> ImportFormats
        {
            get
            {
                if (_importFormats == null)
                {
                    // The options are the settings profile's own format list, so adding or
                    // removing formats there changes what this selector offers after a refresh.
                    _importFormats = new SelectableValue<List<ImportField>>(
                        true,
                        () => OverwriteSettingsProfile<ImportSettings>.Instance.ImportFormats,
                        () => CurrentFileParseDetails.FieldsToImport,
                        () => Strings.Format)
                    {
                        OnUserChanged = () =>
                        {
                            CurrentFileParseDetails.FieldsToImport = _importFormats.BuildingValue;
                            Facade.RequestRefresh(this);
                            return null;
                        }
                    };
                }
                return _importFormats;
            }
        }

        public string ErrorsInDataRead { get; set; }
        public string RawPreview { get; set; }
        public List<object> ImportPreviewResults { get; set; }
        /// <summary>
        /// Reports 0 before the first preview, when ImportPreviewResults is still null.
        /// </summary>
        public int NumberPreviewResults => ImportPreviewResults?.Count ?? 0;
        /// <summary>
        /// Labelled with the application's length units because PreviewResults converts each row
        /// into Facade.Settings.UnitsProfile, not into the file's units.
        /// </summary>
        public string PreviewTitle => Strings.Preview + " (" + Facade.Settings.UnitsProfile.LengthUnits.GetLocalizationKey(false).Translate() + ")";

        #endregion Step 1

        #region Footer
        /// <summary>
        /// Closes without touching UserCancelled, which stays true.
        /// </summary>
        public ICommand OnCancel => new DelegateCommand(ForceClose);
        /// <summary>
        /// A new command is created on each access to this property.
        /// </summary>
        public ICommand OnImport => new AsyncDelegateCommand(async _ =>
        {
            // PointFeatures imports skip the size scan; other import types scan the file and may
            // show the warning.
            if (CurrentFileParseDetails.ImportType != ImportType.PointFeatures &&
                CheckForLargePointImport())
            {
                if (Injector.GetInstance<IGarsaliaMessageBoxService>().ShowCustom(new GarsaliaMessageBox
                {
                    Title = Strings.Performance_Warning,
                    Header = Strings.Large_Point_Import,
                    Message = Strings.Large_Point_Import_Message,
                    IconResource = "ExclamationIconForDialog",
                    MiddleButton = DialogButton.Yes,
                    MiddleButtonShortcut = 'O',
                    RightButton = DialogButton.No,
                    RightButtonShortcut = 'C',
                    CancelButton = DialogButton.No,
                    DefaultButton = DialogButton.No
                }) == DialogButton.No)
                {
                    // Answering No leaves the dialog open with nothing saved.
                    return;
                }
            }

            // PreviewResults leaves LinesToImport at 20, so it is reset here before the parse
            // details are passed on.
            CurrentFileParseDetails.LinesToImport = 0;

            // Copies each choice into the settings profile so the next dialog starts from them;
            // LinesToImport is not among the values copied.
            OverwriteSettingsProfile<ImportSettings>.Instance.ImportAsMeasurements = CurrentImportTargetOptions.ImportAsMeasurements;
            OverwriteSettingsProfile<ImportSettings>.Instance.CommentCharacters = CurrentFileParseDetails.CommentCharacters;
            OverwriteSettingsProfile<ImportSettings>.Instance.DecimalMark = CurrentFileParseDetails.DecimalMark;
            OverwriteSettingsProfile<ImportSettings>.Instance.DelimeterType = CurrentFileParseDetails.DelimeterType;
            // MakeCopy gives the settings their own FileUnits object, so later edits to the parse
            // details' units do not change the stored one.
            OverwriteSettingsProfile<ImportSettings>.Instance.FileUnits = CurrentFileParseDetails.FileUnits.MakeCopy();
            OverwriteSettingsProfile<ImportSettings>.Instance.ImportType = CurrentFileParseDetails.ImportType;
            OverwriteSettingsProfile<ImportSettings>.Instance.LinesToSkip = CurrentFileParseDetails.LinesToSkip;
            OverwriteSettingsProfile<ImportSettings>.Instance.OtherDelimiter = CurrentFileParseDetails.OtherDelimiter?.ToString() ?? "";
            OverwriteSettingsProfile<ImportSettings>.Instance.SelectedImportFormat = CurrentFileParseDetails.FieldsToImport;
            OverwriteSettingsProfile<ImportSettings>.Instance.ThousandsSeparator = CurrentFileParseDetails.ThousandsSeparator;

            // Set before ForceClose so the caller sees a completed import.
            UserCancelled = false;

            ForceClose();
        });

        public ICommand OnAddFormat => new AsyncDelegateCommand(async _ =>
         {
             // The refresh after the editor closes lets ImportFormats reload the list, which may
             // have changed.
             var imvm = new ImportFormatEditorViewModel();
             await imvm.Show();
             Facade.RequestRefresh(this);
         });
        public ICommand OnRemoveFormat => new DelegateCommand(() =>
        {
            // Removes the current selection from the settings list and saves at once; OnImport
            // assigns settings without calling Save here.
            OverwriteSettingsProfile<ImportSettings>.Instance.ImportFormats.Remove(ImportFormats.CurrentSelection);
            OverwriteSettingsProfile<ImportSettings>.Save();
            Facade.RequestRefresh(this);
        });

        public ICommand RestoreDefaultFormats => new DelegateCommand(() =>
        {
            // Resets the format list to its defaults; no Save call is made here.
            OverwriteSettingsProfile<ImportSettings>.Instance.DefaultImportFormats();
            Facade.RequestRefresh(this);
        });

        #endregion Footer
        #endregion IImportFileViewModel ----------------


        /// <summary>
        /// Returns false for a binary file, leaving both previews empty; otherwise fills RawPreview
        /// and the first parsed preview, and returns true.
        /// </summary>
        public bool Initialize(string filePath)
        {
            FilePath = filePath;

            if (ImportFileUserAction.IsBinaryFile(FilePath))
            {
                return false;
            }

            using (var sr = new StreamReader(filePath, Encoding.UTF8))
            {
                string line = null;
                // Starts at 1 and is incremented inside the loop test.
                uint count = 1;
                // The line is read before count is tested: appended lines see count 1 to 39, and
                // on the 40th read count is 40, so at most 39 lines are appended and the 40th is
                // read but not shown.
                while ((line = sr.ReadLine()) != null && count++ < 40)
                {
                    RawPreview += line + "\n";
                }
                // Adds "..." only if data remains after the 40th line; a file of exactly 40 lines
                // ends without it.
                if (!sr.EndOfStream)
                {
                    RawPreview += "...";
                }
            }

            PreviewResults();
            return true;
        }


        /// <summary>
        /// Re-parses first so the preview properties already hold their new values when the base
        /// refresh runs.
        /// </summary>
        public override void ProcessorRefresh()
        {
            PreviewResults();
            base.ProcessorRefresh();
        }

        void PreviewResults()
        {
            var importer = new FileImporter();
            // Limits the preview parse; OnImport resets this value before closing.
            CurrentFileParseDetails.LinesToImport = 20;
            var previewImport = importer.ReadData(FilePath, CurrentFileParseDetails, null, null);
            // Each parsed result becomes a preview row built from the chosen fields, the file's
            // units and the application's units profile, boxed to fit List<object>.
            ImportPreviewResults = previewImport.Results.Select(r => (object)r.GeneratePreviewForData(CurrentFileParseDetails.FieldsToImport, CurrentFileParseDetails.FileUnits, Facade.Settings.UnitsProfile.UnitsProfile)).ToList();
            // Only the number of rejected lines is shown, not the lines themselves.
            ErrorsInDataRead = previewImport.Errors.Count > 0
                ? string.Format(Strings.Skipped__0__lines_that_did_not_match_the_specified_format_, previewImport.Errors.Count)
                : "";

            // These properties have plain auto setters that raise nothing, so change notification
            // is raised here by hand.
            RaisePropertyChanged(nameof(ImportPreviewResults));
            RaisePropertyChanged(nameof(NumberPreviewResults));
            RaisePropertyChanged(nameof(ErrorsInDataRead));
        }

        /// <summary>
        /// Returns true when the file holds more than LinesToSkip + 1000 non-comment lines,
        /// scanning raw bytes in 1 MiB chunks and stopping as soon as that count is passed.
        /// </summary>
        private bool CheckForLargePointImport()
        {
            int lineCount = 0;

            // Stack exchange question http://stackoverflow.com/questions/1015246/how-to-get-file-count-lines-of-very-large-files
            var minimumBuffer = new byte[1024 * 1024];
            // eolCharacter locks to the first '\n' or '\r' seen; firstCharOnNewLine holds the
            // first non-line-end character of the current line, '\0' while none has been seen.
            char eolCharacter = '\0', firstCharOnNewLine = '\0';

            // Counts the line that just ended unless its first character is a comment character,
            // then clears the first character for the next line; blank lines keep '\0' and are
            // counted unless '\0' is among the comment characters.
            void DetectedEOL()
            {
                if (!CurrentFileParseDetails.CommentCharacters.Contains(firstCharOnNewLine))
                {
                    lineCount++;
                }
                firstCharOnNewLine = '\0';
            }

            // For example, LinesToSkip 5 gives a limit of 1005, and the result is true once 1006
            // lines are counted.
            var maxLinesToRead = CurrentFileParseDetails.LinesToSkip + 1000;
            int bytesRead;
            var file = File.OpenRead(FilePath);
            while (lineCount <= maxLinesToRead && (bytesRead = file.Read(minimumBuffer, 0, minimumBuffer.Length)) > 0)
            {
                for (var i = 0; i < bytesRead; ++i)
                {
                    // Each byte is cast on its own, so a multi-byte UTF-8 character never matches;
                    // only single-byte comment characters are recognised.
                    var c = (char)minimumBuffer[i];

                    // Once locked, only this character ends a line: in a CRLF file '\r' locks
                    // first, and each following '\n' falls to the next branch, where it is neither
                    // counted nor taken as a line's first character.
                    if (eolCharacter != '\0' && c == eolCharacter)
                    {
                        DetectedEOL();
                        if (lineCount <= maxLinesToRead)
                        {
                            continue;
                        }
                        // Leaves the byte loop; the while test then fails because lineCount is
                        // past the limit.
                        break;
                    }

                    if (c == '\n' || c == '\r')
                    {
                        if (eolCharacter == '\0')
                        {
                            // The first line-end character seen decides the line ending for the
                            // rest of the scan.
                            eolCharacter = c;
                            DetectedEOL();
                        }
                    }
                    else
                    {
                        if (firstCharOnNewLine == '\0')
                        {
                            firstCharOnNewLine = c;
                        }
                    }

                }
            }
            // The stream is closed only here, after the scan completes.
            file.Close();

            // A last line with no trailing line-end character is never counted.
            return lineCount > maxLinesToRead;
        }
    }
}
