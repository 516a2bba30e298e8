namespace UI.Interfaces.Reports
{
    /// <summary>
    /// A user data field shown in report and drawing text boxes (UI.Reporting RtbCustomUserField):
    /// its type name is its key, its value is what the user typed.
    /// </summary>
    public interface IRtbCustomField : IRtbField
    {
        string Value { get; set; }
    }
}

namespace UI.Interfaces.Reports
{
    /// <summary>A data field as a project file keeps it: its key, description and saved value.</summary>
    public interface ISerializableRtbCustomField
    {
        string Description { get; set; }
        string Key { get; set; }
        string SavedValue { get; set; }
    }

    /// <summary>
    /// A drawing text box whose rich text (TextSource, RTF) holds fields that the report fills in:
    /// units, page and page count.
    /// </summary>
    public interface ITextBoxAnnotationVm
    {
        string TextSource { get; set; }
        string LengthUnitsString { get; }
        string AngleUnitsString { get; }
        string PageString { get; }
        string PageTotalString { get; }
    }
}
