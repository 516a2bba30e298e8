namespace GARSALIA.CAD
{
    /// <summary>
    /// Provides a shared test instance of <see cref="ICADAnalysis"/>.
    /// </summary>
    public static class CADAnalysisFactoryTestDouble
    {
        /// <summary>
        /// One shared instance, so any state set on it, such as GeomExtractMaxTolInches, is seen by
        /// every caller.
        /// </summary>
        private static readonly CADAnalysisTestDouble Instance = new CADAnalysisTestDouble();

        public static ICADAnalysis GetInstance()
        {
            return Instance;
        }
    }
}
