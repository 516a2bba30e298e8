/*
 * Holds one PrizMetrikGeomFitProvider, created once by the static constructor, and returns that
 * same instance from every GetInstance call.
 */
namespace GARSALIA.Fitting.Geometry.PrizMetrik
{
    public static class GeomFitProviderFactoryPrizMetrik
    {
        private static readonly PrizMetrikGeomFitProvider Instance;

        public static IGeomFitProvider GetInstance() { return Instance; }

        static GeomFitProviderFactoryPrizMetrik()
        {
            Instance = new PrizMetrikGeomFitProvider();
        }
    }
}
