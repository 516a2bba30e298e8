/*
 * Reads a binary mesh file into blobs of points, optional per-point normals, line pairs and a flat
 * facet stream, then writes those blobs as a binary STL file or as NMesh objects. ImportNBXFile
 * has to run first: it clears and refills Blobs, the only state that GetNumberFacets,
 * GenerateSTLFile and GenerateNMesh read. During import, quads are split into two triangles and
 * larger polygons into a fan around their centroid. Each face gets its own copies of its corner
 * points, so a computed normal can fill a missing one without affecting other faces. Facets are
 * stored as records of a corner count, a vertex type and that many point indices.
 */
using NetColor = System.Drawing.Color;
using GARSALIA.Core;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;

namespace GARSALIA.CAD
{
    // Utility to convert Constellation NBX binary files to  STL or NMesh
    public class CADNbxConverter
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CADNbxConverter");

        /// <summary>
        /// Blobs from the last ImportNBXFile call, in file order; each import starts by clearing
        /// it, so results never accumulate across files.
        /// </summary>
        private IList<ParametricBlob> Blobs { get; set; }

        public CADNbxConverter()
        {
            Blobs = new List<ParametricBlob>();
        }

        /// <summary>
        /// One named part of the file with its material colors. UserPoints and UserNormals are
        /// filled in step, so a point's index is also its normal's index. Facets is a flat run of
        /// records of the form [corner count, vertex type, one UserPoints index per corner].
        /// </summary>
        internal class ParametricBlob
        {
            public IList<NPoint> UserPoints { get; set; }
            /// <summary>
            /// A null entry means the file gave no normal for that point and no computed one
            /// replaced it.
            /// </summary>
            public IList<NPoint?> UserNormals { get; set; }
            /// <summary>
            /// Pairs of indices into the point order of the file, not into UserPoints, since points
            /// are copied per face.
            /// </summary>
            public IList<Tuple<int, int>> Lines { get; set; }
            public IList<int> Facets { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// Packed color from a 32-bit field. GenerateNMesh takes red from the lowest byte,
            /// green from the next and blue from the third, so 0x00FF8040 gives red 0x40, green
            /// 0x80 and blue 0xFF.
            /// </summary>
            public long Ambient { get; set; }
            public byte AmbientAlpha { get; set; }
            public long Specular { get; set; }
            public byte SpecularAlpha { get; set; }
            public byte Shininess { get; set; }
            public long Emission { get; set; }
            public byte EmissionAlpha { get; set; }

            public ParametricBlob()
            {
                UserPoints = new List<NPoint>();
                UserNormals = new List<NPoint?>();
                Lines = new List<Tuple<int, int>>();
                Facets = new List<int>();
            }
        }

