namespace GARSALIA.CAD
{
    /// <summary>
    /// Provides a shared test instance of <see cref="ICADImporter"/>.
    /// </summary>
    public static class CADImporterFactoryTestDouble
    {
        /// <summary>
        /// One shared importer for every caller of GetInstance.
        /// </summary>
        private static readonly CADImporterTestDouble Instance = new CADImporterTestDouble();

        public static ICADImporter GetInstance()
        {
            return Instance;
        }
    }
}
