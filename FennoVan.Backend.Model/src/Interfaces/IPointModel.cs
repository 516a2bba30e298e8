/*
 * Read-only absolute origin point of a model.
 */
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Backend.Model.Interfaces
{
    public interface IPointModel
    {
        Point AbsoluteOrigin { get; }
    }
}
