/*
 * Converts colours between System.Drawing and WPF media types, passing WPF colours as object so
 * callers need no WPF types, and blends colours toward gray.
 */
using System.Drawing;
using UI.Interfaces.UI;

namespace UI.WpfCore.Services
{
    [System.Composition.Export(typeof(IColorService))]
    [System.Composition.Shared]
    public class ColorService : IColorService
    {
        public object FromDrawingColor(System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public System.Drawing.Color FromMediaColor(object color)
        {
            if (!(color is System.Windows.Media.Color mediaColor))
                return System.Drawing.Color.Empty;

            return System.Drawing.Color.FromArgb(mediaColor.A, mediaColor.R, mediaColor.G, mediaColor.B);
        }

        public Color DesaturateColor(Color inColor, double amount)
        {
            // Weighted luminance; for example, pure red (255,0,0) gives a gray of 0.3 × 255 =
            // 76.5.
            double gray = 0.3 * inColor.R + 0.6 * inColor.G + 0.1 * inColor.B;

            // An amount of 0 keeps the colour and 1 makes it fully gray; for red at 0.5, newR =
            // 255 + 0.5 × (76.5 − 255) = 165.75, which the int cast truncates to 165. Amounts
            // outside 0–1 can push a channel outside 0–255, and FromArgb rejects such values.
            double newR = inColor.R + amount * (gray - inColor.R);
            double newG = inColor.G + amount * (gray - inColor.G);
            double newB = inColor.B + amount * (gray - inColor.B);

            return System.Drawing.Color.FromArgb(inColor.A, (int)newR, (int)newG, (int)newB);
        }

        public bool IsMediaColor(object color)
        {
            return color is System.Windows.Media.Color;
        }
    }
}
