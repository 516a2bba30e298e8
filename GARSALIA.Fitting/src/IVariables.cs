/*
 * Exposes an object's unknowns as a flat array with matching perturbation values, and sets the
 * object back from such an array.
 */
namespace GARSALIA.Fitting
{
	public  interface IVariables
	{
		double[] GetXVariablePerturbationValues();
		double[] GetXVariables();
		void SetFromXVariables(double[] x);
		int GetXVariableCount();
	}
}
