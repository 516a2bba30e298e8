// Stand-in for MetroFramework's style enums, style manager, style extender and paint helpers (WinForms UI library,
// not available): plain colours and fonts, enough for a styled form to draw itself.
using System.Drawing;

namespace MetroFramework
{
    public enum MetroThemeStyle { Default, Light, Dark }

    public enum MetroColorStyle { Default, Black, White, Silver, Blue, Green, Lime, Teal, Orange, Brown, Pink, Magenta, Purple, Red, Yellow }

    public static class MetroFonts
    {
        public static Font Title { get; } = new Font("Segoe UI Light", 24f, FontStyle.Regular, GraphicsUnit.Pixel);
    }
}

namespace MetroFramework.Components
{
    /// <summary>
    /// Setting Theme or Style here changes nothing else, whereas the library's manager restyles the
    /// owner's controls.
    /// </summary>
    public class MetroStyleManager
    {
        public System.Windows.Forms.ContainerControl Owner { get; set; }
        public MetroThemeStyle Theme { get; set; }
        public MetroColorStyle Style { get; set; }
    }

    public class MetroStyleExtender
    {
        public MetroStyleManager StyleManager { get; set; }
    }
}

namespace MetroFramework.Drawing
{
    public static class MetroPaint
    {
        public static SolidBrush GetStyleBrush(MetroColorStyle style)
        {
            return new SolidBrush(StyleColor(style));
        }

        /// <summary>
        /// Only Purple and Orange get their own colour here; every other style falls to one
        /// default, unlike the library.
        /// </summary>
        private static Color StyleColor(MetroColorStyle style)
        {
            switch (style)
            {
                case MetroColorStyle.Purple: return Color.FromArgb(124, 65, 153);
                case MetroColorStyle.Orange: return Color.FromArgb(243, 119, 53);
                default: return Color.FromArgb(0, 174, 219);
            }
        }

        public static class ForeColor
        {
            public static Color Title(MetroThemeStyle theme)
            {
                return theme == MetroThemeStyle.Dark ? Color.FromArgb(255, 255, 255) : Color.FromArgb(0, 0, 0);
            }

            public static class Button
            {
                public static Color Disabled(MetroThemeStyle theme)
                {
                    return theme == MetroThemeStyle.Dark ? Color.FromArgb(109, 109, 109) : Color.FromArgb(136, 136, 136);
                }
            }
        }

        public static class BorderColor
        {
            public static Color Form(MetroThemeStyle theme)
            {
                return theme == MetroThemeStyle.Dark ? Color.FromArgb(68, 68, 68) : Color.FromArgb(204, 204, 204);
            }
        }
    }
}

namespace MetroFramework.Native
{
    // MetroFramework's Win32 interop lives here; GarsaliaForm imports the namespace and calls none of it.
    internal static class WinApi
    {
    }
}
