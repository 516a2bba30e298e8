/*
 * Read-only absolute origin point and normal vector of a model.
 */
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Model.Interfaces
{
    public interface IAxisModel
    {
        Point AbsoluteOrigin { get; }
        NormalVector AbsoluteNormal { get; }
    }
}
