namespace UI.Interfaces.UI
{
    /// <summary>Makes toolkit thickness values from <see cref="Thickness"/> and back (UI.WpfCore.Services.ThicknessService).</summary>
    public interface IThicknessService
    {
        object Generate(double left, double top, double right, double bottom);
        object Generate(double uniformLength);
        object Generate(Thickness thickness);
        object Empty();
        Thickness ToThickness(object windowsThickness);
    }
}
