/*
 * Represents one candidate edge collapse: its two vertex indices, the two triangles that share it,
 * a contraction point and a cost. The cheap constructor takes a given cost and marks the edge
 * incomplete, so it serves as an estimate or a lookup key. The full constructor checks the edge
 * and computes its cost, and any failed check clears IsValid and skips the remaining steps.
 * Equality and hashing use only the unordered vertex pair, while ordering uses only Cost.
 */
using System;
using System.Collections.Generic;
using LanreFen.FennoVan.Core.Math.Primitives;

namespace LanreFen.FennoVan.Core.Math
{
    namespace Meshing.Decimation.BoundingMesh
    {
        internal class DecimationEdge : IComparable
        {
            public readonly int Vertex1;
            public readonly int Vertex2;
            public int EdgeTriangle1;
            public int EdgeTriangle2;

            /// <summary>
            /// Sum of the two endpoints' squared-distance matrices; the cheap constructor leaves it
            /// unset.
            /// </summary>
            public readonly Matrix EdgeCostMatrix;
            public readonly Point ContractionPoint;
            public readonly double Cost;
            /// <summary>
            /// True only for edges from the cheap constructor, whose Cost is not computed from
            /// geometry.
            /// </summary>
            public readonly bool Incomplete;

            public bool IsValid { get; private set; }


            public DecimationEdge(int vertex1, int vertex2, double cost)
            {
                // Equal indices make the constructor return early, leaving both vertices at 0,
                // IsValid false and Incomplete false.
                if (vertex1 == vertex2)
                {
                    return;
                }

                IsValid = true;
                Incomplete = true;
                Vertex1 = vertex1;
                Vertex2 = vertex2;
                Cost = cost;
            }

            public DecimationEdge(int vertex1, int vertex2, Dictionary<int, List<int>> dictionaryTrianglesPerPoint, List<int> faceIndices, List<Point> points)
            {
                if (vertex1 == vertex2)
                {
                    return;
                }

                Vertex1 = vertex1;
                Vertex2 = vertex2;
                IsValid = true;
                Incomplete = false;

                // Both vertices must have entries in the map, or the indexer throws.
                var trianglesVertex1 = dictionaryTrianglesPerPoint[Vertex1];
                var trianglesVertex2 = dictionaryTrianglesPerPoint[Vertex2];
                
                EdgeCostMatrix = GetEdgeCostMatrix(points);
                // From here each step runs only if the earlier ones left IsValid true: first the
                // shared triangles, then the border check, then the solve.
                SetEdgeTriangles(trianglesVertex1, trianglesVertex2);
                if (!IsValid)
                {
                    return;
                }
                
                FilterOutBorderEdges(trianglesVertex1, trianglesVertex2, faceIndices);
                if (!IsValid)
                {
                    return;
                }

                GetMinimumCostConstrainedPoint(trianglesVertex1, trianglesVertex2, faceIndices, points, out ContractionPoint, out Cost);
            }
            
            private void UpdateValidity(bool isValid)
            {
                // Combining with AND means that once a check fails, the edge stays invalid.
                IsValid &= isValid;
            }

            private void FilterOutBorderEdges(List<int> trianglesVertex1, List<int> trianglesVertex2, List<int> faceIndices)
            {
                FilterOutBorderEdges(Vertex1, trianglesVertex1, faceIndices);
                if (!IsValid)
                {
                    return;
                }
                FilterOutBorderEdges(Vertex2, trianglesVertex2, faceIndices);
            }

            /// <summary>
            /// Each triangle around the vertex contributes the two sides that touch the vertex, and
            /// each side is toggled in or out of a set. In a closed fan every such side belongs to
            /// two triangles and cancels: the fan (v,a,b), (v,b,c), (v,c,a) leaves the set empty.
            /// Without the third triangle, v–a and v–c remain and the edge is marked invalid.
            /// </summary>
            private void FilterOutBorderEdges(int vertex, List<int> trianglesVertex, List<int> faceIndices)
            {
                var allEdges = new HashSet<Tuple<int, int>>();
                void AddAndRemoveFromSet(Tuple<int, int> edge)
                {
                    if (allEdges.Contains(edge))
                    {
                        allEdges.Remove(edge);
                    }
                    else
                    {
                        allEdges.Add(edge);
                    }
                }

                foreach (var tri in trianglesVertex)
                {
                    Mesh.GetPointsByTriangleIdx(tri, faceIndices, out var p1Idx, out var p2Idx, out var p3Idx);

                    // The defaults assume the vertex is the triangle's first point; the branches
                    // pick the other two points when it is second or third.
                    var connectToIdx = p2Idx;
                    var triangleVertex2 = p3Idx;
                    if (p3Idx == vertex)
                    {
                        connectToIdx = p1Idx;
                        triangleVertex2 = p2Idx;
                    }
                    else if (p2Idx == vertex)
                    {
                        connectToIdx = p1Idx;
                        triangleVertex2 = p3Idx;
                    }


                    // Sides are keyed as (smaller, larger), so the same side coming from two
                    // triangles cancels.
                    AddAndRemoveFromSet(vertex < connectToIdx ? new Tuple<int, int>(vertex, connectToIdx) : new Tuple<int, int>(connectToIdx, vertex));
                    AddAndRemoveFromSet(
                        vertex < triangleVertex2
                            ? new Tuple<int, int>(vertex, triangleVertex2)
                            : new Tuple<int, int>(triangleVertex2, vertex));
                }

                UpdateValidity(allEdges.Count == 0);
            }

            private void SetEdgeTriangles(List<int> trianglesVertex1, List<int> trianglesVertex2)
            {
                // Intersect yields the distinct triangles used by both endpoints. An interior
                // manifold edge has exactly two; a border edge has one.
                var edgeTrianglesIdxs = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Intersect(trianglesVertex1, trianglesVertex2));

