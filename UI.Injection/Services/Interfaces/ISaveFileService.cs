/*
 * Declares the save-file dialog the same way as the open-file one: properties are set before
 * ShowDialog, and FileName is read after it. FilterIndex chooses which Filter entry starts
 * selected.
 */
namespace UI.Injection.Services.Interfaces
{
    /// <summary>The save-file dialog (UI.WpfCore.Services.SaveFileService).</summary>
    public interface ISaveFileService
    {
        bool? ShowDialog();
        string FileName { get; set; }
        string Filter { get; set; }
        int FilterIndex { get; set; }
        string InitialDirectory { get; set; }
        bool OverwritePrompt { get; set; }
        string DefaultExt { get; set; }
        string PromptTitle { get; set; }
        bool AddExtension { get; set; }
    }
}
