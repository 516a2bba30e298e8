/*
 * Exposes one shared MeshingOperationsTestDouble as IMeshingOperations. The runtime runs the
 * static constructor once, so GetInstance returns the same object on every call.
 */
using GARSALIA.Core;
using GARSALIA.Logging;
using GARSALIA.CAD;
using static GARSALIA.Core.UnitOfLength;

namespace GARSALIA.Meshing
{
    public static class MeshingOperationsFactoryTestDouble
    {
        private static readonly MeshingOperationsTestDouble Instance;
        static MeshingOperationsFactoryTestDouble()
        {
            Instance = new MeshingOperationsTestDouble();

        }

        public static IMeshingOperations GetInstance()
        {
            return Instance;
        }
    }
}
