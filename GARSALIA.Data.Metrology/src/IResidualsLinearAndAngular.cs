using System;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Per-element residuals: Item1 holds the linear errors, Item2 the angular ones.
    /// </summary>
    public interface IResidualsLinearAndAngular
    {
        /// <summary>
        /// Returns the lin and angular error values (index 0 and 1 respectively) of this building element.
        /// </summary>
        /// <returns></returns>
        Tuple<double[],double[]> GetLinearAndAngularErrors();
    }
}
