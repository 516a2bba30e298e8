/*
 * Converts between WPF Thickness values, handed out boxed as object, and the
 * Interfaces.UI.Thickness type, so callers outside WPF can build and read margins.
 */
namespace UI.WpfCore.Services
{
    using System.Composition;
    using System.Windows;

    using UI.Interfaces.UI;

    using Thickness = System.Windows.Thickness;

    /// <inheritdoc />
    [Shared]
    [Export(typeof(IThicknessService))]
    public class ThicknessService : IThicknessService
    {
        /// <inheritdoc />
        public object Generate(double left, double top, double right, double bottom)
        {
            return new Thickness(left, top, right, bottom);
        }

        /// <inheritdoc />
        public object Generate(double uniformLength)
        {
            // Applies one length to all four sides; for example, 4 gives 4,4,4,4.
            return new Thickness(uniformLength);
        }

        /// <inheritdoc />
        public object Generate(Interfaces.UI.Thickness thickness)
        {
            return new Thickness(thickness.Left, thickness.Top, thickness.Right, thickness.Bottom);
        }

        /// <inheritdoc />
        public object Empty()
        {
            // All four sides are zero.
            return new Thickness();
        }

        /// <inheritdoc />
        public Interfaces.UI.Thickness ToThickness(object windowsThickness)
        {
            // Anything that is not a WPF Thickness, null included, yields a default
            // Interfaces.UI.Thickness instead of an error.
            if (windowsThickness is Thickness thickness)
                return new Interfaces.UI.Thickness(thickness.Left, thickness.Top, thickness.Right, thickness.Bottom);
            return new Interfaces.UI.Thickness();
        }
    }
}
