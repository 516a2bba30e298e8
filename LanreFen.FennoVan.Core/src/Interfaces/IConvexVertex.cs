/*
 * Vertex contract exposing coordinates as a double array; ITriangulation requires it of its
 * vertices.
 */
namespace LanreFen.FennoVan.Core.Interfaces
{
    public interface IConvexVertex
    {
        double[] Position { get; }
    }
}
