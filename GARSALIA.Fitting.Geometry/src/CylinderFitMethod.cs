/*
 * Enumerates the cylinder fit criteria; Invalid is implicitly zero, the default value.
 */
using GARSALIA.Core;

namespace GARSALIA.Fitting.Geometry
{
	public enum CylinderFitMethod
	{
		Invalid,
		LeastSquares,           // LSQ
		MinimumCircumscribe,    // MCI
		MaximumInscribe,        // MAI
		MinimumSeparation,      // MSC
		LeastSquaresHighPoint   // LSH
    }
}
