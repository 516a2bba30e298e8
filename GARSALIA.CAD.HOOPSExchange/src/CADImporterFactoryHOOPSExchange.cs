/*
 * Holds one shared HOOPSCADImporter, created when the class is first used, and returns that same
 * instance as ICADImporter on every call.
 */
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using GARSALIA.Logging;

namespace GARSALIA.CAD.HOOPSExchange
{
    public static class CADImporterFactoryHOOPSExchange
    {
        private static readonly HOOPSCADImporter Instance = new HOOPSCADImporter();

        public static ICADImporter GetInstance()
        {
            return Instance;
        }
    }
}
