/*
 * Read-only X, Y and Z coordinates that an object exposes for voxelization.
 */
namespace LanreFen.FennoVan.Core.Math.Voxelization
{
    public interface IVoxelObject
    {
        double X { get; }

        double Y { get; }

        double Z { get; }
    }
}
