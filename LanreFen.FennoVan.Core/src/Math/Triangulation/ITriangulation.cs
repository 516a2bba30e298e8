/*
 * Triangulation exposing cells; vertices must be IConvexVertex and cells a TriangulationCell with
 * a parameterless constructor.
 */
using LanreFen.FennoVan.Core.Interfaces;
using System.Collections.Generic;

namespace LanreFen.FennoVan.Core.Math.Triangulation
{
    public interface ITriangulation<TVertex, TCell>
        where TVertex : IConvexVertex
        where TCell : TriangulationCell<TVertex, TCell>, new()
    {
        IEnumerable<TCell> Cells { get; }
    }
}
