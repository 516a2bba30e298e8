namespace UI.Interfaces.Reports
{
    /// <summary>A field that drawing and report text boxes show (UI.Reporting.Wpf RtbField): its name and what it holds.</summary>
    public interface IRtbField
    {
        string Description { get; }
        string FieldTypeName { get; }
    }

    /// <summary>A field whose text follows the culture (date, time).</summary>
    public interface IRtbCultureDependentField : IRtbField
    {
    }

    /// <summary>A field that shows a unit name (length, angle).</summary>
    public interface IRtbUnitsField : IRtbField
    {
    }
}

namespace UI.Interfaces.Data
{
    /// <summary>A text-box command that acts on several drawing text boxes at once as one undo step.</summary>
    public interface IGarsaliaRadRichTextCommand
    {
    }
}
