using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Logging;
using GARSALIA.Optimization;

namespace GARSALIA.Fitting
{
  /// <summary>
  /// This optimization class finds variables to achieve residual goals, primarily using IResidual and IVariable interface
  /// </summary>
  public class FitVariablesToResiduals : ISolveable
  {
    private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(FitVariablesToResiduals));
    private List<IResiduals> residualContributors; // List of contributors to be optimized by adjusting variables
    private List<IVariables> variables; // list of variables that can be adjusted
    private IResidualComputationTrigger computationTrigger;
    private bool residualContributorReturnedNull; // residuals not ready yet

    public bool NormalizeWeightingByEquationCount { get; set; } = true;

    /// <summary>
    /// Square root of the average equation count over all contributors.
    /// Since contributors may have different numbers of equations, equations are scaled by this factor to make them compatible,
    /// then further scaled by contributer weighting.
    /// </summary>
    private double avgEquationCountSqrt = 1.0;

    // constructor
    public FitVariablesToResiduals(IEnumerable<IVariables> variables, IEnumerable<IResiduals> residualContributors,
        IResidualComputationTrigger computeTrigger)
    {
      this.residualContributors = residualContributors.ToList();
      this.variables = variables.ToList();
      this.computationTrigger = computeTrigger;
    }

    public IDictionary<IResiduals, IResidualsWeights> WeightDictionary { get; set; }

    #region ISolveable Implementation

    /// <summary>
    /// The equation count comes from asking each contributor for its residuals now; a contributor
    /// that returns null counts as zero equations.
    /// </summary>
    public void GetSystemSize(out int variablesX, out int equationsRHS)
    {
      // size x to fit all variables that are going to be varied
      variablesX = variables.Sum(varSet => varSet.GetXVariableCount());
      // size RHS and avgEquationCount to equal the count of all residuals from free contributors
      equationsRHS = 0;
      var equationCounts = new List<double>();
      foreach (var curResidualContributor in residualContributors)
      {
        var contributorWeight = GetWeight(curResidualContributor);
        var currentResiduals = curResidualContributor.GetEResiduals(contributorWeight);
        int currentCount = currentResiduals?.Length ?? 0;
        equationsRHS += currentCount;

        equationCounts.Add(currentCount);
      }

      // compute the size of the equations in relation to the measurement space. Use a simple average.
      avgEquationCountSqrt = equationCounts.Avg().SafeSqrt();
      // making 0 avg possible to avoid div by zero during first loop when we don't know how big things in the measurement space might be.
      if (avgEquationCountSqrt == 0)
        avgEquationCountSqrt = 1.0;
    }
    
    /// <summary>
    /// Unlike GetSystemSize, this skips contributors whose overall weight is zero or whose
    /// residuals are null.
    /// </summary>
    public int GetActualSystemSize()
    {
        int actualSystemSize = 0;
        // size RHS and avgEquationCount to equal the count of all residuals from free contributors
        foreach (var curResidualContributor in residualContributors)
        {
            // only count equations with non-zero weighting - no weight means that set of equations doesn't contribute.
            var contributorWeight = GetWeight(curResidualContributor);
            var currentResiduals = curResidualContributor.GetEResiduals(contributorWeight);
            if (currentResiduals!=null && contributorWeight.GetOverallWeight() != 0)
            {
                actualSystemSize += currentResiduals.Length;
            }
        }
        return actualSystemSize;
    }

    public void GetPerturbationValues(double[] dx)
    {
      var values = variables.Select((variable) => variable.GetXVariablePerturbationValues())
          .Where((perturb) => perturb != null) // workaround for contributors that return null
          .ToList();
      var perturbations = new List<double>();
      values.ForEach(perturbations.AddRange);

      // The solver represents this class as a single vector so the caller was expecting the sum of all variables from all contributors
      // convert to the required format now that we have them all.
      if (dx.Length != perturbations.Count)
        return;

      // the perturbations are copied into dx element by element because dx is a param
      for (int i = 0; i < dx.Length; i++)
        dx[i] = perturbations[i];
    }

    public void GetXFromObject(double[] x)
    {
      // Assume the contributors have recorded themselves already

      // We need to convert all the double values from the varsets into a single array for use with the nlsolve library
      var vars = variables.Select((variable) => variable.GetXVariables())
          .Where((varSet) => varSet != null) // workaround for contributors that return null
          .ToList();
      var allValues = new List<double>();
      vars.ForEach(allValues.AddRange);

      // The solver represents this class as a single vector so the caller was expecting the sum of all variables from all contributors
      // convert to the required format now that we have them all.
      if (x.Length != allValues.Count)
        return;

      // the values are copied into x element by element because x is a param
      for (int i = 0; i < x.Length; i++)
        x[i] = allValues[i];
    }

