using System;

namespace GARSALIA.Data.Metrology
{
    /// <summary>Helpers for weighting residuals of different kinds against each other.</summary>
    public static class WeightingTools
    {
        /// <summary>
        /// The distance an angular error (degrees) moves the far end of an object of the given
        /// size, so angular and linear residuals can be weighed together.
        /// </summary>
        public static double GetAngularErrorAsDistance(double angularErrorDegrees, double objectSize)
        {
            return objectSize * Math.Sin(angularErrorDegrees * Math.PI / 180.0);
        }
    }
}
