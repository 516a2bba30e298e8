using LanreFen.FennoVan.Core.Interfaces;

namespace LanreFen.FennoVan.Core.Math.Meshing.Decimation
{
    /// <summary>
    /// Base of the mesh decimation algorithms.
    /// </summary>
    public abstract class MeshDecimationAlgorithm : IMeshDecimationAlgorithm
    {
        /// <summary>
        /// These members are abstract only; each subclass sets the order of the calls and the
        /// meaning of the target.
        /// </summary>
        public abstract void Initialize(IMesh decimationMesh);
        public abstract void DecimateMesh(double targetTrianglePercentageReduction);
        public abstract IMesh ToMesh();
    }
}
