namespace GARSALIA.Fitting.Geometry
{
    /// <summary>
    /// Numbering differs from CircleFitMethod, so the same name has a different value here and
    /// values must not be cast between these enums.
    /// </summary>
    public enum ConeFitMethod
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
        /// Minimum Separation. Finds the circle midway between the minimum circumscribe
        /// and the maximum inscribe circles.
        /// </summary>
        MinimumSeparation = 2,

        /// <summary>
        /// Least Squares circle fit with a projection into the plane of data.
        /// </summary>
        LeastSquaresHighPoint = 3,
    }
}
