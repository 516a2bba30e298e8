using System;
using System.Collections.Generic;
using System.Linq;
using LanreFen.FennoVan.Core.Interfaces;

namespace LanreFen.FennoVan.Core.Math.Primitives
{
    /// <summary>
    /// A triangle mesh: points and flat face index triples (triangle t uses entries 3t..3t+2).
    /// </summary>
    public class Mesh : IMesh
    {
        public Mesh()
        {
            Points = new List<Point>();
            FaceIndices = new List<int>();
        }

        public Mesh(List<Point> points, List<int> faceIndices)
        {
            Points = points;
            FaceIndices = faceIndices;
        }

        public List<Point> Points { get; set; }
        public List<int> FaceIndices { get; set; }

        public static void GetPointsByTriangleIdx(int triangle, List<int> faceIndices, out int p0, out int p1, out int p2)
        {
            p0 = faceIndices[3 * triangle];
            p1 = faceIndices[3 * triangle + 1];
            p2 = faceIndices[3 * triangle + 2];
        }

        public static void GetPointsOnTriangle(int triangle, List<int> faceIndices, List<Point> points, out Point p0, out Point p1, out Point p2)
        {
            GetPointsByTriangleIdx(triangle, faceIndices, out var i0, out var i1, out var i2);
            p0 = points[i0];
            p1 = points[i1];
            p2 = points[i2];
        }

        /// <summary>Drops the points no face refers to and renumbers the faces.</summary>
        public static void RemoveUnusedPoints(IMesh mesh)
        {
            var newIndex = new Dictionary<int, int>();
            var points = new List<Point>();
            foreach (var i in mesh.FaceIndices)
            {
                if (newIndex.ContainsKey(i)) continue;
                newIndex[i] = points.Count;
                points.Add(mesh.Points[i]);
            }
            mesh.FaceIndices = mesh.FaceIndices.Select(i => newIndex[i]).ToList();
            mesh.Points = points;
        }
    }

    /// <summary>
    /// A plane n.p + d = 0 through three points (normal by the right hand rule p0, p1, p2).
    /// </summary>
    public class Plane
    {
        public Plane(Point p0, Point p1, Point p2)
        {
            Normal = new NormalVector((p1 - p0).CrossP(p2 - p0));
            D = -(p0 * Normal);
        }

        public NormalVector Normal { get; }
        public double D { get; }

        public Vector4D ToVector() => new Vector4D(Normal.X, Normal.Y, Normal.Z, D);
    }
}
