/*
 * Declares the open-file dialog as one object that carries both options and results. The caller
 * sets properties such as Filter and Multiselect, calls ShowDialog, then reads FileName or
 * FileNames. ParentWindow is typed object, so the interface names no UI toolkit type.
 */
namespace UI.Injection.Services.Interfaces
{
    /// <summary>The open-file dialog (UI.WpfCore.Services.OpenFileService).</summary>
    public interface IOpenFileService
    {
        object ParentWindow { get; set; }
        bool? ShowDialog();
        string FileName { get; set; }
        string SafeFileName { get; }
        string[] FileNames { get; }
        string Filter { get; set; }
        string InitialDirectory { get; set; }
        string DefaultExt { get; set; }
        bool RestoreDirectory { get; set; }
        bool Multiselect { get; set; }
        string Title { get; set; }
    }
}
