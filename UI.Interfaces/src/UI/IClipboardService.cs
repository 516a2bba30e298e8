namespace UI.Interfaces.UI
{
    /// <summary>The system clipboard (UI.WpfCore.Services.ClipboardService).</summary>
    public interface IClipboardService
    {
        void SetTextAsUnicode(string text);
    }
}
