using GARSALIA.Core;

namespace GARSALIA.Fitting.Geometry
{
    /// <summary>
    /// Numeric values are explicit, so stored or exchanged values keep their meaning if members are
    /// reordered.
    /// </summary>
    public enum CircleFitMethod
    {
        /// <summary>
        /// Not yet initialized or some other invalid state.
        /// </summary>
        Invalid = 0,
        /// <summary>
        /// Least Squares circle fit, with equal distribution of points inside and outside the
        /// best fit circle.
        /// </summary>
        LeastSquares = 1,
        /// <summary>
        /// Minimum Circumscribe. The best fit circle is the smallest circle that
        /// encloses all of the data.
        /// </summary>
        MinimumCircumscribe = 2,
        /// <summary>
        /// Maximum Inscribe. The best fit circle is the largest circle that
        /// fits inside all of the data.
        /// </summary>
        MaximumInscribe = 3,
        /// <summary>
        /// Minimum Separation. Finds the circle midway between the minimum circumscribe
        /// and the maximum inscribe circles.
        /// </summary>
        MinimumSeparation = 4,

        /// <summary>
        /// Least Squares circle fit with a projection into the plane of data.
        /// </summary>
        LeastSquaresHighPoint = 5,

        /// <summary>
        /// Least Squares circle fit with a projection into the plane of data, except no
        /// projection will be done if the original plane has a low high-to-low data spread.
        /// </summary>
        LeastSquares3D = 6
    }
}
