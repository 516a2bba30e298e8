/*
 * Exposes a file import to scripts as string and numeric properties that mirror the import
 * command's parse details and target options. The constructor seeds these properties from the
 * import settings profile. OnGetCommandFromThis parses the strings back into enum values to build
 * an ImportFileCommand. OnSetThisFromCommand copies an existing command's path, parse details,
 * target options and first created parent back onto the properties. Helper supplies autocomplete
 * lists from the enums and the profile's saved column formats, with descriptions from
 * EnumValueToDescription.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using GARSALIA.Data.Metrology.Import;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Scripting;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;

namespace IN_UserScripts.Actions
{
  /// <summary>
  /// File Import
  /// </summary>
  [ExposeToScripting(Description = "File Import.")]
  public class IN_ImportPoints : ScriptingCommandWithFacade<ImportFileCommand>
  {
    public IN_ImportPoints()
    {
      // Property initializers run before this body, so the initial values on Angle, Distance and
      // CommentCharacters are replaced by the profile's values.
      ParseDetailsToProperties(OverwriteSettingsProfile<ImportSettings>.Instance.BuildParseDetails());
    }

    [InputAttribute("The absolute file path to import.")]
    public string FilePath { get; set; }

    [InputAttribute("Parent for imported points.")]
    public IN_Data Parent { get; set; }

    [InputAttribute("Format type - Points, CloudPoints, or PointFeatures")]
    public string Type { get; set; }

    protected override void OnSetThisFromCommand(ImportFileCommand cmd)
    {
      if (cmd == null)
        return;

      // Only the first created cubby becomes Parent; when none were created, Parent keeps whatever
      // value it had.
      List<IN_Data> parentResults = cmd.NewCubbiesCreated?.Select(i => i.GetToy().Wrap()).ToList();
      if (parentResults?.Count > 0)
        Parent = parentResults[0];

      FilePath = cmd.FilePath;
      // Every parse-related property is overwritten here, including any value a script set
      // earlier.
      ParseDetailsToProperties(cmd.ParseDetails);
      var t = cmd.TargetOptions;
      ImportAsMeasurements = t.ImportAsMeasurements;
      Instrument = t.MeasurementInstrument.Wrap();
    }

    protected override ImportFileCommand OnGetCommandFromThis()
    {
      // The unwrapped parent is passed to the command through GetFirstHolderOfMe at the end; a
      // null Parent passes null.
      var parent = Parent?.Object;
      var cmdOptions = new FileParseDetails();
      // Each unparsable or empty setting silently falls back to a fixed default (point, comma, degree,
      // inch, Points) rather than failing, so a misspelled value imports with those defaults.
      cmdOptions.DecimalMark = Enum.TryParse(DecimalSeparator, out DecimalMark d) ? d : DecimalMark.Point;
      cmdOptions.DelimeterType = Enum.TryParse(Delimiter, out DelimeterType db) ? db : DelimeterType.Comma;
      // Each profile format is joined with commas, the same join used by ParseDetailsToProperties
      // and Helper, so a format with elements A, B and C matches only "A,B,C" with no spaces. When
      // nothing matches, FieldsToImport is null.
      cmdOptions.FieldsToImport = OverwriteSettingsProfile<ImportSettings>.Instance.ImportFormats.FirstOrDefault(f => string.Join(",", f) == SelectedColumnFormat);
      cmdOptions.FileUnits.AngleUnits = GARSALIA.Core.UnitOfAngle.TryParse(Angle, out var a) ? a : GARSALIA.Core.UnitOfAngle.UnitType.Degree;
      cmdOptions.FileUnits.LengthUnits = GARSALIA.Core.UnitOfLength.TryParse(Distance, out var l) ? l : GARSALIA.Core.UnitOfLength.UnitType.Inch;
      cmdOptions.ImportType = Enum.TryParse(Type, out ImportType it) ? it : ImportType.Points;
      cmdOptions.ThousandsSeparator = Enum.TryParse(ThousandsSeparator, out ThousandsSeparator t) ? t : GARSALIA.Data.Metrology.Import.ThousandsSeparator.Comma;
      cmdOptions.CommentCharacters = CommentCharacters;
      cmdOptions.LinesToSkip = LinesToSkip;
      cmdOptions.OtherDelimiter = OtherDelimiter;
      var targetOptions = new ImportTargetOptions();
      targetOptions.ImportAsMeasurements = ImportAsMeasurements;
      // A missing Instrument, or an object that is not an Instrument, leaves MeasurementInstrument
      // null.
      targetOptions.MeasurementInstrument = Instrument?.Object?.GetToy() as GARSALIA.Data.Metrology.Instrument;
      return new ImportFileCommand(Facade, FilePath, cmdOptions, targetOptions, parent?.GetToy().GetFirstHolderOfMe());
    }

    /// <summary>
    /// Converts parse details into the properties' string form. Enum values go through ToString, so
    /// the names match what Enum.TryParse reads back in OnGetCommandFromThis. The field list is
    /// joined with commas.
    /// </summary>
    void ParseDetailsToProperties(FileParseDetails parseDetails)
    {
      Angle = parseDetails.FileUnits.AngleUnits.ToString();
      CommentCharacters = parseDetails.CommentCharacters;
      Type = parseDetails.ImportType.ToString();
      Delimiter = parseDetails.DelimeterType.ToString();
      OtherDelimiter = parseDetails.OtherDelimiter;
      Distance = parseDetails.FileUnits.LengthUnits.ToString();
      LinesToSkip = parseDetails.LinesToSkip;
      DecimalSeparator = parseDetails.DecimalMark.ToString();
      ThousandsSeparator = parseDetails.ThousandsSeparator.ToString();
      // This joined form is the key OnGetCommandFromThis uses to find the format again in the
      // profile.
      SelectedColumnFormat = string.Join(",", parseDetails.FieldsToImport);
    }

    [InputAttribute("Angle type (Degrees, Radian, Gons, Milliradians, or Arcseconds)")]
    public string Angle { get; set; } = "Degrees";

    [InputAttribute("Delimiter (Comma, Space, Tab or Other")]
    public string Delimiter { get; set; }

    [InputAttribute("Custom character as a delimiter for data.")]
    public string OtherDelimiter { get; set; }

    [InputAttribute("Length type (Inches, Meters, Centimeters, or Millimeters)")]
    public string Distance { get; set; } = "Inches";

    [InputAttribute("Any character(s) that indicate a commented line. Defaults to '#/\\$'<>?*[]&'")]
    public string CommentCharacters { get; set; } = "#/\\$'<>?*[]&";

    [InputAttribute("Decimals separator - '.' or ','.  Defaults to '.'")]
    public string DecimalSeparator { get; set; }

    [InputAttribute("Thousands separator - none, ',', ' ', single quote, or '.'.  Defaults to ','")]
    public string ThousandsSeparator { get; set; }

    [InputAttribute("Number of lines to initially skip in the file before import begins.")]
    public int LinesToSkip { get; set; }

    [InputAttribute("Format of columns to parse, e.g. [Name] [X] [Y] [Z]. UseCommandDelimiter, UseSpaceDelimiter, etc. to set how to delimit the columns")]
    public string SelectedColumnFormat { get; set; }

    [InputAttribute("Import the data as measurements.")]
    public bool ImportAsMeasurements { get; set; }

    [InputAttribute("Instrument assigned to the measurements.")]
    public IN_Data Instrument { get; set; }

    [AutoComplete]
    public static AutoCompleteItems Helper(string propertyName)
    {
      if (propertyName == "Angle")
      {
        var anglesUnitTypes = new AutoCompleteItem(typeof(string));
        anglesUnitTypes.AddRange(EnumsToValueDetails<GARSALIA.Core.UnitOfAngle.UnitType>());
        return new AutoCompleteItems { anglesUnitTypes };
      }
      if (propertyName == "Distance")
      {
        var distanceUnitTypes = new AutoCompleteItem(typeof(string));
        distanceUnitTypes.AddRange(EnumsToValueDetails<GARSALIA.Core.UnitOfLength.UnitType>());
        return new AutoCompleteItems { distanceUnitTypes };
      }
      if (propertyName == "Delimiter")
      {
        var delimiterTypes = new AutoCompleteItem(typeof(string));
        delimiterTypes.AddRange(EnumsToValueDetails<DelimeterType>());
        return new AutoCompleteItems { delimiterTypes };
      }
      if (propertyName == "DecimalSeparator")
      {
        var decimalMarkTypes = new AutoCompleteItem(typeof(string));
        decimalMarkTypes.AddRange(EnumsToValueDetails<DecimalMark>());
        return new AutoCompleteItems { decimalMarkTypes };
      }
      if (propertyName == "ThousandsSeparator")
      {
        var thousandSepTypes = new AutoCompleteItem(typeof(char));
        thousandSepTypes.AddRange(EnumsToValueDetails<ThousandsSeparator>());
        return new AutoCompleteItems { thousandSepTypes };
      }
      if (propertyName == "Type")
      {
        var typeTypes = new AutoCompleteItem(typeof(string));
        typeTypes.AddRange(EnumsToValueDetails<ImportType>());
        return new AutoCompleteItems { typeTypes };
      }
      if (propertyName == "SelectedColumnFormat")
      {
        var options = new AutoCompleteItem(typeof(string));
        options.AddRange(OverwriteSettingsProfile<ImportSettings>.Instance.ImportFormats.Select(i => new ValueDetail() { Value = string.Join(",", i) }));
        return new AutoCompleteItems { options };
      }
      return null;
    }

    /// <summary>
    /// Yields one entry per value of TEnum. Value holds the name that OnGetCommandFromThis can
    /// parse, and Description holds the translated localization key.
    /// </summary>
    internal static IEnumerable<ValueDetail> EnumsToValueDetails<TEnum>()
    {
      return Enum.GetValues(typeof(TEnum)).OfType<TEnum>().Select(b => new ValueDetail()
      {
        Value = b.ToString(),
        Description = EnumValueToDescription(b.GetType(), b.ToString()).Translate()
      });
    }

    /// <summary>
    /// Maps an enum type and value name to a localization key. Length and angle units pass false to
    /// GetLocalizationKey, while the other types use its default. An unsupported type or an
    /// unparsable name gives an empty string, which EnumsToValueDetails still passes to Translate.
    /// </summary>
    internal static string EnumValueToDescription(Type enumType, string enumValue)
    {
      if (enumType == typeof(GARSALIA.Core.UnitOfLength.UnitType) && Enum.TryParse(enumValue, out GARSALIA.Core.UnitOfLength.UnitType d))
      {
        return EnumHelper.GetLocalizationKey(d, false);
      }

      if (enumType == typeof(GARSALIA.Core.UnitOfAngle.UnitType) && Enum.TryParse(enumValue, out GARSALIA.Core.UnitOfAngle.UnitType l))
      {
        return EnumHelper.GetLocalizationKey(l, false);
      }

      if (enumType == typeof(DelimeterType) && Enum.TryParse(enumValue, out DelimeterType a))
      {
        return EnumHelper.GetLocalizationKey(a);
      }

      if (enumType == typeof(DecimalMark) && Enum.TryParse(enumValue, out DecimalMark e))
      {
        return EnumHelper.GetLocalizationKey(e);
      }

      if (enumType == typeof(ThousandsSeparator) && Enum.TryParse(enumValue, out ThousandsSeparator t))
      {
        return EnumHelper.GetLocalizationKey(t);
      }

      if (enumType == typeof(ImportType) && Enum.TryParse(enumValue, out ImportType s))
      {
        return EnumHelper.GetLocalizationKey(s);
      }

      return "";
    }
  }
}
