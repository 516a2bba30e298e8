// Stand-in for System.Windows.Media.Color, Colors, DrawingContext, Brush and ImageSource (WPF) at run time under Mono: types to bind
// signatures to, and the named colours code sets on its own objects (the script editor's breakpoint markers) while no
// WPF element is made. Values are the standard named colours.
namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(255, 0, 0, 0);
        public static Color White => Color.FromArgb(255, 255, 255, 255);
        public static Color Yellow => Color.FromArgb(255, 255, 255, 0);
        public static Color DarkBlue => Color.FromArgb(255, 0, 0, 139);
        public static Color SaddleBrown => Color.FromArgb(255, 139, 69, 19);
        public static Color LightSeaGreen => Color.FromArgb(255, 32, 178, 170);
    }

    public abstract class DrawingContext
    {
    }

    public abstract class Brush
    {
    }

    public abstract class ImageSource
    {
    }
}
