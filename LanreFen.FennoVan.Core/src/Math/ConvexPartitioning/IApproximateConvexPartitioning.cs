/*
 * Internal contract that splits a mesh into a list of meshes.
 */
using LanreFen.FennoVan.Core.Interfaces;
using System.Collections.Generic;

namespace LanreFen.FennoVan.Core.Math.ConvexPartitioning
{
    internal interface IApproximateConvexPartitioning
    {
        List<IMesh> PartitionMesh();
    }
}
