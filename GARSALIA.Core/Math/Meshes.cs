using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GARSALIA.Core
{
    /// <summary>
    /// A triangle mesh. Faces hold 4 ints per triangle: 3 and the three vertex indexes. Normals,
    /// when present, are one per vertex; Colors may hold one colour for the whole mesh.
    /// </summary>
    [Serializable]
    public class NMesh
    {
        public IList<NPoint> Vertices = new List<NPoint>();
        public List<NVector> Normals = new List<NVector>();
        public List<int> Faces = new List<int>();
        public List<Color> Colors = new List<Color>();

        public NMesh() { }

        /// <summary>A copy of the data of m.</summary>
        public NMesh(NMesh m)
        {
            Vertices = m.Vertices.ToList();
            Normals = m.Normals.Select(n => n?.MakeCopy()).ToList();
            Faces = m.Faces.ToList();
            Colors = m.Colors.ToList();
        }

        public NMesh MakeCopy() => new NMesh(this);

        public int GetNumFaces() => Faces.Count / 4;

        public bool HasData() => Vertices.Count > 0 && Faces.Count > 0;

        /// <summary>True when faces come in 4-int records (3, i, j, k) indexing existing vertices, and normals (if any) match the vertices.</summary>
        public bool IsMeshValid()
        {
            if (Faces.Count % 4 != 0 || (Normals.Count != 0 && Normals.Count != Vertices.Count))
                return false;
            for (int f = 0; f < Faces.Count; f += 4)
            {
                if (Faces[f] != 3)
                    return false;
                for (int k = 1; k < 4; k++)
                    if (Faces[f + k] < 0 || Faces[f + k] >= Vertices.Count)
                        return false;
            }
            return true;
        }

        /// <summary>Adds m's vertices, normals and faces (indexes shifted) and colours.</summary>
        public void Append(NMesh m)
        {
            if (m == null)
                return;
            int offset = Vertices.Count;
            if (Vertices.IsReadOnly)
                Vertices = Vertices.ToList();
            foreach (var v in m.Vertices)
                Vertices.Add(v);
            Normals.AddRange(m.Normals);
            for (int f = 0; f + 3 < m.Faces.Count; f += 4)
            {
                Faces.Add(m.Faces[f]);
                Faces.Add(m.Faces[f + 1] + offset);
                Faces.Add(m.Faces[f + 2] + offset);
                Faces.Add(m.Faces[f + 3] + offset);
            }
            Colors.AddRange(m.Colors);
        }

        /// <summary>Scales the vertices about the origin, in place.</summary>
        public void Scale(double s)
        {
            for (int i = 0; i < Vertices.Count; i++)
                Vertices[i] = Vertices[i] * s;
        }

        /// <summary>Converts the vertices from one length unit to another, in place.</summary>
        public void Convert(UnitsProfile from, UnitsProfile to) => Scale(UnitOfLength.Convert(1.0, from, to));

        /// <summary>Maps vertices by t and normals by its rotation, in place.</summary>
        public void Transform(NTransform t)
        {
            for (int i = 0; i < Vertices.Count; i++)
                Vertices[i] = t * Vertices[i];
            for (int i = 0; i < Normals.Count; i++)
                if (Normals[i] != null)
                    Normals[i] = t.MultiplyRot(Normals[i]);
        }
    }

    /// <summary>A mesh with one value per vertex (e.g. a deviation), NaN where there is none.</summary>
    [Serializable]
    public class NValueMesh : NMesh
    {
        public List<double> Values = new List<double>();

        public NValueMesh() { }

        public NValueMesh(NMesh m) : base(m)
        {
            if (m is NValueMesh vm && vm.Values != null)
                Values = vm.Values.ToList();
        }

        public new NValueMesh MakeCopy() => new NValueMesh(this);
    }
}
