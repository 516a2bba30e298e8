/*
 * Holds one PrizMetrikGeomMathProvider, built by the static constructor, and returns that same
 * shared instance as IGeometryMathProvider on every call.
 */
namespace GARSALIA.Fitting.Geometry.PrizMetrik
{
    public static class GeomMathProviderFactoryPrizMetrik
    {
        private static readonly PrizMetrikGeomMathProvider Instance;

        public static GARSALIA.Geometry.IGeometryMathProvider GetInstance() { return Instance; }

        static GeomMathProviderFactoryPrizMetrik()
        {
            Instance = new PrizMetrikGeomMathProvider();
        }
    }
}
