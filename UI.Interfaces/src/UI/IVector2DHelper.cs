using GARSALIA.Core;

namespace UI.Interfaces.UI
{
    /// <summary>Turns a stored 2D point of the view layer back into an <see cref="NVector2D"/>.</summary>
    public interface IVector2DHelper
    {
        NVector2D ToNVector2D(object value);
    }

    /// <summary>Transforms drawing points.</summary>
    public interface ITransformer
    {
        /// <summary>Rotates a point by the angle about the centre (centerX, centerY).</summary>
        NVector2D TransformPoint(NVector2D point, double angle, double centerX, double centerY);
    }
}
