/*
 * Reduces a triangle mesh by repeatedly collapsing its cheapest interior edge into one new point
 * until enough triangles are gone. Initialize copies the mesh's points and face indices, builds a
 * point-to-triangles map and fills a cost-ordered set with every valid edge. DecimateMesh pops
 * edges from that set and collapses them, and ToMesh deletes the collapsed triangles and builds
 * the result. The calls must come in that order, because the point and face lists stay null until
 * Initialize runs. Collapsed triangles stay in the face list until ToMesh, so a triangle index
 * keeps naming the same triangle throughout decimation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using LanreFen.FennoVan.Core.Interfaces;
using LanreFen.FennoVan.Core.Math.Collections;
using LanreFen.FennoVan.Core.Math.Primitives;
using System.Runtime.CompilerServices;

namespace LanreFen.FennoVan.Core.Math
{
    namespace Meshing.Decimation.BoundingMesh
    {
        public sealed class BoundingMeshDecimation : MeshDecimationAlgorithm
        {
            /// <summary>
            /// Candidate edges are ordered by DecimationEdge.CompareTo, which compares Cost, so the
            /// minimum is the cheapest collapse.
            /// </summary>
            private readonly IPrioritySet<DecimationEdge>  _edgePrioritySet;
            /// <summary>
            /// Maps a point index to the indices of the triangles that reference it, and is kept in
            /// step with the face index rewrites in each collapse.
            /// </summary>
            private readonly Dictionary<int, List<int>>    _dictionaryTrianglesPerPoint;
            /// <summary>
            /// Holds the indices of triangles removed by collapses, two per collapse; they are
            /// deleted from the face list only in ToMesh.
            /// </summary>
            private readonly List<int>                     _trianglesToRemove;
            /// <summary>
            /// Holds three indices per triangle, so triangle t occupies slots 3t to 3t+2.
            /// </summary>
            private          List<int>                     _faceIndices;
            private          List<Point>                   _points;
            
            public BoundingMeshDecimation()
            {
                _edgePrioritySet             = new QuickPrioritySet<DecimationEdge>();
                _dictionaryTrianglesPerPoint = new Dictionary<int, List<int>>();
                _trianglesToRemove           = new List<int>();
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            private void AddTriangleToPoint(int point, int triangle)
            {
                // Lists are created on first use; a triangle added twice for the same point is
                // stored twice.
                if (!_dictionaryTrianglesPerPoint.ContainsKey(point))
                {
                    _dictionaryTrianglesPerPoint[point] = new List<int>();
                }

                _dictionaryTrianglesPerPoint[point].Add(triangle);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            private void RemoveTriangleToPoint(int point, int triangle)
            {
                // List.Remove drops only the first match and does nothing if the triangle is
                // absent, but the point must already have an entry or the indexer throws.
                _dictionaryTrianglesPerPoint[point].Remove(triangle);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            private void CollapseEdge(DecimationEdge edge)
            {
                // The contraction point is appended, so its index is the old point count: with 100
                // points it becomes index 100.
                _points.Add(edge.ContractionPoint);
                var contractionPointIdx = _points.Count - 1;
                var vertex1             = edge.Vertex1;
                var vertex2             = edge.Vertex2;
                var edgeTriangle1       = edge.EdgeTriangle1;
                var edgeTriangle2       = edge.EdgeTriangle2;
                // Both triangles that share the collapsed edge become degenerate, so they are
                // queued for removal.
                _trianglesToRemove.Add(edgeTriangle1);
                _trianglesToRemove.Add(edgeTriangle2);

                // Update triangles linked to vertex contraction points
                var allTrianglesModified = new HashSet<int>();
                // Gathers the triangles around either endpoint; the HashSet keeps a triangle
                // shared by both, such as the two edge triangles, only once.
                _dictionaryTrianglesPerPoint[vertex1].ForEach(i => { allTrianglesModified.Add(i);});
                _dictionaryTrianglesPerPoint[vertex2].ForEach(i => { allTrianglesModified.Add(i);});

                var allEdgesToUpdate = new HashSet<DecimationEdge>();
                foreach (var triangle in allTrianglesModified)
                {
                    Mesh.GetPointsByTriangleIdx(triangle, _faceIndices, out var p0, out var p1, out var p2);
                    var trianglePoints = new[] {p0, p1, p2};
                    for (var pointTriangleIdx = 0; pointTriangleIdx < trianglePoints.Length; pointTriangleIdx++)
                    {
                        var point = trianglePoints[pointTriangleIdx];
                        // Removed triangles are dropped from each adjacent point's list before
                        // neighbor edges are gathered, so they contribute no edges.
                        RemoveTriangleToPoint(point, edgeTriangle1);
                        RemoveTriangleToPoint(point, edgeTriangle2);

                        foreach (var aTriangle in _dictionaryTrianglesPerPoint[point])
                        {
                            Mesh.GetPointsByTriangleIdx(aTriangle, _faceIndices, out var pa, out var pb, out var pc);
                            // These cost-0 edges serve only as lookup keys, because DecimationEdge
                            // equality compares the unordered vertex pair and ignores the cost. A
                            // side whose two indices match gives an invalid edge with both
                            // vertices left at 0.
                            allEdgesToUpdate.Add(new DecimationEdge(pa, pb, 0));
                            allEdgesToUpdate.Add(new DecimationEdge(pa, pc, 0));
                            allEdgesToUpdate.Add(new DecimationEdge(pc, pb, 0));
                        }
                    }

                    // The triangle is rewritten only after its points were read above, so the
                    // lookups for it still see the old endpoint indices.
                    ExchangeVertex(vertex1, vertex2, contractionPointIdx, triangle);

                    // Only surviving triangles are attached to the new point; after the exchange
                    // each of the two edge triangles holds two identical indices.
                    if (triangle != edgeTriangle1 && triangle != edgeTriangle2)
                    {
                        AddTriangleToPoint(contractionPointIdx, triangle);
                    }
                }

                // Update neighbor triangle edges associated with the contracted edge
                foreach (var edgeToUpdate in allEdgesToUpdate)
                {
                    var vertexToUpdate1 = edgeToUpdate.Vertex1;
                    // Either old endpoint maps to the new point: with endpoints 4 and 9 and new
                    // index 120, the edge (9,15) becomes (120,15).
                    vertexToUpdate1     = (vertexToUpdate1 != vertex1 && vertexToUpdate1 != vertex2) ? vertexToUpdate1 : contractionPointIdx;

                    var vertexToUpdate2 = edgeToUpdate.Vertex2;
                    vertexToUpdate2     = (vertexToUpdate2 != vertex1 && vertexToUpdate2 != vertex2) ? vertexToUpdate2 : contractionPointIdx;

                    if (_edgePrioritySet.TryGetValue(edgeToUpdate, out var foundEdgeToUpdate))
                    {
                        _edgePrioritySet.Remove(foundEdgeToUpdate);
                        // The rebuilt edge is incomplete and carries the old cost as an estimate;
                        // its real cost is computed only when it reaches the front in
                        // DecimateMesh.
                        var newEdge = new DecimationEdge(vertexToUpdate1, vertexToUpdate2, foundEdgeToUpdate.Cost);
                        // Only edges that were valid before the collapse are put back in the set.
                        if (foundEdgeToUpdate.IsValid)
                        {
                            _edgePrioritySet.Add(newEdge);
                        }
                    }
                }
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            private void ExchangeVertex(int replaceThis, int orReplaceThis, int forThis, int inThisTriangle)
            {
                // A triangle's slots start at 3 × its index, so triangle 5 covers face slots 15,
                // 16 and 17.
                var triangleIdx = inThisTriangle * 3;
                for (var pointIdx = 0; pointIdx < 3; pointIdx++)
                {
                    var idxFace = triangleIdx + pointIdx;
                    if (_faceIndices[idxFace] != replaceThis && _faceIndices[idxFace] != orReplaceThis)
                    {
                        continue;
                    }

                    _faceIndices[idxFace] = forThis;
                }
            }

            public override void Initialize(IMesh decimationMesh)
            {
                Console.WriteLine("Initialize Mesh Decimation");

                // Clearing the old state lets Initialize run again on another mesh; ToList below
                // gives this class its own lists to edit.
                _dictionaryTrianglesPerPoint.Clear();
                _edgePrioritySet.Clear();
                _trianglesToRemove.Clear();

                _faceIndices = System.Linq.Enumerable.ToList(decimationMesh.FaceIndices);
                _points      = System.Linq.Enumerable.ToList(decimationMesh.Points);

                // Edges are stored as (smaller, larger) index pairs, so a side shared by two
                // triangles appears once; Tuple compares by value.
                var allEdges      = new HashSet<Tuple<int, int>>();
                for (var triangleIdx = 0; triangleIdx < _faceIndices.Count / 3; triangleIdx++)
                {
                    Mesh.GetPointsByTriangleIdx(triangleIdx, _faceIndices, out var p1Idx, out var p2Idx, out var p3Idx);

                    AddTriangleToPoint(p1Idx, triangleIdx);
                    AddTriangleToPoint(p2Idx, triangleIdx);
                    AddTriangleToPoint(p3Idx, triangleIdx);

                    allEdges.Add(new Tuple<int, int>(BfMath.Min(p1Idx, p2Idx), BfMath.Max(p1Idx, p2Idx)));
                    allEdges.Add(new Tuple<int, int>(BfMath.Min(p2Idx, p3Idx), BfMath.Max(p2Idx, p3Idx)));
                    allEdges.Add(new Tuple<int, int>(BfMath.Min(p1Idx, p3Idx), BfMath.Max(p1Idx, p3Idx)));
                }

                foreach (var t in allEdges)
                {
                    var (p1Idx, p2Idx) = t;
                    // The full constructor computes the real cost now, so every initial edge is
                    // complete; border, non-manifold and unsolvable edges come back invalid and
                    // are left out.
                    var edge = new DecimationEdge(p1Idx, p2Idx, _dictionaryTrianglesPerPoint, _faceIndices, _points);
                    if (edge.IsValid)
                    {
                        _edgePrioritySet.Add(edge);
                    }
                }

                Console.WriteLine("Finish Initialize Mesh Decimation");
            }

            public override void DecimateMesh(double targetTrianglePercentageReduction)
            {
                Console.WriteLine("Start Mesh Decimation");

                // Counts every triangle in the face list, including queued ones, because removals
                // are deferred to ToMesh.
                var startTriangleCount  = _faceIndices.Count / 3;
                var stopwatch = Stopwatch.StartNew();

                // The loop stops when no candidates remain or the remaining count is at most the
                // given fraction of the start. With 1000 triangles and 0.3 it stops once 700 are
                // queued, after 350 collapses.
                while (_edgePrioritySet.Count() > 0 && startTriangleCount - _trianglesToRemove.Count > targetTrianglePercentageReduction * startTriangleCount)
                {
                    var edgeToCollapse = _edgePrioritySet.GetAndRemoveMinimumValue();

                    if (edgeToCollapse.Incomplete)
                    {
                        // If edge cost has not being calculated calculate it, re-compare with previous cost estimation and rearrange priority set
                        var previousCost         = edgeToCollapse.Cost;
                        var evaluatedEdge        = new DecimationEdge(edgeToCollapse.Vertex1, edgeToCollapse.Vertex2, _dictionaryTrianglesPerPoint,
                                                                      _faceIndices, _points);
                        
                        // The edge is requeued when its real cost exceeds twice the estimate. An
                        // estimate of 2 with real cost 5 gives (5−2)/2 = 1.5 and requeues, while a
                        // real cost of 3 gives 0.5 and the edge collapses.
                        if ((evaluatedEdge.Cost - previousCost) / previousCost > 1)
                        {
                            _edgePrioritySet.Remove(edgeToCollapse);
                            _edgePrioritySet.Add(evaluatedEdge);
                            // After requeuing, the loop pops the new minimum, which may be a
                            // different edge.
                            continue;
                        }
                        edgeToCollapse = evaluatedEdge;
                    }

                    if (edgeToCollapse.IsValid)
                    {
                        CollapseEdge(edgeToCollapse);
                    }
                }
                stopwatch.Stop();
                // Integer division prints the elapsed time in whole seconds.
                Console.WriteLine("Finish Mesh Decimation, time " + stopwatch.ElapsedMilliseconds/1000 + " removed triangles " + _trianglesToRemove.Count);
            }

            public override IMesh ToMesh()
            {
                Console.WriteLine("Converting Mesh Decimation to Mesh");
                // Sorting ascending and deleting from the highest index down keeps the lower
                // triangle indices pointing at the right slots.
                _trianglesToRemove.Sort();
                
                for (var trianglesToRemoveIdx = _trianglesToRemove.Count - 1; trianglesToRemoveIdx >= 0; trianglesToRemoveIdx--)
                {
                    var triangleIdx      = _trianglesToRemove[trianglesToRemoveIdx];
                    var faceIndexRemoveIdx = 3 * triangleIdx;
                    for (var i = 0; i < 3; i++)
                    {
                        // Each RemoveAt shifts the rest of the list left, so removing at the same
                        // slot three times deletes all three of the triangle's indices.
                        _faceIndices.RemoveAt(faceIndexRemoveIdx);
                    }
                }
                Console.WriteLine("Finished Converting Mesh Decimation to Mesh");
                
                // The point list still holds the old endpoints and every contraction point;
                // RemoveUnusedPoints is then applied to the new mesh.
                var resultingMesh = new Mesh(_points, _faceIndices);
                Mesh.RemoveUnusedPoints(resultingMesh);

                return resultingMesh;
            }
        }
    }
}
