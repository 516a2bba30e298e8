/*
 * Holds one GDTAnalysisTestDouble, created by the static constructor, and returns that same
 * instance from every GetInstance call.
 */
namespace GARSALIA.GDT
{
    public static class GDTAnalysisFactoryTestDouble
    {
        private static readonly GDTAnalysisTestDouble Instance;

        public static IGDTAnalysis GetInstance()
        {
            return Instance;
        }

        static GDTAnalysisFactoryTestDouble()
        {
            Instance = new GDTAnalysisTestDouble();
        }
    }
}
