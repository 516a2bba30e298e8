namespace GARSALIA.Fitting.Geometry
{
    /// <summary>
    /// LeastSquaresHighPoint is 2 here, unlike in the other fit-method enums.
    /// </summary>
    public enum EllipseFitMethod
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
        /// Least Squares circle fit with a projection into the plane of data.
        /// </summary>
        LeastSquaresHighPoint = 2,

        /// <summary>
        /// Minimum Circumscribe. The best fit circle is the smallest circle that
        /// encloses all of the data.
        /// </summary>
        MinimumCircumscribe = 3,
        /// <summary>
        /// Maximum Inscribe. The best fit circle is the largest circle that
        /// fits inside all of the data.
        /// </summary>
        MaximumInscribe = 4,
        /// <summary>
        /// Minimum Separation. Finds the circle midway between the minimum circumscribe
        /// and the maximum inscribe circles.
        /// </summary>
        MinimumSeparation = 5
    }
}
