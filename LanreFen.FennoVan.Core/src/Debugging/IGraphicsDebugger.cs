/*
 * Contract for drawing debug geometry such as transforms, points, lines, triangles and spheres,
 * with CleanAll to clear them.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Debugging
{
    public interface IGraphicsDebugger
    {
        void AddTransform(Transform transform, bool drawPoint, bool drawX, bool drawY, bool drawZ, bool jit);
        void AddTransform(Transform transform);
        /// <summary>
        /// When omitted, the colour defaults to null and the point size defaults to 2.
        /// </summary>
        void AddPoint(Point point, Color color = null, float size = 2);
        void AddLine(Point p1, Point p2, Color color = null);
        void AddTriangle(Point p1, Point p2, Point p3, Color color = null);
        void AddSphere(Point pt, double radius, Color color = null);

        void CleanAll();
    }
}