    /// <summary>During solution, restores the transform based on the input values</summary>
    /// <param name="x"></param>
    public void SetObjectFromX(double[] x)
    {
      
      // The slices are cut in the order of the variables list, which is the same order
      // GetXFromObject used to build x.
      int srcIdx = 0; // passed in vector.
      foreach (var variable in variables)
      {
        int numVarsInThisContributor = variable.GetXVariableCount();

        // create a new object to be populated with the new values from the solver, we don't want to damage our x vector with naughty code
        double[] arg = new double[numVarsInThisContributor];
        for (int i = 0; i < numVarsInThisContributor; i++)
        {
          arg[i] = x[srcIdx++];
        }
        
        // callback to the actual object to have it set its variables
        variable.SetFromXVariables(arg);
      }
    }

    /// <summary>
    /// Provide the residuals based on the current state of the contributors in this object
    /// </summary>
    /// <param name="rhsResult"></param>
    public void EvaluateSystem(double[] rhsResult, bool finalEvaluation = false, CancellationTokenSource cancelToken = null)
    {
        // The trigger runs before any residuals are read, so the contributors report values for
        // the current variables.
        computationTrigger?.ComputeResiduals(finalEvaluation);
        residualContributorReturnedNull = false; // assume this until a contributor says otherwise

      // use an index to keep track of the equation contributions in rhsResult
      int curWriteIdx = 0;

      // Residual vector index through all residuals contributing to this fit - each is from an independent document
      foreach (var curResidualContributor in residualContributors)
      {
        // Compute all equations that the fit system will use
        var contributorWeight = GetWeight(curResidualContributor);
        var currentResiduals = curResidualContributor.GetEResiduals(contributorWeight);
        // results are not ready, set the flag and skip this contributor
        if (currentResiduals == null)
        {
          // results were not ready
          residualContributorReturnedNull = true;
          continue;
        }

        // apply all weights
        double objDevSizeFactorIdeal = 1.0D;

        // first we normalize based on the average size of the equations in the measured space.
        // this is important if one set of equations has 10 values and the other has 1!
        if (NormalizeWeightingByEquationCount)
        {
          // Each set is scaled by sqrt(avg)/sqrt(own count), which makes each set's total squared
          // contribution comparable. For example, an average of 26 and a set of 1 equation gives a
          // factor of about 5.10 for that set.
          var currentCountSqrt = ((double)currentResiduals.Length).SafeSqrt();
          if (currentCountSqrt != 0)
          {
            objDevSizeFactorIdeal = avgEquationCountSqrt / currentCountSqrt;
          }
        }

        // work with 1 weight value for this whole set of residuals.
        // This overall weight reflects a user's choice to use more or less of one set of residuals that measure the same things
        // like in an alignment to a scan, a contributor may add 25 residuals to the system, and another set that measures X and Y displacement
        // may add 27, the student or other user may chose to give the 25 points more weight over the 27
        double customContributorDevWeight = contributorWeight.GetOverallWeight();

        // loop through all the residuals from the current contributor, for each equation spec that that contributor contributed
        // put results into the next free spot in the overall linear system
        for (int rdIdx = 0; rdIdx < currentResiduals.Length; rdIdx++)
        {
          // bounds checking
          if (!rhsResult.HasIndex(curWriteIdx))
            return;

          rhsResult[curWriteIdx] = currentResiduals[rdIdx] * objDevSizeFactorIdeal * customContributorDevWeight;
          curWriteIdx++;
        } // equations in this set of contributions
      } // equation set contributors
    }

    #endregion

    /// <summary>
    /// This function can be used as part of an algo to know if the residuals are ready yet.
    /// </summary>
    /// <returns>If true, the contributors don't have results ready yet.</returns>
    /// <remarks>
    /// The algo must call quickly after an EvaluateSystem call to work.
    /// </remarks>
    public bool ResidualContributorReturnedNullInLastEvaluation()
    {
      // This flag is reset at the start of each EvaluateSystem call, so it only reflects the most
      // recent evaluation.
      return residualContributorReturnedNull;
    }

    /// <summary>
    /// Simple helper to hide the null check and provide a default value if none is found in the dictionary
    /// </summary>
    /// <param name="resid"></param>
    /// <returns></returns>
    private IResidualsWeights GetWeight(IResiduals resid)
    {
      IResidualsWeights weights = null;
      var foundEntry = WeightDictionary?.TryGetValue(resid, out weights) ?? false;
      // weights could be null here if there is no dictionary, or no entry.
      // use default weighting if there is no entry in the dictionary
      if (foundEntry == false)
      {
        weights = new DefaultResidualsWeights();
      }
      return weights;
    }
  }

  /// <summary>
  /// A class that simple assigns the default set of weights (1.000) to use with a Residuals Contributor.
  /// </summary>
  public class DefaultResidualsWeights : IResidualsWeights
  {
    /// <summary>
    /// When this value is fed into the fit, it is used with every equation in the RHS matrix.
    /// </summary>
    /// <returns></returns>
    public double GetOverallWeight()
    {
      return 1.0;
    }
  }
}
