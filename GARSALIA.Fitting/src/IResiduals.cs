/*
 * Returns residuals as a flat array for a given set of residual weights.
 */
namespace GARSALIA.Fitting
{
	public  interface IResiduals
	{
		double[] GetEResiduals(IResidualsWeights weights);
	}
}
