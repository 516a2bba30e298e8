namespace UI.Interfaces.UI
{
    /// <summary>Reads the laid-out size of a toolkit border (UI.WpfCore.Services.BorderHelper).</summary>
    public interface IBorderHelper
    {
        Size GetActualSize(object border);
    }
}
