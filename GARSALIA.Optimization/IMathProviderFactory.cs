namespace GARSALIA.Optimization
{
    /// <summary>
    /// Hands out the numerical routines (singular value decomposition, median, cubic roots) of a
    /// math library.
    /// </summary>
    public interface IMathProviderFactory
    {
        ISingularValueDecompositionProvider GetSingularValueDecompositionInstance();

        double ComputeMedian(double[] values);

        void RootCubicPolynomial(double A, double B, double C, double D, out double[] roots);
    }

    /// <summary>
    /// Singular value decomposition A = U S V^T of one matrix; SetAMatrixAndDecompose comes first.
    /// The columns of GetVMatrix are the right singular vectors, in the order of GetSingularValues.
    /// </summary>
    public interface ISingularValueDecompositionProvider
    {
        void SetAMatrixAndDecompose(double[,] a);

        double[] GetSingularValues();

        double[] BackSubstitute(double singularValueTolerance, double[] rhs);

        double[,] GetVMatrix();

        double[,] GetUMatrix();
    }

    /// <summary>
    /// The math provider the fits and solvers use. Null until the program (or a test) installs one,
    /// e.g. the ExtremeOptimization provider factory.
    /// </summary>
    public static class GarsaliaOptimizationMathProviderFactoryInstance
    {
        public static IMathProviderFactory Instance { get; set; }
    }
}
