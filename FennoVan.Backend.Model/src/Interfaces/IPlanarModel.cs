using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Model.Interfaces
{
    /// <summary>
    /// Plane given by an absolute origin and normal.
    /// </summary>
    public interface IPlanarModel
    {
        Point AbsoluteOrigin { get; }
        NormalVector AbsoluteNormal { get; }
    }
}
