/*
 * Holds one shared HOOPSCADAnalysis, created when the class is first used, and returns that same
 * instance as ICADAnalysis on every call.
 */
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using GARSALIA.Logging;

namespace GARSALIA.CAD.HOOPSExchange
{
    public static class CADAnalysisFactoryHOOPSExchange
    {
        private static readonly HOOPSCADAnalysis Instance = new HOOPSCADAnalysis();

        public static ICADAnalysis GetInstance()
        {
            return Instance;
        }
    }
}
