/*
 * Supplies one overall weight value for a set of residuals.
 */
namespace GARSALIA.Fitting
{
	public  interface IResidualsWeights
	{
		double GetOverallWeight();
	}
}
