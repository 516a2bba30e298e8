using System.Collections.Generic;
using System.Linq;

namespace LanreFen.FennoVan.Core.Math.ConvexHull
{
    /// <summary>
    /// Convex hull of points seen in the xy plane of a frame (monotone chain).
    /// </summary>
    public class ConvexHull2D
    {
        private readonly Transform _frame;

        public ConvexHull2D(Transform frame)
        {
            _frame = frame;
        }

        /// <summary>
        /// The hull corners, counter-clockwise about the frame's z axis, as points relative to the
        /// frame and projected onto its xy plane. Fails for fewer than three points.
        /// </summary>
        public bool SolveRelative(IEnumerable<Point> points, out List<Point> hull)
        {
            var inverse = _frame.Inverse();
            var sorted = points.Select(p => inverse * p)
                               .Select(p => new Point(p.X, p.Y, 0))
                               .OrderBy(p => p.X).ThenBy(p => p.Y)
                               .ToList();
            hull = new List<Point>();
            if (sorted.Count < 3) return false;

            foreach (var pass in new[] { sorted, Enumerable.Reverse(sorted).ToList() })
            {
                int start = hull.Count;
                foreach (var p in pass)
                {
                    while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0)
                        hull.RemoveAt(hull.Count - 1);
                    hull.Add(p);
                }
                hull.RemoveAt(hull.Count - 1);
            }
            return hull.Count >= 3;
        }

        private static double Cross(Point o, Point a, Point b) => (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
    }
}
