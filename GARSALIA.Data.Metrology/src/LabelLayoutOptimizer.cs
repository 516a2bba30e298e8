/*
 * Scores and adjusts a layout of callout labels for a numeric solver through ISolveable. Each
 * shown label contributes two variables, the x and y of its rectangle's top-left corner, in
 * label-list order. EvaluateSystem fills a residual array with weighted penalties: three slots for
 * each pair of shown labels, followed by three slots for each shown label. Penalties are computed
 * from the current label rectangles and leader lines, not from an x array, so new values must be
 * written with SetObjectFromX before evaluating. All geometry is enlarged by Margin, which comes
 * from the engine's settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Optimization;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Solves for the positions of the labels
    /// </summary>
    public class LabelLayoutOptimizer: ISolveable
    {
        /// <summary>
        /// Supplies Settings, from which the board, the margin and every penalty weight are read on
        /// each access.
        /// </summary>
        public LabelLayoutEngine layoutEngine;
        /// <summary>
        /// The labels being positioned; their rectangles are read and overwritten in place.
        /// </summary>
        public LabelLayoutSet labelSet;

        public LabelLayoutOptimizer(LabelLayoutEngine engine, LabelLayoutSet setToOptimize)
        {
            layoutEngine = engine;
            labelSet = setToOptimize;
        }

        /// <summary>
        /// Fetched from the engine on every use, so settings replaced on the engine take effect at
        /// the next evaluation.
        /// </summary>
        private LabelLayoutSettings Settings => layoutEngine.Settings;
        private NRectangle Board => Settings.board;
        /// <summary>
        /// Re-derived on each use, so it follows changes to the board or to edgeSpacingFactor.
        /// </summary>
        private double Margin => Settings.Margin;

        /// <summary>
        /// Get the size of the system
        /// </summary>
        public void GetSystemSize(out int variablesX, out int equationsRHS)
        {
            int visibleLabelCount = labelSet.GetVisibleLabels().Count;
            variablesX = visibleLabelCount * 2;

            //Every visible label is evaluated for three functions and every pair of visible labels for three more
            List<Tuple<int, int>> labelComparisonList = GetLabelComparisonList();//ignores hidden labels
            // Example: four shown labels give 8 variables and six pairs, so 4*3 + 6*3 = 30
            // residuals, which matches the slots EvaluateSystem addresses.
            equationsRHS = visibleLabelCount * 3 + labelComparisonList.Count * 3;
        }

        /// <summary>
        /// Gets the perturbation for each variable
        /// </summary>
        public void GetPerturbationValues(double[] dx)
        {
            int varIdx = 0;
            foreach (LabelLayoutItem item in labelSet.labels)
            {
                if (!item.show) continue;
                // A step of 1.0 for both coordinates of every shown label, in the same order
                // GetXFromObject uses.
                dx[varIdx++] = 1.0;
                dx[varIdx++] = 1.0;
            }
        }

        /// <summary>
        /// Reads the label positions into the x's
        /// </summary>
        public void GetXFromObject(double[] x)
        {
            int varIdx = 0;
            foreach (LabelLayoutItem item in labelSet.labels)
            {
                // Hidden labels are skipped here, in GetPerturbationValues and in SetObjectFromX
                // alike, so entries 2k and 2k+1 always belong to the k-th shown label.
                if (!item.show) continue;
                x[varIdx++] = item.labelRect.TopLeft.x;
                x[varIdx++] = item.labelRect.TopLeft.y;
            }
        }

        /// <summary>
        /// Writes the x's back into the label positions
        /// </summary>
        public void SetObjectFromX(double[] x)
        {
            int varIdx = 0;
            foreach (LabelLayoutItem item in labelSet.labels)
            {
                if (!item.show) continue;
                // Writes the corner coordinates straight into the label rectangles, which is where
                // EvaluateSystem reads positions from.
                item.labelRect.TopLeft.x = x[varIdx++];
                item.labelRect.TopLeft.y = x[varIdx++];
            }
        }

        /// <summary>
        /// Evaluates the current layout and returns the root mean square of the rhs
        /// </summary>
        public double EvaluateOnly(bool finalEvaluation = false)
        {
            int variableCount, equationCount;
            GetSystemSize(out variableCount, out equationCount);
            double[] x = new double[variableCount];
            double[] rhs = new double[equationCount];
            GetXFromObject(x);
            EvaluateSystem(rhs, finalEvaluation);
            // Square root of the mean of the squared residuals. With no shown labels the residual
            // array is empty and the result is 0.
            return SumRhs(rhs).SafeSqrt();
        }

        private double SumRhs(double[] rhs)
        {
            double sum = rhs.Sum(d => d * d);
            int count = rhs.Length;
            // Guards an empty residual array, so the mean is 0 instead of 0/0.
            if (count < 1) count = 1;
            return sum / count;
        }

        /// <summary>
        /// One residual term: the rhs slot it writes and the label it concerns. The optimizer field
        /// is assigned just before evaluation.
        /// </summary>
        abstract class ObjectiveComponent
        {
            public int rhsIdx;
            public int labelIdxA;
            public LabelLayoutOptimizer optimizer;

            /// <summary>
            /// finalEval lets a component record diagnostics; only the crossing component uses it.
            /// </summary>
            public abstract double Evaluate(bool finalEval=false);
        }

        abstract class ObjectiveComponentAB : ObjectiveComponent
        {
            public int labelIdxB;

            /// <summary>
            /// Default of zero; every concrete pair component overrides it.
            /// </summary>
            public override double Evaluate(bool finalEval=false) { return 0; }
        }

        class OCLabelOverlap : ObjectiveComponentAB
        {
            public override double Evaluate(bool finalEval=false) { return optimizer.FindLabelOverlapArea(labelIdxA, labelIdxB)
                * optimizer.Settings.calloutAreaOverlapWeight; }
        }

        class OCLeadertoCalloutOverlap : ObjectiveComponentAB
        {
            public override double Evaluate(bool finalEval=false) { return optimizer.FindLeaderToCalloutOverlapAreas(labelIdxA, labelIdxB)
                * optimizer.Settings.leaderLineCalloutAreaOverlapWeight; }
        }

        class OCLeaderLineCrossing : ObjectiveComponentAB
        {
            public IntersectionInfo intersection;

            public override double Evaluate(bool finalEval=false) {
                // The value is null when either leader is missing or the leaders do not cross.
                // Such pairs contribute 0 and record nothing.
                double? val = optimizer.FindLeaderLineCrossingArea(labelIdxA, labelIdxB) * optimizer.Settings.leaderLineCrossingWeight;
                // On a final evaluation each real crossing is kept for the remainingIntersections
                // report.
                if (finalEval && (val != null))
                {
                    intersection = new IntersectionInfo()
                    {
                        idxA = labelIdxA,
                        idxB = labelIdxB,
                        intersectionArea = (double) val
                    };
                }
                return val ?? 0; }
        }

        class OCOutsideBoard : ObjectiveComponent
        {
            public override double Evaluate(bool finalEval=false) { return optimizer.FindOutsideBoardArea(labelIdxA)
                * optimizer.Settings.outsideEdgeWeight; }
        }

        class OCEdgeProximity : ObjectiveComponent
        {
            public override double Evaluate(bool finalEval=false) { return optimizer.FindEdgeProximityArea(labelIdxA)
                * optimizer.Settings.nearEdgeWeight; }
        }

        class OCLeaderToItsCallout : ObjectiveComponent
        {
            public override double Evaluate(bool finalEval=false) { return optimizer.FindLeaderToItsCalloutOverlapArea(labelIdxA)
                * optimizer.Settings.leaderLineToItsCalloutOverlapWeight; }
        }

        /// <summary>
        /// Evaluate the current layout into an rhs
        /// </summary>
        /// <param name="rhsResult"></param>
        /// <param name="finalEvaluation"></param>
        /// <param name="cancelToken"></param>
        public void EvaluateSystem(double[] rhsResult, bool finalEvaluation=false, CancellationTokenSource cancelToken = null)
        {
            //Prepare the rhs result

            //We are now including all these components into one big list to evaluate them
            List<ObjectiveComponent> components = new List<ObjectiveComponent>();

            //We cannot multithread the guts of these components without restructuring (unless the
            //the rhsIdx functions evaluate at the same address - a big nono)

            for (int idx=0;idx<rhsResult.Length;idx++)
            {
                // Slots whose weight is zero get no component, so clearing leaves them at 0
                // instead of a value left over from an earlier call.
                rhsResult[idx] = 0;
            }

            List<Tuple<int, int>> labelComparisonList = GetLabelComparisonList(); //ignores hidden labels

            //First go through comparisons
            for (int ctr = 0; ctr < labelComparisonList.Count; ctr++)
            {
                int labelIdxA = labelComparisonList[ctr].Item1;
                int labelIdxB = labelComparisonList[ctr].Item2;
                // Pair ctr owns slots 3ctr to 3ctr+2: label overlap, leader to the other callout,
                // and leader crossing. Example: pair 2 writes slots 6, 7 and 8.
                int rhsOffset = ctr * 3; //there's three functions tested/chosen for each comparison
                // A zero weight skips the component entirely, so its geometry is never computed.
                if (Settings.calloutAreaOverlapWeight != 0)
                {
                    components.Add(new OCLabelOverlap()
                    {
                        labelIdxA = labelIdxA, labelIdxB = labelIdxB,
                        rhsIdx = rhsOffset
                    });
                }
                if (Settings.leaderLineCalloutAreaOverlapWeight != 0)
                {
                    components.Add(new OCLeadertoCalloutOverlap()
                    {
                        labelIdxA = labelIdxA, labelIdxB = labelIdxB,
                        rhsIdx = rhsOffset+1
                    });
                }
                if (Settings.leaderLineCrossingWeight != 0)
                {
                    components.Add(new OCLeaderLineCrossing()
                    {
                        labelIdxA = labelIdxA, labelIdxB = labelIdxB,
                        rhsIdx = rhsOffset+2
                    });
                }
            }


            //Now go through the visible labels
            int offsetForVisibleLabelComparisons = labelComparisonList.Count * 3;
            List<int> visibleLabels = labelSet.GetVisibleLabels();
            for (int ctr = 0; ctr < visibleLabels.Count; ctr++)
            {
                int labelIdx = visibleLabels[ctr];
                // Per-label slots follow all pair slots. Example: with 6 pairs, the third shown
                // label (ctr 2) writes slots 18 + 6 = 24, 25 and 26.
                int rhsOffset = offsetForVisibleLabelComparisons + ctr * 3; //there's three functions tested/chosen for each label evaluated
                if (Settings.outsideEdgeWeight != 0)
                {
                    components.Add(new OCOutsideBoard()
                    {
                        labelIdxA = labelIdx,
                        rhsIdx = rhsOffset
                    });
                }
                if (Settings.nearEdgeWeight != 0)
                {
                    components.Add(new OCEdgeProximity()
                    {
                        labelIdxA = labelIdx,
                        rhsIdx = rhsOffset + 1
                    });
                }
                if (Settings.leaderLineToItsCalloutOverlapWeight != 0)
                {
                    components.Add(new OCLeaderToItsCallout()
                    {
                        labelIdxA = labelIdx,
                        rhsIdx = rhsOffset + 2
                    });
                }
            }

            //Evaluate
            Parallel.ForEach(components, 
                crunchItm =>
                {
                    // Each component owns a distinct rhs slot, so no two parallel iterations write
                    // the same array element.
                    crunchItm.optimizer = this;
                    rhsResult[crunchItm.rhsIdx] = crunchItm.Evaluate(finalEvaluation);
                });

            //Capture some diagnostic info
            if (finalEvaluation)
            {
                // Replaced only on a final evaluation; otherwise the previous list stays.
                remainingIntersections = components.OfType<OCLeaderLineCrossing>().Where(p => p.intersection != null)
                    .Select(p => p.intersection).ToList();
            }
        }

        /// <summary>
        /// Gets a list of label indices to compare. labelIdxA is the former and labelIdxB is the later
        /// </summary>
        /// <returns></returns>
        private List<Tuple<int, int>> GetLabelComparisonList()
        {
            List<Tuple<int,int>> comparisonList = new List<Tuple<int, int>>();
            // Yields each unordered pair of shown labels once, with idxA < idxB, as indices into
            // labels. n shown labels give n(n-1)/2 pairs; for example, 4 give 6.
            for (int idxA = 0; idxA < (labelSet.labels.Count - 1); idxA++)
            {
                //ignore hidden labels
                if (!labelSet.labels[idxA].show) continue;
                for (int idxB = idxA + 1; idxB < labelSet.labels.Count; idxB++)
                {
                    //ignore hidden labels
                    if (!labelSet.labels[idxB].show) continue;

                    comparisonList.Add(new Tuple<int, int>(idxA, idxB));
                }
            }
            return comparisonList;
        }

        /// <summary>
        /// Intersects the leader lines of two labels
        /// </summary>
        /// <param name="idxA"></param>
        /// <param name="idxB"></param>
        /// <returns></returns>
        private double? FindLeaderLineCrossingArea(int idxA, int idxB)
        {
            //Get the rays to bounds. We want to enlarge these by the margins so that they respect the nominal boundary
            Ray2D aRay = labelSet.labels[idxA].GetLeaderLine();
            Ray2D bRay = labelSet.labels[idxB].GetLeaderLine();
            // A missing leader on either side means there is no crossing term.
            if ((aRay == null) || (bRay == null)) return null;

            //if the start points are the same, things will be unstable
            if (aRay.startPoint.IsEqualWithinTolerance(bRay.startPoint)) return null;

            Ray2D enlargedA = aRay.MakeCopy();
            // Extends each segment by Margin at its start, by shifting the start against normal
            // and adding the same amount to length.
            enlargedA.startPoint -= enlargedA.normal * Margin;
            enlargedA.length += Margin;

            Ray2D enlargedB = bRay.MakeCopy();
            enlargedB.startPoint -= enlargedB.normal * Margin;
            enlargedB.length += Margin;

            //We will not tolerate an intersection for either the extended leader lines nor the actual leader lines
            NVector2D intersection = enlargedA.BoundedIntersection(enlargedB);
            // A null here means there is no crossing within both bounded segments; the component
            // turns it into 0.
            if (intersection == null) return null;
            NVector2D aStart, aEnd, bStart, bEnd;
            enlargedA.GetEndPoints(out aStart, out aEnd);
            enlargedB.GetEndPoints(out bStart, out bEnd);

            double aStartDist = (intersection - aStart).Length();
            double aEndDist = (intersection - aEnd).Length();
            double bStartDist = (intersection - bStart).Length();
            double bEndDist = (intersection - bEnd).Length();

            // The distance from the crossing to the nearer end of each segment, multiplied, so
            // crossings deep inside both leaders cost most. Example: 3 from A's nearer end and 4
            // from B's gives 12 before weighting.
            return Math.Min(aEndDist, aStartDist) * Math.Min(bEndDist, bStartDist);
        }

        private double FindLabelOverlapArea(int idxA, int idxB)
        {
            LabelLayoutItem itmA = labelSet.labels[idxA];
            LabelLayoutItem itmB = labelSet.labels[idxB];
            // Overlap of the two margin-enlarged rectangles; a null from GetIntersectingArea
            // counts as 0.
            return itmA.GetEnlargedLabelRect(Margin).GetIntersectingArea(itmB.GetEnlargedLabelRect(Margin)) ?? 0;
        }

        private double FindLeaderToCalloutOverlapAreas(int idxA, int idxB)
        {
            LabelLayoutItem itmA = labelSet.labels[idxA];
            LabelLayoutItem itmB = labelSet.labels[idxB];
            double area = 0;
            // Squared length of each leader's run inside the other label's enlarged rectangle; the
            // two directions add. Example: 5 units inside gives 25.
            Ray2D ray = itmA.GetLeaderLine();
            if (ray!=null)
            {
                Ray2D aOverlap = itmB.GetEnlargedLabelRect(Margin).IntersectBoundedRayWithRectangleArea(ray);
                if (aOverlap?.length != null)
                    area += aOverlap.length.Value*aOverlap.length.Value;
            }
            Ray2D ray2 = itmB.GetLeaderLine();
            if (ray2!=null)
            {
                Ray2D aOverlap = itmA.GetEnlargedLabelRect(Margin).IntersectBoundedRayWithRectangleArea(ray2);
                if (aOverlap?.length != null)
                    area += aOverlap.length.Value*aOverlap.length.Value;
            }
            return area;
        }

        /// <summary>
        /// Finds the overlap for the leader to its callout.
        /// </summary>
        /// <param name="itmIdx"></param>
        /// <returns></returns>
        private double FindLeaderToItsCalloutOverlapArea(int itmIdx)
        {
            LabelLayoutItem item = labelSet.labels[itmIdx];
            double area = 0;
            Ray2D ray = item.GetLeaderLine();
            if (ray!=null)
            {
                // Same squared-length measure as FindLeaderToCalloutOverlapAreas, but against the
                // label's own enlarged rectangle.
                Ray2D overlap = item.GetEnlargedLabelRect(Margin).IntersectBoundedRayWithRectangleArea(ray);
                if (overlap?.length != null)
                    area += overlap.length.Value*overlap.length.Value;
            }
            return area;
        }

        private double FindOutsideBoardArea(int itmIdx)
        {
            NRectangle itmRect = labelSet.labels[itmIdx].GetEnlargedLabelRect(Margin);
            // Area of the enlarged rectangle reported as outside the board, or 0 when
            // GetOutsideArea gives null.
            double comboArea = Board.GetOutsideArea(itmRect) ?? 0;

            // True only when every corner lies outside the board.
            bool fullyOutside = itmRect.GetVertices().All(p => Board.IsPointOutside(p));

            double outsideBoardValue = 0;
            //Let's consider how far the label's nearest edge is away from the board's edge. Since the label is outside, it is of significant
            //magnitude. If the label is inside the board, we'll ignore this calculation because it is less significant
            if (fullyOutside)
            {
                // Adds the distance beyond the closest board side times the label's extent along
                // that side, so the penalty keeps growing as a fully outside label moves farther
                // away. Example: Top side, label top-left y 5, board top-left y 20, width 40: yVal
                // is -15, which gives 600.
                NRectangle.Side bestSide = Board.FindClosestSides(itmRect);
                if (bestSide==NRectangle.Side.Top)
                {
                    double yVal = itmRect.TopLeft.y - Board.TopLeft.y;
                    if (yVal < 0)
                        outsideBoardValue = (-yVal) * itmRect.Size.x;
                }
                else if (bestSide==NRectangle.Side.Bottom)
                {
                    double yVal = Board.BottomLeft.y - itmRect.BottomLeft.y;
                    if (yVal < 0)
                        outsideBoardValue = (-yVal) * itmRect.Size.x;
                }
                else if (bestSide==NRectangle.Side.Left)
                {
                    double xVal = itmRect.TopLeft.x - Board.TopLeft.x;
                    if (xVal < 0)
                        outsideBoardValue = (-xVal) * itmRect.Size.y;
                }
                else if (bestSide==NRectangle.Side.Right)
                {
                    double xVal = Board.TopRight.x - itmRect.TopRight.x;
                    if (xVal < 0)
                        outsideBoardValue = (-xVal) * itmRect.Size.y;
                }
            }
            return comboArea + outsideBoardValue;
        }

        /// <summary>
        /// Finds a positive number that is proportional to how close the label is to an edge of the board
        /// </summary>
        /// <param name="itmIdx"></param>
        /// <returns></returns>
        private double FindEdgeProximityArea(int itmIdx)
        {
            NRectangle itmRect = labelSet.labels[itmIdx].GetEnlargedLabelRect(Margin);
            // Only the side chosen by FindClosestSides is measured.
            NRectangle.Side bestSide = Board.FindClosestSides(itmRect);
            if (bestSide == NRectangle.Side.Top)
            {
                // A positive gap inside that edge times the label's extent along it. Example: Top
                // side, gap 10, width 40 gives 400, which becomes 40 after nearEdgeWeight 0.1.
                double yVal = itmRect.TopLeft.y - Board.TopLeft.y;
                if (yVal > 0) return yVal * itmRect.Size.x;
            }
            else if (bestSide == NRectangle.Side.Bottom)
            {
                double yVal = Board.BottomLeft.y - itmRect.BottomLeft.y;
                if (yVal > 0) return yVal * itmRect.Size.x;
            }
            else if (bestSide == NRectangle.Side.Left)
            {
                double xVal = itmRect.TopLeft.x - Board.TopLeft.x;
                if (xVal > 0) return xVal * itmRect.Size.y;
            }
            else if (bestSide == NRectangle.Side.Right)
            {
                double xVal = Board.TopRight.x - itmRect.TopRight.x;
                if (xVal > 0) return xVal * itmRect.Size.y;
            }

            // A gap of zero or less, or no matching side, costs nothing here; labels past the edge
            // are handled by FindOutsideBoardArea.
            return 0;
        }

        internal class IntersectionInfo : IComparable<IntersectionInfo>
        {
            public int idxA, idxB;
            public double intersectionArea;
            /// <summary>
            /// A larger intersectionArea sorts first, so a Sort puts the worst crossings at the
            /// front.
            /// </summary>
            public int CompareTo(IntersectionInfo other)
            {
                if (other.intersectionArea > intersectionArea) return 1;
                if (other.intersectionArea < intersectionArea) return -1;
                return 0;
            }
        }

        /// <summary>
        /// Crossings recorded by the last final EvaluateSystem call; starts empty.
        /// </summary>
        internal List<IntersectionInfo> remainingIntersections = new List<IntersectionInfo>();
    }
}