                if (edgeTrianglesIdxs.Count != 2)
                {
                    UpdateValidity(false);
                    return;
                }

                EdgeTriangle1 = edgeTrianglesIdxs[0];
                EdgeTriangle2 = edgeTrianglesIdxs[1];
            }

            private Matrix GetEdgeCostMatrix(List<Point> points)
            {
                var matrix = new Matrix(4);

                // Adding both matrices makes the cost of a point the sum of its squared distances
                // to the two endpoints.
                matrix += GetVertexCostMatrix(Vertex1, points);
                matrix += GetVertexCostMatrix(Vertex2, points);

                return matrix;
            }

            private Matrix GetVertexCostMatrix(int vertex, List<Point> points)
            {
                var point = points[vertex];
                // With last column (−x, −y, −z, 0), this matrix maps a homogeneous point (px, py,
                // pz, 1) to (px−x, py−y, pz−z, 0), so vᵀ(MᵀM)v is the squared distance to this
                // vertex.
                var matrix = Matrix.CreateIdentity(4);
                matrix[0, 3] = -point[0];
                matrix[1, 3] = -point[1];
                matrix[2, 3] = -point[2];
                matrix[3, 3] = 0;

                return matrix.Transpose() * matrix;
            }

            private void GetMinimumCostConstrainedPoint(List<int> firstVertexTriangles, List<int> secondVertexTriangles, List<int> faceIndices,
                                                        List<Point> points, out Point minimumConstrainedPoint, out double cost)
            {
                minimumConstrainedPoint = null;
                cost = double.PositiveInfinity;

                // A NaN in the cost matrix, such as one coming from a NaN coordinate, marks the
                // edge invalid before the solver is called.
                if (double.IsNaN(EdgeCostMatrix[0, 0]))
                {
                    UpdateValidity(false);
                    return;
                }

                // C# zero-initialises the array, so the objective is purely quadratic.
                double[] linearCoefficients = new double[4];
                var quadraticCoefficients = EdgeCostMatrix;
                // One plane is taken per triangle around each endpoint; the two edge triangles are
                // in both lists, so their planes appear twice.
                List<Vector4D> allPlanes = GetAllPlanesForTriangles(firstVertexTriangles, faceIndices, points);
                allPlanes.AddRange(GetAllPlanesForTriangles(secondVertexTriangles, faceIndices, points));

                Matrix constraints = new Matrix(allPlanes.Count, 4);
                for (int i = 0; i < allPlanes.Count; i++)
                {
                    constraints.SetRow(i, new GenericVector(allPlanes[i]));
                }
                // Every constraint row gets the same threshold, 0, and the same value, positive
                // infinity.
                double[] constraintsValues = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(double.PositiveInfinity, allPlanes.Count));
                double[] constraintsThresholds = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(0.0, allPlanes.Count));
                // Equal lower and upper bounds of 1 pin the fourth coordinate, so the solution is
                // a homogeneous point whose first three entries form the contraction point.
                double[] upperBounds = {double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity, 1};
                double[] lowerBounds = {double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity, 1};

                bool algorithmPerformed = MathFactory.GetQuadraticProgramSolver().SolveQuadraticProgram(linearCoefficients, quadraticCoefficients,
                                                                                constraints, constraintsThresholds, constraintsValues,
                                                                                lowerBounds, upperBounds, out var solutionArray, out cost);
                if (algorithmPerformed)
                {
                    minimumConstrainedPoint = new Point(solutionArray[0], solutionArray[1], solutionArray[2]);
                }

                // If the solve fails, the point stays null and the edge is marked invalid.
                UpdateValidity(algorithmPerformed);
            }

            private List<Vector4D> GetAllPlanesForTriangles(List<int> vertexTriangles, List<int> faceIndices, List<Point> points)
            {
                var plans = new List<Vector4D>();
                foreach (var triangle in vertexTriangles)
                {
                    Mesh.GetPointsOnTriangle(triangle, faceIndices, points, out var p0, out var p1, out var p2);
                    var plane = new Plane(p0, p1, p2);

                    plans.Add(plane.ToVector());
                }

                return plans;
            }

            

            public override bool Equals(object obj)
            {
                // A null argument or any other type compares unequal.
                var edgeToCompare = obj as DecimationEdge;
                if (edgeToCompare == null)
                {
                    return false;
                }

                return Equals(edgeToCompare);
            }

            protected bool Equals(DecimationEdge decimationEdge)
            {
                return Equals(Vertex1, decimationEdge.Vertex1) && Equals(Vertex2, decimationEdge.Vertex2) ||
                       Equals(Vertex1, decimationEdge.Vertex2) && Equals(Vertex2, decimationEdge.Vertex1);
            }

            public override int GetHashCode()
            {
                // The product is symmetric, so (3,7) and (7,3) hash alike, matching equality on
                // unordered pairs.
                return Vertex1.GetHashCode() * 397 * Vertex2.GetHashCode();
            }

            public int CompareTo(object obj)
            {
                var edgeToCompare = obj as DecimationEdge;

                if (edgeToCompare == null)
                {
                    throw new ArgumentException("Cannot compare graph edges");
                }
                // Ordering uses Cost alone, so edges with equal cost compare as 0 whatever their
                // vertices.
                return Cost.CompareTo(edgeToCompare.Cost);
            }

            public override string ToString()
            {
                return "Decimation edge, cost " + Cost + " vertices " + Vertex1 + " " + Vertex2 + ", edge triangles " + EdgeTriangle1 + " " +
                       EdgeTriangle2 + ", contraction point " + ContractionPoint + ", cost matrix " + EdgeCostMatrix;
            }
        }
    }
}
