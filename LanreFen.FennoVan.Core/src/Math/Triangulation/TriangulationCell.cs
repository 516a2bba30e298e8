using LanreFen.FennoVan.Core.Interfaces;

namespace LanreFen.FennoVan.Core.Math.Triangulation
{
    /// <summary>
    /// A cell (simplex) of a triangulation: its vertices and the neighbouring cells.
    /// </summary>
    public abstract class TriangulationCell<TVertex, TCell>
        where TVertex : IConvexVertex
        where TCell : TriangulationCell<TVertex, TCell>
    {
        public TVertex[] Vertices { get; set; }
        public TCell[] Adjacency { get; set; }
    }
}
