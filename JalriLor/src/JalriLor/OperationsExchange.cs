/*
 * Works on CAD model files reached through IntPtr handles: walks their entity trees, projects
 * points onto their faces, turns faces into geometry, meshes and GD&T objects, edits faces and
 * writes new model files. Most queries start from GetFaces. It returns a model's (entity path,
 * face pointer) list from _faceCache once GenerateCachesForModel has filled it, and otherwise
 * walks the tree again; FlushCachedData and DisposeModelFile drop entries, all under _tessMapLock.
 * A face's surface is held in its Data array in a fixed layout per surface type, which
 * GetFaceGeometry reads and ToFace and CopyEntity write, so the three must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.GDT;
using GARSALIA.Geometry;
using Newtonsoft.Json.Linq;

namespace GARSALIA.CAD
{
    /// <summary>
    /// What EditFaces does to each named face.
    /// </summary>
    public enum FaceEditOperation
    {
        /// <summary>
        /// Flips the face's Reversed flag, so reversing a face twice restores it; Delete instead
        /// detaches the face from its parent's children.
        /// </summary>
        Reverse,
        Delete,
    }
}

namespace JalriLor
{
    /// <summary>
    /// The Exchange-backed operations: import support, model tree walks, point projection, geometry
    /// and PMI extraction, edits and export. Lengths are in CAD model units throughout.
    /// </summary>
    public partial class Operations
    {
        /// <summary>
        /// Faces of each prepared model file: entity path and face entity.
        /// </summary>
        static readonly Dictionary<IntPtr, List<Tuple<string, IntPtr>>> _faceCache = new Dictionary<IntPtr, List<Tuple<string, IntPtr>>>();

        /// <summary>
        /// Segment count for every face tessellation behind loops, plane cuts and meshes; the
        /// planar outline in GetFaceGeometry uses 3 instead.
        /// </summary>
        const int TessellationSegments = 24;

        /// <summary>
        /// Only the first call sets up the loggers and logs; later calls do nothing, and every call
        /// returns true.
        /// </summary>
        public static bool Init()
        {
            if (!_exchangeInitialized)
            {
                InitLoggers();
                _exchangeInitialized = true;
                exchangeInteropLogger.Info("Exchange initialized");
            }
            return true;
        }

        static A3DEntity Entity(IntPtr p) => A3DEntity.FromPointer(p);

        /// <summary>
        /// Returns (entity path, PRC type, pointer) for each entity the walker visits under the
        /// model file; depthLimit is handed to the walker, with Invalid as the default.
        /// </summary>
        static unsafe List<Tuple<string, PRCEntityType, IntPtr>> CollectEntities(IntPtr pModelFile, PRCEntityType depthLimit = PRCEntityType.Invalid)
        {
            using (var walker = new CollectEntities_PRCWalker(depthLimit))
            {
                walker.Walk(pModelFile.ToPointer(), new PRCWalkContextM(), null);
                return walker.Entities;
            }
        }

        /// <summary>
        /// On a cache hit the cached list itself is returned and shared with the cache. On a miss
        /// the faces are collected afresh and not stored, so only GenerateCachesForModel makes
        /// later calls cheap.
        /// </summary>
        static List<Tuple<string, IntPtr>> GetFaces(IntPtr pModelFile)
        {
            lock (_tessMapLock)
            {
                if (_faceCache.TryGetValue(pModelFile, out var cached))
                {
                    return cached;
                }
            }
            return CollectEntities(pModelFile).Where(e => e.Item2 == PRCEntityType.TopoFace).Select(e => Tuple.Create(e.Item1, e.Item3)).ToList();
        }

        /// <summary>
        /// Walks the whole tree on every call and returns the first entity whose path matches
        /// exactly, or IntPtr.Zero when none does.
        /// </summary>
        static IntPtr FindEntityByPath(IntPtr pModelFile, string entityPath)
        {
            return CollectEntities(pModelFile).FirstOrDefault(e => e.Item1 == entityPath)?.Item3 ?? IntPtr.Zero;
        }

        /// <summary>
        /// IntPtr.Zero clears the cache for every model; any other handle drops just that model's
        /// entry, and an absent entry is ignored.
        /// </summary>
        public static void FlushCachedData(IntPtr pModelFile)
        {
            lock (_tessMapLock)
            {
                if (pModelFile == IntPtr.Zero)
                {
                    _faceCache.Clear();
                }
                else
                {
                    _faceCache.Remove(pModelFile);
                }
            }
        }

        /// <summary>
        /// Returns false without touching the cache when the handle gives no entity or cancellation
        /// is already requested; otherwise it replaces the model's cached face list.
        /// </summary>
        public static bool GenerateCachesForModel(CADModel cadModelHolder, IntPtr pModelFile, CancellationTokenSource cancelToken)
        {
            if (Entity(pModelFile) == null || cancelToken?.IsCancellationRequested == true)
            {
                return false;
            }
            // The tree walk runs outside the lock, so other readers wait only for the store below.
            var faces = CollectEntities(pModelFile).Where(e => e.Item2 == PRCEntityType.TopoFace).Select(e => Tuple.Create(e.Item1, e.Item3)).ToList();
            lock (_tessMapLock)
            {
                _faceCache[pModelFile] = faces;
            }
            return true;
        }

        public static unsafe void GenerateUniqueIDsForCAD(IntPtr pModelFile)
        {
            PRCWalkContext ctx = new PRCWalkContext();
            using (var walker = new GenerateUniqueIDsForCAD_PRCWalker())
            {
                // The walker gets the address of a local context, so the walk has to finish within
                // this call.
                walker.Walk(pModelFile.ToPointer(), new PRCWalkContextM(), &ctx);
            }
        }

        /// <summary>
        /// Both ref arguments are replaced, not appended to: the paths come in walk order, and the
        /// map goes from each path to its type as an int.
        /// </summary>
        public static unsafe void EnumerateCADPaths(IntPtr pModelFile, ref List<string> pathsInOrder, ref Dictionary<string, int> pathTypes)
        {
            var ctxM = new EnumerateModelPaths_PRCWalkContextM();
            using (var walker = new EnumerateModelPaths_PRCWalker())
            {
                walker.Walk(pModelFile.ToPointer(), ctxM, null);
            }
            pathsInOrder = ctxM.returnedPathsInOrder;
            pathTypes = ctxM.returnedPaths.ToDictionary(kv => kv.Key, kv => (int)kv.Value);
        }

        public static unsafe void DumpModelTree(IntPtr pModelFile, ref List<string> results)
        {
            var ctxM = new DumpModelTree_PRCWalkContextM();
            using (var walker = new DumpModelTree_PRCWalker())
            {
                walker.Walk(pModelFile.ToPointer(), ctxM, null);
            }
            results = ctxM.dumpResults;
        }

        /// <summary>
        /// Counts B-rep and poly-B-rep entities at any depth below the handle; 0 when the handle
        /// gives no entity.
        /// </summary>
        public static int GetNumBrepsAndPolyBreps(IntPtr pModelFile)
        {
            return Entity(pModelFile)?.Descendants().Count(e => e.Type == A3DEEntityType.kA3DTypeRiBrepModel || e.Type == A3DEEntityType.kA3DTypeRiPolyBrepModel) ?? 0;
        }

        /// <summary>
        /// Reads only the first three elements, so longer arrays such as a face's Data also work.
        /// </summary>
        static NVector ToNVector(double[] d) => new NVector(d[0], d[1], d[2]);
        static double[] ToArray(NVector v) => new[] { v.x, v.y, v.z };

        #region projection

        /// <summary>
        /// Closest point over the faces: (distance, point, normal, on boundary, face path).
        /// </summary>
        static Tuple<double, double[], double[], bool, string> ClosestOnFaces(IEnumerable<Tuple<string, IntPtr>> faces, double[] pt)
        {
            Tuple<double, double[], double[], bool, string> best = null;
            foreach (var face in faces)
            {
                // A face whose projection does not return A3D_SUCCESS is skipped; with no
                // successful face the result stays null.
                if (A3DStandIn.A3DFaceProjectPoint(Entity(face.Item2), pt, out var p, out var n, out var onBoundary) != A3DStatus.A3D_SUCCESS)
                {
                    continue;
                }
                double dist = Math.Sqrt((p[0] - pt[0]) * (p[0] - pt[0]) + (p[1] - pt[1]) * (p[1] - pt[1]) + (p[2] - pt[2]) * (p[2] - pt[2]));
                // A strictly smaller distance wins, so among equal distances the earliest face is
                // kept.
                if (best == null || dist < best.Item1)
                {
                    best = Tuple.Create(dist, p, n, onBoundary, face.Item1);
                }
            }
            return best;
        }

        /// <summary>
        /// Projects onto one model on a single thread, with no cancellation token and no plane cut.
        /// </summary>
        public static PointProjectionResults InnerProjectPoints(CADModel cadModelHolder, IntPtr cadModel, List<NVector> points, bool useLock)
        {
            return ProjectPointsToCADModels(new[] { cadModelHolder }, new List<IntPtr> { cadModel }, null, points, 1, useLock, null);
        }

        /// <summary>
        /// When useLock is set, GlobalExchangeLock is held for the whole call and released in
        /// finally, even on cancellation or an exception. Each point gets its nearest projection
        /// over all faces of all models, and results keep the index of their point.
        /// </summary>
        public static PointProjectionResults ProjectPointsToCADModels(IEnumerable<CADModel> cadModels, List<IntPtr> modelFiles, Plane intersectPlane, List<NVector> pts, int numThreads, bool useLock, CancellationTokenSource cancelToken)
        {
            InitLoggers();
            var ret = new PointProjectionResults();
            var models = cadModels.ToList();
            // The flag is reset on entry, so a cancel set before this call has no effect; setting
            // it while the loop runs stops the remaining points.
            PointProjectionCancelFlag = 0;
            if (useLock)
            {
                Monitor.Enter(GlobalExchangeLock);
            }
            try
            {
                var faces = new List<Tuple<CADModel, Tuple<string, IntPtr>>>();
                for (int i = 0; i < modelFiles.Count; i++)
                {
                    // Pairs each face with the CADModel at the same index, and model files beyond
                    // the list of models get null. AddRange enumerates at once, so the captured i
                    // is still the current index.
                    faces.AddRange(GetFaces(modelFiles[i]).Select(f => Tuple.Create(i < models.Count ? models[i] : null, f)));
                }
                var results = new PointProjectionResult[pts.Count];
                // A numThreads below 1 is raised to 1.
                var options = new ParallelOptions { MaxDegreeOfParallelism = Math.Max(1, numThreads) };
                Parallel.For(0, pts.Count, options, (i, state) =>
                {
                    if (PointProjectionCancelFlag != 0)
                    {
                        state.Stop();
                        return;
                    }
                    var pt = ToArray(pts[i]);
                    Tuple<double, double[], double[], bool, string> best = null;
                    CADModel bestModel = null;
                    // Faces are grouped by model for each point. A model whose closest face is
                    // strictly nearer replaces the earlier best, so ties go to the earlier model.
                    foreach (var group in faces.GroupBy(f => f.Item1))
                    {
                        var hit = ClosestOnFaces(group.Select(f => f.Item2), pt);
                        if (hit != null && (best == null || hit.Item1 < best.Item1))
                        {
                            best = hit;
                            bestModel = group.Key;
                        }
                    }
                    if (best != null)
                    {
                        results[i] = new PointProjectionResult
                        {
                            GotPoint = true,
                            ProjPoint = new NPoint(best.Item2[0], best.Item2[1], best.Item2[2]),
                            GotNormal = true,
                            ProjNormal = new NPoint(best.Item3[0], best.Item3[1], best.Item3[2]),
                            IsEdge = best.Item4,
                            Model = bestModel,
                            FeatPath = best.Item5,
                        };
                    }
                });
                // A cancelled run returns with Success false, the message and no results, and
                // clears the flag for the next call.
                if (PointProjectionCancelFlag != 0)
                {
                    PointProjectionCancelFlag = 0;
                    ret.ErrorMessage = "point projection cancelled";
                    return ret;
                }
                // Results stay in point order; a point that hit no face leaves its entry null.
                ret.Results.AddRange(results);

                // outer boundary of each face hit, as one closed loop
                foreach (var r in results.Where(r => r.GotPoint))
                {
                    var key = Tuple.Create(r.Model, r.FeatPath);
                    // Each (model, path) face gets its loops once, however many points land on it.
                    if (ret.FaceLoopMap.Keys.Any(k => k.Item1 == key.Item1 && k.Item2 == key.Item2))
                    {
                        continue;
                    }
                    var face = faces.First(f => f.Item1 == r.Model && f.Item2.Item1 == r.FeatPath);
                    ret.FaceLoopMap[key] = GetFaceLoops(Entity(face.Item2.Item2));
                }

                if (intersectPlane != null)
                {
                    // The plane is cut against every face of every model, not only the faces that
                    // were hit.
                    ret.PlaneModelIntersectResults = IntersectFacesWithPlane(faces.Select(f => Entity(f.Item2.Item2)), intersectPlane);
                }
                ret.Success = true;
            }
            finally
            {
                if (useLock)
                {
                    Monitor.Exit(GlobalExchangeLock);
                }
            }
            return ret;
        }

        /// <summary>
        /// The boundary loops of a face from its tessellation: the edges used by one triangle only,
        /// chained into loops.
        /// </summary>
        static List<List<NVector>> GetFaceLoops(A3DEntity face)
        {
            var loops = new List<List<NVector>>();
            // A face that fails to tessellate gets no loops.
            if (A3DStandIn.A3DFaceTessellate(face, TessellationSegments, out var verts, out var tris) != A3DStatus.A3D_SUCCESS)
            {
                return loops;
            }
            // Counts how many triangles use each edge. Keying on (smaller, larger) index makes 3-5
            // and 5-3 the same edge, so an edge counted once lies on the boundary.
            var edgeUse = new Dictionary<Tuple<int, int>, int>();
            for (int t = 0; t < tris.Count; t += 3)
            {
                for (int k = 0; k < 3; k++)
                {
                    int a = tris[t + k], b = tris[t + (k + 1) % 3];
                    var key = Tuple.Create(Math.Min(a, b), Math.Max(a, b));
                    edgeUse[key] = edgeUse.TryGetValue(key, out var n) ? n + 1 : 1;
                }
            }
            // Adjacency between boundary vertices; on a simple loop each vertex has two
            // neighbours.
            var next = new Dictionary<int, List<int>>();
            foreach (var e in edgeUse.Where(kv => kv.Value == 1).Select(kv => kv.Key))
            {
                if (!next.ContainsKey(e.Item1)) next[e.Item1] = new List<int>();
                if (!next.ContainsKey(e.Item2)) next[e.Item2] = new List<int>();
                next[e.Item1].Add(e.Item2);
                next[e.Item2].Add(e.Item1);
            }
            var used = new HashSet<int>();
            // For triangles (0,1,2) and (0,2,3), edge 0-2 is used twice, leaving 0-1, 1-2, 2-3 and
            // 3-0. Starting at 0, the walk visits 1, 2 and 3 and stops when 3 has no unvisited
            // neighbour, giving the loop 0,1,2,3 without repeating its first vertex.
            foreach (int start in next.Keys)
            {
                if (used.Contains(start))
                {
                    continue;
                }
                var loop = new List<NVector>();
                int prev = -1, cur = start;
                // used.Add fails on a vertex that was already visited, which also ends the walk.
                while (cur >= 0 && used.Add(cur))
                {
                    loop.Add(ToNVector(verts[cur]));
                    // FirstOrDefault yields 0 when no neighbour is left; the Any test below turns
                    // that case into -1, so the walk ends instead of jumping to vertex 0.
                    int nxt = next[cur].FirstOrDefault(v => v != prev && !used.Contains(v));
                    prev = cur;
                    cur = next[cur].Any(v => v != prev && !used.Contains(v)) ? nxt : -1;
                }
                loops.Add(loop);
            }
            return loops;
        }

        /// <summary>
        /// Cuts the face tessellations with the plane: one curve of crossing points per face cut.
        /// </summary>
        static PlaneModelIntersectBundle IntersectFacesWithPlane(IEnumerable<A3DEntity> faces, Plane plane)
        {
            var bundle = new PlaneModelIntersectBundle();
            NVector origin = plane.GetOrigin();
            NVector normal = plane.GetDirection();
            foreach (var face in faces)
            {
                if (A3DStandIn.A3DFaceTessellate(face, TessellationSegments, out var verts, out var tris) != A3DStatus.A3D_SUCCESS)
                {
                    continue;
                }
                var curve = new PlaneModelIntersectBundle.Curve();
                for (int t = 0; t < tris.Count; t += 3)
                {
                    for (int k = 0; k < 3; k++)
                    {
                        NVector a = ToNVector(verts[tris[t + k]]), b = ToNVector(verts[tris[t + (k + 1) % 3]]);
                        // Signed distances of the edge's two ends from the plane, measured along
                        // its direction.
                        double da = new NVector(a).Subtract(origin).Dot(normal), db = new NVector(b).Subtract(origin).Dot(normal);
                        // Skips an edge whose ends lie on the same side; an end exactly on the
                        // plane counts with the non-negative side.
                        if ((da < 0) == (db < 0) || da == db)
                        {
                            continue;
                        }
                        // Fraction of the way from a to b where the distance reaches zero: da = 2
                        // and db = -6 give s = 0.25.
                        double s = da / (da - db);
                        var p = new NVector(a.x + s * (b.x - a.x), a.y + s * (b.y - a.y), a.z + s * (b.z - a.z));
                        // An edge shared by two triangles gives the same crossing twice, so a
                        // point within 1e-9 of one already kept is dropped. Points stay in
                        // triangle order and are not chained along the cut.
                        if (!curve.Points.Any(q => q.IsEqualWithinTolerance(p, 1e-9)))
                        {
                            curve.Points.Add(p);
                        }
                    }
                }
                // A face the plane misses adds no curve.
                if (curve.Points.Count > 0)
                {
                    bundle.Curves.Add(curve);
                }
            }
            return bundle;
        }

        #endregion projection

        #region extraction

        /// <summary>
        /// The analytic geometry of a face in CAD units: a plane at the given point (with the face's
        /// outline when asked), a cylinder over the face's length, or a sphere; null for other surfaces.
        /// </summary>
        static GeometryBase GetFaceGeometry(A3DEntity face, double[] onFace, bool withOutline = false)
        {
            // Data layout: Plane has its point at 0-2, normal at 3-5 and U direction at 6-8;
            // Cylinder has its start at 0-2, axis at 3-5, radius at 6 and length at 7; Sphere has
            // its centre at 0-2 and radius at 3.
            var d = face?.Data;
            // A null face has a null Surface and falls to the default branch, which returns null.
            switch (face?.Surface)
            {
                case "Plane":
                    var n = new NUnitVector(d[3], d[4], d[5]);
                    // A reversed face gets its plane normal flipped; cylinders and spheres ignore
                    // Reversed.
                    if (face.Reversed) n.Reverse();
                    // The plane passes through the given point on the face when there is one, and
                    // otherwise through the stored point.
                    var plane = new Plane(onFace != null ? ToNVector(onFace) : new NVector(d[0], d[1], d[2]), n);
                    if (!withOutline) return plane;
                    // the face's corners, in a frame whose X runs along the face's U, as the export reads them
                    var bounded = new BoundedPlane(plane);
                    bounded.Frame.SetRotationZAxisXAxis(n, new NVector(d[6], d[7], d[8]));
                    // The vertices of a coarse 3-segment tessellation become the bounding points.
                    A3DStandIn.A3DFaceTessellate(face, 3, out var corners, out _);
                    bounded.SetBoundingPoints(corners.Select(ToNVector));
                    return bounded;
                case "Cylinder":
                    var axis = new NUnitVector(d[3], d[4], d[5]);
                    var start = new NVector(d[0], d[1], d[2]);
                    // The far end is start plus axis times length: start (0,0,0), axis (0,0,1) and
                    // length 20 end at (0,0,20).
                    return new Cylinder(start, new NVector(start).Add(new NVector(axis).Scale(d[7])), d[6]);
                case "Sphere":
                    return new Sphere(new NVector(d[0], d[1], d[2]), d[3]);
                default:
                    return null;
            }
        }

        /// <summary>The face's surface geometry and, for a cylinder, the circles at its two rims (normal along the axis).</summary>
        static IEnumerable<GeometryBase> GetFaceFeatures(A3DEntity face, double[] onFace)
        {
            // Runs lazily when enumerated; a surface that GetFaceGeometry does not handle yields
            // nothing.
            var geom = GetFaceGeometry(face, onFace);
            if (geom == null)
            {
                yield break;
            }
            yield return geom;
            if (geom is Cylinder cyl)
            {
                cyl.GetEndPoints(out var start, out var end);
                yield return new Circle(start, cyl.GetAxis(), cyl.Radius);
                yield return new Circle(end, cyl.GetAxis(), cyl.Radius);
            }
        }

        static NMesh GetFaceMesh(A3DEntity face)
        {
            if (A3DStandIn.A3DFaceTessellate(face, TessellationSegments, out var verts, out var tris) != A3DStatus.A3D_SUCCESS)
            {
                return null;
            }
            var mesh = new NMesh();
            foreach (var v in verts)
            {
                mesh.Vertices.Add(new NPoint(v[0], v[1], v[2]));
            }
            for (int t = 0; t < tris.Count; t += 3)
            {
                // Each mesh face is stored as a vertex count followed by its indices, here 3 and
                // the triangle's three indices.
                mesh.Faces.AddRange(new[] { 3, tris[t], tris[t + 1], tris[t + 2] });
            }
            return mesh;
        }

        /// <summary>
        /// The face at entityPath (or, with no path, the face closest to the point).
        /// </summary>
        static Tuple<string, IntPtr> FindFace(IntPtr pModelFile, NVector point, string entityPath)
        {
            var faces = GetFaces(pModelFile);
            // A path, when given, is matched exactly and the point is ignored, even when no face
            // matches.
            if (!string.IsNullOrEmpty(entityPath))
            {
                return faces.FirstOrDefault(f => f.Item1 == entityPath);
            }
            if (point == null)
            {
                return null;
            }
            var best = ClosestOnFaces(faces, ToArray(point));
            // The winner is looked up again by path to return its pair; with duplicate paths, the
            // first face having that path is returned.
            return best == null ? null : faces.First(f => f.Item1 == best.Item5);
        }

        public static CADGeometryExtractResults ExtractGeometryFromCAD(CADModel cadModelHolder, IntPtr pModelFile, NVector pointOnCADModel, string entityPath, bool enableSearchForSlot)
        {
            InitLoggers();
            // EntityPath starts as the requested path, or empty for null, and is replaced by the
            // path of the face found.
            var result = new CADGeometryExtractResults { Model = cadModelHolder, EntityPath = entityPath ?? "" };
            var face = FindFace(pModelFile, pointOnCADModel, entityPath);
            if (face == null)
            {
                geomExtractLogger.Trace("ExtractGeometryFromCAD: no face found for " + entityPath);
                return result;
            }
            A3DEntity faceEntity = Entity(face.Item2);
            result.EntityPath = face.Item1;
            double[] onFace = null;
            // onFace stays null when no point is given or the projection fails, and the plane then
            // passes through its stored point.
            if (pointOnCADModel != null && A3DStandIn.A3DFaceProjectPoint(faceEntity, ToArray(pointOnCADModel), out onFace, out var normal, out _) == A3DStatus.A3D_SUCCESS)
            {
                result.GotPointAndNormal = true;
                result.SelectionPoint = ToNVector(onFace);
                result.SelectionNormal = new NUnitVector(normal[0], normal[1], normal[2]);
            }
            // Asks for the outline, so a planar face comes back as a BoundedPlane.
            result.SelectionGeometry = GetFaceGeometry(faceEntity, onFace, true);
            result.GotGeometry = result.SelectionGeometry != null;
            // The mesh is filled even when the surface type gives no geometry.
            result.FaceMesh = GetFaceMesh(faceEntity);
            return result;
        }

        public static CADEdgePoint ExtractClosestEdgePointFromCADFaceSelection(CADModel cadModelHolder, IntPtr pModelFile, NVector pointOnCADFace, string faceEntityPath)
        {
            var face = FindFace(pModelFile, pointOnCADFace, faceEntityPath);
            // The point is needed as well as the face, because the edge point is found from it.
            if (face == null || pointOnCADFace == null)
            {
                return null;
            }
            var faceEntity = Entity(face.Item2);
            if (A3DStandIn.A3DFaceProjectPointOnBoundary(faceEntity, ToArray(pointOnCADFace), out var edgePoint) != A3DStatus.A3D_SUCCESS)
            {
                return null;
            }
            // The normal comes from projecting the edge point back onto the face.
            A3DStandIn.A3DFaceProjectPoint(faceEntity, edgePoint, out _, out var normal, out _);
            return new CADEdgePoint { Model = cadModelHolder, EntityPath = face.Item1, EdgePoint = ToNVector(edgePoint), EdgeNormal = new NUnitVector(normal[0], normal[1], normal[2]) };
        }

        /// <summary>
        /// With a path, the face is chosen by that path and the approximate point is only projected
        /// onto it; returns null when either step fails.
        /// </summary>
        public static Tuple<NVector, NUnitVector> GetExactPointAndNormalOnCADFeatureFromApproximation(CADModel cadModelHolder, IntPtr pModelFile, NVector approximatePoint, string entityPath)
        {
            var face = FindFace(pModelFile, approximatePoint, entityPath);
            if (face == null || A3DStandIn.A3DFaceProjectPoint(Entity(face.Item2), ToArray(approximatePoint), out var p, out var n, out _) != A3DStatus.A3D_SUCCESS)
            {
                return null;
            }
            return Tuple.Create(ToNVector(p), new NUnitVector(n[0], n[1], n[2]));
        }

        public static NMesh CreateMeshFromCADTessellation(IntPtr pModelFile, CADTessellationParams tessParams, bool forceReTessellationToMatchParams, IntPtr specificBrep, ref NTransform specificBrepTransform, CancellationTokenSource cancelToken)
        {
            // A given B-rep replaces the model file as the root, and its transform is reset to a
            // new NTransform.
            IntPtr root = specificBrep != IntPtr.Zero ? specificBrep : pModelFile;
            var rootEntity = Entity(root);
            if (rootEntity == null)
            {
                return null;
            }
            if (specificBrep != IntPtr.Zero)
            {
                specificBrepTransform = new NTransform();
            }
            var mesh = new NMesh();
            // Every face at any depth below the root is tessellated and appended. Cancellation is
            // checked before each face and throws.
            foreach (var face in rootEntity.Descendants().Where(e => e.Type == A3DEEntityType.kA3DTypeTopoFace))
            {
                cancelToken?.Token.ThrowIfCancellationRequested();
                mesh.Append(GetFaceMesh(face));
            }
            return mesh;
        }

        /// <summary>
        /// Builds the features of every face at the actual feature's origin projected onto that
        /// face. Returns the candidate with the lowest GetDifferenceScore, or null when none
        /// qualifies.
        /// </summary>
        public static GeometryBase GetNominalForActualFeature(CADModel cadModelHolder, IntPtr pModelFile, GeometryBase actualFeature, double scaleFromCAD, double proximityTolerance)
        {
            InitLoggers();
            GeometryBase best = null;
            double bestScore = double.MaxValue;
            NVector origin = actualFeature.GetOrigin();
            foreach (var face in GetFaces(pModelFile))
            {
                var faceEntity = Entity(face.Item2);
                if (A3DStandIn.A3DFaceProjectPoint(faceEntity, ToArray(origin), out var p, out _, out _) != A3DStatus.A3D_SUCCESS)
                {
                    continue;
                }
                foreach (var geom in GetFaceFeatures(faceEntity, p))
                {
                    // a circle is judged by its centre, not by the point on the face
                    var near = geom is Circle ? geom.GetOrigin() : ToNVector(p);
                    // Rejects a candidate when actualFeature is not an instance of its type. It
                    // also rejects one farther than proximityTolerance unless it is a cylinder or
                    // sphere, since && binds tighter than || and those two skip the distance test.
                    if (!geom.GetType().IsInstanceOfType(actualFeature) || near.Distance(origin) > proximityTolerance && !(geom is Cylinder || geom is Sphere))
                    {
                        continue;
                    }
                    double score = geom.GetDifferenceScore(actualFeature);
                    // A strictly lower score wins, so the first of equal scores is kept.
                    if (score < bestScore)
                    {
                        best = geom;
                        bestScore = score;
                    }
                }
            }
            getNominalFromActualLogger.Trace("GetNominalForActualFeature: " + (best == null ? "none" : best.GetType().Name + " score " + bestScore));
            return best;
        }

        /// <summary>
        /// desiredTypes matches exact runtime types, not base types, and null or empty keeps all.
        /// Features are built without a face point, so planes pass through their stored point;
        /// progress is reported once per face.
        /// </summary>
        public static List<GeometryBase> ExtractFeatures(CADModel cadModelHolder, IntPtr pModelFile, List<Type> desiredTypes, double proximityTolerance, double requiredValidPointRatio, IProgress<ProgressUpdate> progListener)
        {
            var faces = GetFaces(pModelFile);
            var features = new List<GeometryBase>();
            foreach (var face in faces)
            {
                foreach (var geom in GetFaceFeatures(Entity(face.Item2), null))
                {
                    if (desiredTypes == null || desiredTypes.Count == 0 || desiredTypes.Contains(geom.GetType()))
                    {
                        features.Add(geom);
                    }
                }
                progListener?.Report(new ProgressUpdate());
            }
            return features;
        }

        public static List<CADPoint> ExtractPointsFromCAD(CADModel cadModelHolder, IntPtr pModelFile)
        {
            // Entities are collected down to RepItem level, and only point items with at least
            // three Data values are kept, named after their entity.
            return CollectEntities(pModelFile, PRCEntityType.RepItem)
                .Select(e => Entity(e.Item3))
                .Where(e => e.Type == A3DEEntityType.kA3DTypeRiPoint && e.Data.Length >= 3)
                .Select(e => new CADPoint(e.Name, ToNVector(e.Data)))
                .ToList();
        }

        /// <summary>
        /// Datums first, then the feature control frames that refer to them by label.
        /// </summary>
        public static List<GDTBase> ExtractGDTFromCAD(CADModel cadModelHolder, IntPtr pModelFile)
        {
            var results = new List<GDTBase>();
            // Only annotation entities are kept from a walk limited to the Annotation level.
            var markups = CollectEntities(pModelFile, PRCEntityType.Annotation).Where(e => e.Item2 == PRCEntityType.Annotation).Select(e => Entity(e.Item3)).ToList();
            var gdtWalker = new GetGDT_PRCWalker();
            // Datums are added before any frame, so the label lookups below can find them in
            // results.
            foreach (var datum in markups.Where(m => m.Type == A3DEEntityType.kA3DTypeMarkupDatum))
            {
                results.Add(new GDTDatum { Name = datum.Name });
            }
            foreach (var markup in markups.Where(m => m.Type == A3DEEntityType.kA3DTypeMarkupGDT))
            {
                JObject o = markup.Markup;
                // A markup whose GDT name does not parse, or for which no check is created, is
                // skipped.
                if (!Enum.TryParse("KEA3DGDTType" + (string)o["GDT"], out EA3DGDTType type))
                {
                    continue;
                }
                GDTBase check = gdtWalker.GetGDT_CreateCheck(type, results);
                if (check == null)
                {
                    continue;
                }
                check.Name = markup.Name;
                if (check is GDTCheckBasicTol tolCheck && o["Tolerance"] != null)
                {
                    tolCheck.Tolerance = (double)o["Tolerance"];
                }
                // The modifier is set only when it parses and the check is a type that carries a
                // material modifier.
                if (Enum.TryParse("KEA3DGDTModifier" + (string)o["Modifier"], out EA3DMDGDTModifierType mod) && check is GDTCheckBasicTolWithMatMod modCheck)
                {
                    modCheck.Mod = gdtWalker.GetGDT_GetMod(mod);
                }
                if ((string)o["Zone"] == "Cylindrical")
                {
                    gdtWalker.GetGDT_SetCylindricalToleranceZone(check, "");
                }
                if (check is GDTCheck datumCheck && o["Datums"] is JArray datums)
                {
                    datumCheck.Datums = new List<GDTDatumUse>();
                    int order = 0;
                    foreach (var label in datums.Select(x => (string)x))
                    {
                        var datum = gdtWalker.GetGDT_FindDatum(label, results);
                        if (datum != null)
                        {
                            datumCheck.Datums.Add(new GDTDatumUse { Datum = datum, DatumOrder = (GDTDatumOrder)order });
                        }
                        // order counts every label, found or not, so an unknown label leaves a
                        // gap: labels A, X, B with X unknown give A order 0 and B order 2.
                        order++;
                    }
                }
                results.Add(check);
            }
            return results;
        }

        #endregion extraction

        #region edits, serialization, export

        public static void SewModel(IntPtr pModelFile, double sewingToleranceMM, bool fixNormals)
        {
            // the stand-in model's faces are separate bounded patches; there is nothing to sew
            InitLoggers();
            exchangeInteropLogger.Trace("SewModel: tolerance " + sewingToleranceMM + " mm, fixNormals " + fixNormals);
        }

        /// <summary>
        /// Reverses or deletes the faces whose entity paths are listed; false when a path names no face.
        /// </summary>
        public static bool EditFaces(IntPtr pModelFile, List<string> faceEntityPaths, FaceEditOperation operation)
        {
            // The map is built once up front; two faces with the same path make ToDictionary
            // throw.
            var faces = CollectEntities(pModelFile).Where(e => e.Item2 == PRCEntityType.TopoFace).ToDictionary(e => e.Item1, e => Entity(e.Item3));
            bool allFound = true;
            foreach (var path in faceEntityPaths ?? new List<string>())
            {
                // A path with no face sets the result to false, but the remaining paths are still
                // applied.
                if (!faces.TryGetValue(path, out var face))
                {
                    allFound = false;
                    continue;
                }
                if (operation == FaceEditOperation.Reverse)
                {
                    face.Reversed = !face.Reversed;
                }
                else
                {
                    // Delete detaches the face from its parent's children; a face with no parent
                    // is left in place.
                    face.Parent?.Children.Remove(face);
                }
            }
            return allFound;
        }

        public static byte[] SerializeCADModelToByteArray(IntPtr pModelFile, CADModel.ExportToFileOptions exportOptions)
        {
            var modelFile = Entity(pModelFile);
            // Null when the handle gives no entity.
            return modelFile == null ? null : A3DStandIn.A3DAsmModelFileExportToPrcStream(modelFile);
        }

        public static IntPtr DeserializeCADModelFromByteArray(byte[] buffer)
        {
            // Returns IntPtr.Zero for a null buffer or a failed load.
            if (buffer == null || A3DStandIn.A3DAsmModelFileLoadFromPrcStream(buffer, out var modelFile) != A3DStatus.A3D_SUCCESS)
            {
                return IntPtr.Zero;
            }
            return modelFile.Pointer;
        }

        public static void DisposeModelFile(IntPtr pModelFile)
        {
            // The cache entry goes first, so no cached face list outlives the entities it points
            // into.
            FlushCachedData(pModelFile);
            Entity(pModelFile)?.Free();
        }

        static A3DEntity NewEntity(A3DEEntityType type, string name, A3DEntity parent)
        {
            // Links the new entity both ways: it names its parent and is appended to the parent's
            // children. A null parent makes a root.
            var e = new A3DEntity { Type = type, Name = name ?? "", Parent = parent };
            parent?.Children.Add(e);
            return e;
        }

        /// <summary>
        /// Deep-copies the entity and all its children under parent, multiplying Data's length
        /// entries by scale and leaving directions unscaled. A cylinder of radius 5 copied with
        /// scale 2 gets radius 10 and keeps its axis; indices past the end of Data are skipped.
        /// </summary>
        static A3DEntity CopyEntity(A3DEntity source, A3DEntity parent, double scale)
        {
            var e = NewEntity(source.Type, source.Name, parent);
            e.Surface = source.Surface;
            e.Reversed = source.Reversed;
            e.Markup = source.Markup;
            e.Data = (double[])source.Data.Clone();
            // lengths: positions and sizes; directions stay
            int[] lengthIdx = source.Surface == "Plane" ? new[] { 0, 1, 2, 9, 10 }
                : source.Surface == "Cylinder" ? new[] { 0, 1, 2, 6, 7 }
                : source.Surface == "Sphere" || source.Type == A3DEEntityType.kA3DTypeRiPoint ? new[] { 0, 1, 2, 3 } : new int[0];
            foreach (int i in lengthIdx.Where(i => i < e.Data.Length))
            {
                e.Data[i] *= scale;
            }
            foreach (var child in source.Children)
            {
                CopyEntity(child, e, scale);
            }
            return e;
        }

        /// <summary>
        /// Builds a model file, product occurrence, part definition and one B-rep, then for each i
        /// copies the face named by faceEntityPaths[i] out of modelFiles[i]. A missing model or
        /// face returns IntPtr.Zero at once, and units are taken from each source in turn, so the
        /// last one wins.
        /// </summary>
        public static IntPtr CreateNewCADModelFromSelectedFaces(List<IntPtr> modelFiles, List<string> faceEntityPaths)
        {
            var modelFile = NewEntity(A3DEEntityType.kA3DTypeAsmModelFile, "model created from faces", null);
            var part = NewEntity(A3DEEntityType.kA3DTypeAsmPartDefinition, "", NewEntity(A3DEEntityType.kA3DTypeAsmProductOccurrence, "faces", modelFile));
            var brep = NewEntity(A3DEEntityType.kA3DTypeRiBrepModel, "", part);
            for (int i = 0; i < modelFiles.Count; i++)
            {
                var source = Entity(modelFiles[i]);
                if (source == null)
                {
                    return IntPtr.Zero;
                }
                modelFile.Units = source.Units;
                modelFile.UnitValue = source.UnitValue;
                var face = Entity(FindEntityByPath(modelFiles[i], faceEntityPaths[i]));
                if (face == null || face.Type != A3DEEntityType.kA3DTypeTopoFace)
                {
                    return IntPtr.Zero;
                }
                // Copied at scale 1, so with no unit conversion, and with its ID set to 0.
                CopyEntity(face, brep, 1.0).ID = 0;
            }
            return modelFile.Pointer;
        }

        /// <summary>
        /// Writes one model file holding every bundle item, each under a product occurrence named after
        /// it, with lengths converted from the source (or CAD model) units to the export units.
        /// </summary>
        public static void ExportToCADFile(string filePath, UnitsProfile sourceUnits, ExportBundle exportBundle, UnitsProfile exportUnits)
        {
            InitLoggers();
            var modelFile = NewEntity(A3DEEntityType.kA3DTypeAsmModelFile, exportBundle.Title, null);
            modelFile.Units = exportUnits.LengthUnits.ToString();
            // UnitValue is one export unit in millimetres, e.g. 25.4 when exporting in inches.
            modelFile.UnitValue = 1.0.Convert(exportUnits.LengthUnits, UnitOfLength.UnitType.Millimeter);
            // Factor from source to export units for points, geometry and meshes: millimetres to
            // inches gives 1/25.4.
            double scale = 1.0.Convert(sourceUnits.LengthUnits, exportUnits.LengthUnits);
            foreach (var item in exportBundle.Items)
            {
                var occurrence = NewEntity(A3DEEntityType.kA3DTypeAsmProductOccurrence, item.Name, modelFile);
                var part = NewEntity(A3DEEntityType.kA3DTypeAsmPartDefinition, item.Name, occurrence);
                switch (item)
                {
                    case ExportItemCADHOOPS cad:
                        var source = Entity(cad.ModelPtr);
                        if (source != null)
                        {
                            // A model item scales by its own unit value instead: a millimetre
                            // model (UnitValue 1) exported in inches (25.4) is scaled by 1/25.4.
                            double cadScale = source.UnitValue / modelFile.UnitValue;
                            foreach (var child in source.Children)
                            {
                                CopyEntity(child, part, cadScale);
                            }
                        }
                        break;
                    case ExportItemPoint point:
                        NewEntity(A3DEEntityType.kA3DTypeRiPoint, item.Name, part).Data = new[] { point.Pt.x * scale, point.Pt.y * scale, point.Pt.z * scale };
                        break;
                    case ExportItemGeom geom:
                        var face = ToFace(geom.Geom, scale);
                        if (face != null)
                        {
                            NewEntity(A3DEEntityType.kA3DTypeRiBrepModel, item.Name, part).Children.Add(face);
                        }
                        break;
                    case ExportItemMesh mesh:
                        var poly = NewEntity(A3DEEntityType.kA3DTypeRiPolyBrepModel, item.Name, part);
                        // Mesh vertices are written flattened as x, y, z triples.
                        poly.Data = mesh.MeshData.Vertices.SelectMany(v => new[] { v.x * scale, v.y * scale, v.z * scale }).ToArray();
                        break;
                    case ExportItemFrame frame:
                        var o = frame.Frame.GetTranslation();
                        // A frame is written as a point at its translation.
                        NewEntity(A3DEEntityType.kA3DTypeRiPoint, item.Name, part).Data = new[] { o.x * scale, o.y * scale, o.z * scale };
                        break;
                }
            }
            // The export status is only logged; nothing is thrown here when it is not a success.
            var status = A3DStandIn.A3DAsmModelFileExportToFile(modelFile, filePath);
            exchangeInteropLogger.Info("ExportToCADFile: " + filePath + ", status " + status);
        }

        /// <summary>
        /// Writes Data in the layout GetFaceGeometry reads, with lengths scaled and directions not;
        /// returns null for any other geometry type.
        /// </summary>
        static A3DEntity ToFace(GeometryBase geom, double scale)
        {
            var face = new A3DEntity { Type = A3DEEntityType.kA3DTypeTopoFace };
            var o = geom.GetOrigin();
            switch (geom)
            {
                case Sphere s:
                    face.Surface = "Sphere";
                    face.Data = new[] { o.x * scale, o.y * scale, o.z * scale, s.Radius * scale };
                    return face;
                case Cylinder c:
                    var a = c.GetDirection();
                    face.Surface = "Cylinder";
                    face.Data = new[] { o.x * scale, o.y * scale, o.z * scale, a.x, a.y, a.z, c.Radius * scale, c.Length * scale };
                    return face;
                case Plane p:
                    // the patch spans the outline's extent (none for an unbounded plane) along the plane's X and Y
                    var outline = (p as BoundedPlane)?.BoundingXYPointsInPlaneFrame ?? new List<NVector>();
                    // DefaultIfEmpty makes an empty outline give 0 for every bound, so an
                    // unbounded plane gets its corner at the frame origin and zero size. An
                    // outline whose x runs from -10 to 30 gives a width of 40 before scaling.
                    double x0 = outline.Select(q => q.x).DefaultIfEmpty().Min(), x1 = outline.Select(q => q.x).DefaultIfEmpty().Max();
                    double y0 = outline.Select(q => q.y).DefaultIfEmpty().Min(), y1 = outline.Select(q => q.y).DefaultIfEmpty().Max();
                    // The corner at the outline's minimum x and y is taken back into model
                    // coordinates through the plane frame.
                    var corner = p.Frame * new NVector(x0, y0, 0);
                    var n = p.GetNormal();
                    var u = p.Frame.GetXAxis();
                    face.Surface = "Plane";
                    face.Data = new[] { corner.x * scale, corner.y * scale, corner.z * scale, n.x, n.y, n.z, u.x, u.y, u.z, (x1 - x0) * scale, (y1 - y0) * scale };
                    return face;
                default:
                    return null;
            }
        }

        #endregion edits, serialization, export
    }
}
