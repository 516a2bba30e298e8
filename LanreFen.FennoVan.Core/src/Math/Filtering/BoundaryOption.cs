/*
 * Edge handling for filters: zero padding, which is the zero default, or mirroring.
 */
namespace LanreFen.FennoVan.Core.Math.Filtering
{
    public enum BoundaryOption
    {
        PadWithZeros, // default
        Mirror
    }
}
