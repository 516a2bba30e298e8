using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology.Import;
using UI.Interfaces.UI;

namespace UI.Interfaces.Data
{
    /// <summary>A report toy's view model (UI.BusinessLogic ReportToyViewModel).</summary>
    public interface IReportToyViewModel : IToyViewModel
    {
    }

    /// <summary>A report item's options toy view model (UI.BusinessLogic ReportItemOptionsToyViewModel).</summary>
    public interface IReportItemOptionsToyViewModel : IToyViewModel
    {
    }

    /// <summary>Writes a report toy out as a file (UI.Reporting.Wpf ReportGenerator).</summary>
    public interface IReportGenerator
    {
        /// <returns>The path of the file written.</returns>
        string GenerateReport(IReportToyViewModel reportToyViewModel, string reportFileName = "");
    }

    /// <summary>Makes report providers for toys (UI.Reporting.Wpf ReportProviderFactory).</summary>
    public interface IReportProviderFactory
    {
        /// <returns>A new provider for the toy's type, or null when the toy cannot be reported.</returns>
        object GetNewProviderFromObjectType(Toy toy, IFacade facade);
    }

    /// <summary>The text-file import dialog (UI.Navigation ImportFileViewModel).</summary>
    public interface IImportFileViewModel : IViewBoss
    {
        /// <returns>False when the file cannot be read for import.</returns>
        bool Initialize(string filePath);
        bool UserCancelled { get; }
        string FilePath { get; set; }
        FileParseDetails CurrentFileParseDetails { get; }
        ImportTargetOptions CurrentImportTargetOptions { get; }
    }
}