        /// <summary>
        /// Parses the file at path into Blobs and returns true, or logs the exception and returns
        /// false. Each blob is added before its fields are read, so after a failure Blobs keeps the
        /// blobs read so far, including one that is only partly filled.
        /// </summary>
        public bool ImportNBXFile(string path)
        {
            bool retval = true;
            try
            {
                Blobs.Clear();
                // Any path containing this text returns success with Blobs left empty and without
                // opening the file.
                if (path.Contains("nothing.nbx"))
                {
                    return true;
                }

                // BinaryReader reads little-endian values; FileShare.Read lets other readers keep
                // the file open during the import.
                using (BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read)))
                {
                    // The file starts with one byte and a signed 16-bit blob count; a count of
                    // zero or below reads no blobs.
                    byte signature = reader.ReadByte();

                    short numBlobs = reader.ReadInt16();
                    for (int i = 0; i < numBlobs; i++)
                    {
                        ParametricBlob blob = new ParametricBlob();
                        Blobs.Add(blob);

                        // Blob header: a type byte and a length-prefixed name. Then come the
                        // ambient and specular colors, each as a 32-bit value plus an alpha byte,
                        // then a shininess byte, then the emission color and its alpha.
                        byte blobType = reader.ReadByte();
                        blob.Name = reader.ReadString();
                        blob.Ambient = reader.ReadUInt32();
                        blob.AmbientAlpha = reader.ReadByte();
                        blob.Specular = reader.ReadUInt32();
                        blob.SpecularAlpha = reader.ReadByte();
                        blob.Shininess = reader.ReadByte();
                        blob.Emission = reader.ReadUInt32();
                        blob.EmissionAlpha = reader.ReadByte();

                        // Point section: a coding byte and a 16-bit count, then per point a flag
                        // byte and three floats for the position. Three more floats for a normal
                        // follow only when the flag is exactly 1. These lists are local: points
                        // reach the blob only when a face copies them, so a point shared by three
                        // faces appears three times in UserPoints.
                        byte meshCoding = reader.ReadByte();
                        ushort numPoints = reader.ReadUInt16();
                        List<NPoint> points = new List<NPoint>();
                        List<NPoint?> normals = new List<NPoint?>();
                        for (int j = 0; j < numPoints; j++)
                        {
                            NPoint p = new NPoint();
                            byte hasNormal = reader.ReadByte();
                            p.x = reader.ReadSingle();
                            p.y = reader.ReadSingle();
                            p.z = reader.ReadSingle();
                            points.Add(p);
                            if (hasNormal == 1)
                            {
                                NPoint n = new NPoint();
                                n.x = reader.ReadSingle();
                                n.y = reader.ReadSingle();
                                n.z = reader.ReadSingle();
                                normals.Add(n);
                            }
                            else
                            {
                                normals.Add(null);
                            }
                        }

                        // Each line is one 32-bit value holding two 16-bit point indices, low half
                        // first: 0x00050003 gives the pair (3, 5).
                        ushort numLines = reader.ReadUInt16();
                        for (int j = 0; j < numLines; j++)
                        {
                            uint index = reader.ReadUInt32();
                            ushort i1 = (ushort)(index & 0xFFFF);
                            ushort i2 = (ushort)((index >> 16) & 0xFFFF);
                            Tuple<int, int> pair = new Tuple<int, int>(i1, i2);
                            blob.Lines.Add(pair);
                        }

                        // Each face is a 16-bit corner count, a vertex type byte and that many
                        // 16-bit indices into the points above. An index past the last point makes
                        // the list lookup throw, which ends the import with false.
                        ushort numFaces = reader.ReadUInt16();
                        for (int j = 0; j < numFaces; j++)
                        {
                            ushort numPolyPoints = reader.ReadUInt16();
                            byte vertexType = reader.ReadByte();
                            List<int> pIndex = new List<int>();
                            for (int k = 0; k < numPolyPoints; k++)
                            {
                                ushort p = reader.ReadUInt16();
                                pIndex.Add(p);
                            }

                            // I'm adding these points for split face triangles
                            // These are normal-less points that I use default normal, so it needs a unique point
                            if (numPolyPoints == 4)
                            {
                                // Counts corners without a normal.
                                int numMissingNormals = 0;
                                foreach (int pix in pIndex)
                                {
                                    if (normals[pix] == null)
                                    {
                                        numMissingNormals++;
                                    }
                                }

                                // Accumulates the normal that is given to corners which have none.
                                NVector howToNormal = new NVector();

                                // Generate a default normal manually, we don't have the needed final normals
                                if (numMissingNormals == pIndex.Count)
                                {
                                    // Reached only when no corner of the quad has a file normal.
                                    // Each of the four passes takes three consecutive corners and
                                    // crosses the edge from the middle corner to the third with
                                    // the edge from the middle corner to the first. The four
                                    // results are summed and the sum is normalized.
                                    NVector normal = new NVector();
                                    List<int> start = new List<int>()
                                    {
                                        0, 1, 2
                                    };
                                    List<NVector> circleVectors = new List<NVector>()
                                    {
                                        new NVector(), new NVector(), new NVector()
                                    };
                                    for (int pass = 0; pass < pIndex.Count; pass++)
                                    {
                                        // pIndex.Count - 1 is 3 here, which fills exactly the
                                        // three window vectors.
                                        for (int c = 0; c < pIndex.Count - 1; c++)
                                        {
                                            NPoint p = points[pIndex[start[c]]];
                                            circleVectors[c] = new NVector(p);
                                        }

                                        circleVectors[0].Subtract(circleVectors[1]);
                                        circleVectors[2].Subtract(circleVectors[1]);
                                        normal.Cross(circleVectors[2], circleVectors[0]);
                                        howToNormal.Add(normal);
                                        for (int q = 0; q < 3; q++)
                                        {
                                            // Advances the window one corner with wraparound:
                                            // (0,1,2), then (1,2,3), (2,3,0) and (3,0,1), so each
                                            // corner serves once as the middle one.
                                            start[q]++;
                                            if (start[q] >= pIndex.Count)
                                            {
                                                start[q] = start[q] % (pIndex.Count);
                                            }
                                        }
                                    }
                                    howToNormal.Normalize();
                                }
                                else
                                {
                                    // Older method of calculating a normal
                                    NVector pt1 = new NVector(points[pIndex[0]]);
                                    // This branch uses only corners 0, 1 and 2 and does not
                                    // normalize, so its length follows the edge lengths, unlike
                                    // the summed normal above.
                                    NVector pt2 = new NVector(points[pIndex[1]]);
                                    NVector pt3 = new NVector(points[pIndex[2]]);
                                    pt1.Subtract(pt2);
                                    pt3.Subtract(pt2);
                                    howToNormal.Cross(pt3, pt1);
                                }

                                // Every corner is copied to a new UserPoints entry. A corner keeps
                                // its file normal if it has one and otherwise gets the computed
                                // normal. append holds the new indices in corner order.
                                NPoint modelNormal = new NPoint(howToNormal);
                                List<int> append = new List<int>();
                                foreach (int pix in pIndex)
                                {
                                    NPoint pt = new NPoint(points[pix]);
                                    blob.UserPoints.Add(pt);
                                    NPoint? n = normals[pix];
                                    if (n == null)
                                    {
                                        n = modelNormal;
                                    }
                                    blob.UserNormals.Add(n);
                                    append.Add(blob.UserPoints.Count - 1);
                                }

                                // Both triangles get vertex type 1 whatever the file said, and
                                // they share the diagonal from corner 0 to corner 2. With new
                                // indices 10 to 13 the records are [3, 1, 10, 11, 12] and [3, 1,
                                // 10, 12, 13].
                                vertexType = 1;
                                blob.Facets.Add(3);
                                blob.Facets.Add(vertexType);
                                blob.Facets.Add(append[0]);
                                blob.Facets.Add(append[1]);
                                blob.Facets.Add(append[2]);

                                blob.Facets.Add(3);
                                blob.Facets.Add(vertexType);
                                blob.Facets.Add(append[0]);
                                blob.Facets.Add(append[2]);
                                blob.Facets.Add(append[3]);
                            }
                            // Type was none... (this is old data I just want to convert)
                            else if (numPolyPoints > 4)
                            {
                                // Five or more corners: the centroid is the mean of the corner
                                // positions, so for five corners it is the summed coordinates
                                // scaled by 0.2.
                                NPoint middle = new NPoint();
                                foreach (int pix in pIndex)
                                {
                                    NPoint n = points[pix];
                                    middle.x += n.x;
                                    middle.y += n.y;
                                    middle.z += n.z;
                                }
                                middle.Scale(1.0 / pIndex.Count);

                                // A single normal is built from corner 0, corner 1 and the
                                // centroid, without normalizing. It is given to the centroid and
                                // to every corner copy, in place of any file normals of these
                                // corners.
                                NVector polyA = new NVector(points[pIndex[0]]);
                                NVector circle1 = new NVector(points[pIndex[1]]);
                                NVector circle2 = new NVector(middle);
                                NVector normal = new NVector();
                                polyA.Subtract(circle1);
                                circle2.Subtract(circle1);
                                normal.Cross(circle2, polyA);

                                NPoint modelNorm = new NPoint(normal);
                                blob.UserNormals.Add(modelNorm);
                                blob.UserPoints.Add(middle);
                                int middleIndex = blob.UserPoints.Count - 1;

                                List<int> calcdIndices = new List<int>();
                                foreach (int pix in pIndex)
                                {
                                    NPoint pt = new NPoint(points[pix]);
                                    blob.UserPoints.Add(pt);
                                    blob.UserNormals.Add(modelNorm);
                                    calcdIndices.Add(blob.UserPoints.Count - 1);
                                }

                                vertexType = 1;
                                // Builds a fan of one triangle per edge, each closed by the
                                // centroid. The modulo wraps the last edge back to corner 0, so
                                // five corners give five triangles, the last being (corner 4,
                                // corner 0, centroid).
                                for (int idx = 0; idx <= calcdIndices.Count - 1; idx++)
                                {
                                    blob.Facets.Add(3);
                                    blob.Facets.Add(vertexType);
                                    blob.Facets.Add(calcdIndices[idx]);
                                    int next = (idx + 1) % calcdIndices.Count;
                                    blob.Facets.Add(calcdIndices[next]);
                                    blob.Facets.Add(middleIndex);
                                }
                            }
                            else
                            {
                                // Faces of up to three corners are stored as read, keeping the
                                // file's vertex type and per-corner normals, which may be null.
                                blob.Facets.Add(numPolyPoints);
                                blob.Facets.Add(vertexType);
                                foreach (int pix in pIndex)
                                {
                                    NPoint pt = new NPoint(points[pix]);
                                    blob.UserPoints.Add(pt);
                                    NPoint? n = normals[pix];
                                    blob.UserNormals.Add(n);
                                    blob.Facets.Add(blob.UserPoints.Count - 1);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("NBX File Import Exception: ", ex);
                retval = false;
            }

            return retval;
        }

        /// <summary>
        /// Counts facet records by reading each corner count and skipping that many entries plus
        /// one for the vertex type. The stream [3, 1, 10, 11, 12, 3, 1, 10, 12, 13] gives 2. A
        /// record counts as one whatever its corner count.
        /// </summary>
        public uint GetNumberFacets()
        {
            uint retval = 0;
            foreach (ParametricBlob blob in Blobs)
            {
                int skip = 0;
                foreach (int facet in blob.Facets)
                {
                    if (skip > 0)
                    {
                        skip--;
                        continue;
                    }
                    retval++;
                    skip = facet + 1;
                }
            }
            return retval;
        }

        /// <summary>
        /// Writes Blobs as binary STL: an 80-byte header, the facet count, and per facet a normal,
        /// the corner positions and a 16-bit attribute, all little-endian. File.Create replaces any
        /// existing file. Any exception is logged and gives false.
        /// </summary>
        public bool GenerateSTLFile(string path)
        {
            bool retval = true;

            try
            {
                using (BinaryWriter writer = new BinaryWriter(File.Create(path), Encoding.ASCII))
                {
                    // The header starts with "COLOR=" and four more characters, which are then
                    // overwritten at offsets 6 to 9 with the bytes 0xA0, 0xA0, 0xA0 and 0xC8. The
                    // text is copied into a zeroed 80-byte array, so it is padded with zeros or
                    // cut to fit.
                    string header = "COLOR=RGBA";
                    header += " Binary STL generated by Inspire.                              ";
                    byte[] h = Encoding.ASCII.GetBytes(header);
                    h[6] = 0xA0;
                    h[7] = 0xA0;
                    h[8] = 0xA0;
                    h[9] = 0xC8;
                    byte[] real = new byte[80];
                    Buffer.BlockCopy(h, 0, real, 0, Math.Min(h.Length, real.Length));
                    writer.Write(real);

                    // The count comes from GetNumberFacets, so it equals the number of triangles
                    // written only when every record has three corners.
                    uint facets = GetNumberFacets();
                    writer.Write(facets);

                    foreach (ParametricBlob blob in Blobs)
                    {
                        // Per-record state: points is the number of corners still to write, and 0
                        // means the next entry is a corner count. first holds the vertex type once
                        // read and is -1 before that. normalDone marks that the record's normal is
                        // written. For [3, 1, 10, 11, 12]: 3 sets points, 1 fills first, and 10,
                        // 11 and 12 each write a position, with the normal written before 10 and
                        // the attribute after 12.
                        int points = 0;
                        int first = -1;
                        bool normalDone = false;

                        foreach (int facet in blob.Facets)
                        {
                            // Start new facet
                            if (points == 0)
                            {
                                points = facet;
                                normalDone = false;
                                first = -1;
                            }
                            else
                            {
                                // Get type (unused)
                                if (first == -1)
                                {
                                    first = facet;
                                }
                                else
                                {
                                    points--;
                                    int fi = facet;
                                    NPoint? normal = blob.UserNormals[fi];

                                    // Always output a point
                                    if (!normalDone)
                                    {
                                        // The facet normal is the normal of the record's first
                                        // corner; a null normal is written as three zero floats.
                                        if (normal != null)
                                        {
                                            writer.Write((float)normal.Value.x);
                                            writer.Write((float)normal.Value.y);
                                            writer.Write((float)normal.Value.z);
                                        }
                                        else
                                        {
                                            var f = 0.0f;
                                            writer.Write(f);
                                            writer.Write(f);
                                            writer.Write(f);
                                        }
                                        normalDone = true;
                                    }

                                    NPoint p = blob.UserPoints[fi];
                                    writer.Write((float)p.x);
                                    writer.Write((float)p.y);
                                    writer.Write((float)p.z);

                                    // Is facet done?
                                    if (points == 0)
                                    {
                                        //Attribute (empty)
                                        ushort blank = 0x00;
                                        writer.Write(blank);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("NBX File Import Exception: ", ex);
                retval = false;
            }

            return retval;
        }

        /// <summary>
        /// Appends one NMesh per blob to meshes, setting its color, vertices, faces and normals,
        /// and keeps any entries meshes already had. Returns true if at least one blob was
        /// converted and false when Blobs is empty.
        /// </summary>
        public bool GenerateNMesh(ref IList<NMesh> meshes)
        {
            bool retval = false;
            foreach (ParametricBlob blob in Blobs)
            {
                NMesh m = new NMesh();
                meshes.Add(m);
                // The mesh color comes from the lowest three bytes of Ambient as red, green and
                // blue. FromArgb with three arguments makes it fully opaque, so AmbientAlpha is
                // not applied.
                byte r = (byte)((blob.Ambient >> 0) & 0xFF);
                byte g = (byte)((blob.Ambient >> 8) & 0xFF);
                byte b = (byte)((blob.Ambient >> 16) & 0xFF);
                NetColor c = NetColor.FromArgb(r, g, b);
                m.Colors.Add(c);
                m.Vertices = blob.UserPoints;
                // Copies the facet stream without each record's vertex type; start marks where the
                // next type sits, one past the corner count. The stream [3, 1, 10, 11, 12, 3, 1,
                // 10, 12, 13] becomes [3, 10, 11, 12, 3, 10, 12, 13].
                int start = 1;
                for (int i = 0; i < blob.Facets.Count; i++)
                {
                    if (i == start)
                    {
                        int count = blob.Facets[i - 1];
                        start += (2 + count);
                        continue;
                    }
                    m.Faces.Add(blob.Facets[i]);
                }

                // The import keeps these two lists the same length. Null normals are logged and
                // replaced by a zero vector so that Normals stays aligned with Vertices.
                if (blob.UserNormals.Count == blob.UserPoints.Count)
                {
                    foreach (NPoint? n in blob.UserNormals)
                    {
                        if (n != null)
                            m.Normals.Add(n.Value);
                        else
                        {
                            logger.Info("NULL NORMAL ENCOUNTERED!!!");
                            NPoint zero = new NPoint();
                            zero.x = 0;
                            zero.y = 0;
                            zero.z = 0;
                            m.Normals.Add(zero);
                        }
                    }
                }
                retval = true;
            }
            return retval;
        }
    }
}
