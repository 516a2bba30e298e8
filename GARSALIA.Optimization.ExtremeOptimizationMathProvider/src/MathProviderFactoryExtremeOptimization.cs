using GARSALIA.Logging;
using System.Collections.Generic;

namespace GARSALIA.Optimization.ExtremeOptimizationMathProvider
{
  /// <summary>
  /// Returns math routines that use the ExtremeOptimization library
  /// </summary>
  public class MathProviderFactoryExtremeOptimization : IMathProviderFactory
  {
    private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(MathProviderFactoryExtremeOptimization));

    /// <summary>
    /// The licence fields are read only once, on the first call that needs the library, and are
    /// cleared after that; changing them later has no effect.
    /// </summary>
    private string user = "Sample User";
    private string comp = "Example Company";
    private string code = "LICENSE-CODE-PLACEHOLDER";
    /// <summary>
    /// Set only after Verify returns; if Verify throws, this stays false and the next call tries
    /// the same licence values again.
    /// </summary>
    private bool initialized = false;

    /// <summary>
    /// Initializes a new instance of the <see cref="MathProviderFactoryExtremeOptimization"/> class,
    /// setting up the licensing with the built-in license information.
    /// </summary>
    public MathProviderFactoryExtremeOptimization()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MathProviderFactoryExtremeOptimization"/> class,
    /// setting up the licensing.
    /// </summary>
    /// <param name="licenseUser">The license user.</param>
    /// <param name="licenseCompany">The license company.</param>
    /// <param name="licenseCode">The license code.</param>
    public MathProviderFactoryExtremeOptimization(string licenseUser,
      string licenseCompany, string licenseCode)
    {
      // The licence values are only stored here, so a bad licence fails on the first routine call
      // rather than when the object is built.
      user = licenseUser;
      comp = licenseCompany;
      code = licenseCode;
    }

    /// <summary>
    /// Returns an instance of the singular value decomposition provider.  For now we're just going
    /// to pass back an instance of the class that is using Extreme.
    /// </summary>
    /// <returns></returns>
    public ISingularValueDecompositionProvider GetSingularValueDecompositionInstance()
    {
      // even though it isn't used, make sure this is called
      InitializeIfNeeded();

      // create a new provider
      return new SVDProviderExtremeOptimization();
    }


    /// <summary>
    /// Computes the median.
    /// </summary>
    /// <param name="values">The values.</param>
    /// <returns></returns>
    public double ComputeMedian(double[] values)
    {
      // make sure initialized
      InitializeIfNeeded();

      // pass off the calculations
      return Extreme.Statistics.Stats.Median(values);
    }

    /// <summary>
    /// Roots a cubic polynomial.
    /// </summary>
    /// <param name="A">The cubic coefficient of x^3.</param>
    /// <param name="B">The quadratic coefficient of x^2.</param>
    /// <param name="C">The linear coefficient of x.</param>
    /// <param name="D">The constant coefficient.</param>
    /// <param name="roots">The roots of the polynomial equation.</param>
    public void RootCubicPolynomial(double A, double B, double C, double D,
      out double[] roots)
    {
      // make sure initialized
      InitializeIfNeeded();

      // allocate the polynomial
      Extreme.Mathematics.Curves.Polynomial poly =
        new Extreme.Mathematics.Curves.Polynomial(new List<double> { D, C, B, A });

      // pass off the calculations
      roots = poly.FindRoots();
    }

    /// <summary>
    /// Initializes if needed.
    /// </summary>
    private void InitializeIfNeeded()
    {
      // Once the licence has been verified, later calls return here without taking the lock.
      if (initialized)
      {
        return;
      }

      // Only one thread verifies the licence; the others wait here until it has finished.
      lock (this)
      {
        // Checked again inside the lock because another thread may have finished verifying while
        // this one was waiting.
        if (!initialized)
        {
          // this is to set the licensing information
          Extreme.License.Verify(user, comp, code);

          // make sure it doesn't stay set
          user = comp = code = "";

          // everything is set
          initialized = true;
        }
      }
    }
  }
}
