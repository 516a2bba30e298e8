using LanreFen.FennoVan.Core.Interfaces;

namespace LanreFen.FennoVan.Core.Math.Meshing.Decimation
{
    public interface IMeshDecimationAlgorithm
    {
        /// <summary>
        /// Initialize the decimation, can only be done once
        /// </summary>
        /// <param name="decimationMesh">Mesh to be decimated</param>
        void Initialize(IMesh decimationMesh);

        /// <summary>
        /// Decimate the mesh to the desired percentage reduction.
        /// </summary>
        /// <param name="targetTrianglePercentageReduction">
        /// Target triangle percentage reduction. Must be between 0 and the currently obtainable
        /// reduction.
        /// </param>
        void DecimateMesh(double targetTrianglePercentageReduction);

        /// <summary>
        /// Re-build a mesh model from the current triangle network.
        /// Use for intermediate steps in progressive mesh generation. The model may have
        /// degenerate triangles (with two or three coincident vertices, or three colinear vertices).
        /// This function denormalizes the model, i.e. vertices are not shared by multiple
        /// triangles.
        /// </summary>
        /// <returns></returns>
        IMesh ToMesh();
    }
}
