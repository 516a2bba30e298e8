using System.Drawing;

namespace UI.Interfaces.UI
{
    /// <summary>Converts colours between System.Drawing and the UI toolkit (UI.WpfCore.Services.ColorService).</summary>
    public interface IColorService
    {
        object FromDrawingColor(Color color);
        Color FromMediaColor(object color);
        Color DesaturateColor(Color inColor, double amount);
        bool IsMediaColor(object color);
    }
}
