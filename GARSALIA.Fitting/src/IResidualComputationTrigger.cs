/*
 * Lets a caller request residual computation, optionally flagged as the final evaluation.
 */
namespace GARSALIA.Fitting
{
	public  interface IResidualComputationTrigger
	{
		void ComputeResiduals(bool finalEvaluation = false);
	}
}
