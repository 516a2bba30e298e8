using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Logging;
using GARSALIA.Optimization;

namespace GARSALIA.Data.Metrology
{
    public class LabelLayoutEngine
    {
        /// <summary>
        /// The best cost seen so far. A new layout is recomputed only when the cost rises well
        /// above it.
        /// </summary>
        double lastUnHappiness;
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("LabelLayoutEngine");
        /// <summary>
        /// Gets or sets the set of settings to be used to setup the layout
        /// </summary>
        public LabelLayoutSettings Settings {get; set;} = new LabelLayoutSettings();

        /// <summary>
        /// Gets or sets the label layout set, which specified the boards, labels and anchors
        /// </summary>
        public LabelLayoutSet LabelSet { get; set; } = new LabelLayoutSet();

        /// <summary>
        /// Constructor
        /// </summary>
        public LabelLayoutEngine()
        {
        }


        /// <summary>
        /// Sets the layout for the scene
        /// </summary>
        /// <param name="board"></param>
        public void SetBoard(NRectangle board)
        {
            // The board is copied, so later changes to the caller's rectangle have no effect.
            Settings.board = board.MakeCopy();
        }

        /// <summary>
        /// This function sets the largest and smallest perturbations
        /// </summary>
        /// <param name="largest"></param>
        /// <param name="smallest"></param>
        public void SetPerturbations(double largest, double smallest)
        {
            // A value of zero or less for either one makes the solver use a default proportional
            // to the board size.
            Settings.largestPerturbation = largest;
            Settings.smallestPerturbation = smallest;
        }


        /// <summary>
        /// Determines whether a new layout engine
        /// </summary>
        /// <param name="newEngine"></param>
        /// <returns></returns>
        public bool IsComputationRequired(LabelLayoutEngine newEngine)
        {
            if (Settings.IsComputationRequired(newEngine.Settings))
            {
                logger.Debug("settings require recomputation");
                return true;
            }
            // Side effect: marks the new engine's labels hidden when their anchor is off this
            // engine's board. Labels with no anchor stay shown.
            foreach (var label in newEngine.LabelSet.labels)
            {
                bool show = true;
                if (label.anchorPoint != null)
                   show = Board.IsPointInside(label.anchorPoint);
               label.show = show;
            }

            if (LabelSet.IsComputationRequired(newEngine.LabelSet))
            {
                logger.Debug("label set requires computation");
                return true;
            }

            // are we happier
            var cost = newEngine.ComputeUnHappinessObjective(newEngine.LabelSet);
            logger.Debug($"new unhappiness = {cost}");
            // Allows up to 50 units of extra cost before forcing a recompute, so small changes
            // keep the current layout.
            if (cost - lastUnHappiness > (50.0))    /// basically, it has to get uglier on the order of one pixel
            {
                logger.Debug("happiness requires computation");
                return true;
            }
            // The stored cost only ever drops here. It is reset to the full value after each
            // ComputeLayout.
            if (cost < lastUnHappiness)
                lastUnHappiness = cost;
            return false;
        }

        /// <summary>
        /// This function computes the layout
        /// </summary>
        /// <returns></returns>
        public LabelLayoutSet ComputeLayout()
        {
            if (LabelSet == null || Settings==null)
                return null;
            Stopwatch sw = Stopwatch.StartNew();
            // The radial guess places every label on the board edge, outward from the anchors'
            // centroid.
            var result = ComputeLayoutRadial();   

            // do not need to run the resolution of intersections - the solver has created an aprox solution 
            // because it tries to avoid intersections.
            if (Settings.guessOnly)
                return result;

            var context = new LabelLayoutOptimizer(this, result);
            var opt = new SystemSolverHookeJeeves(context);

            // if ok then see if our change has caused label intersection.  If so,
            // swap the worst and try again.  It is important that the anchors be unchanged
            // so that this solution becomes better ap it proceeds
            int maxIterations = Settings.maxSwapResolveIterations;

            int iteration = 0;
            for (; iteration < maxIterations; ++iteration)
            {
                // The step sizes are reapplied on each pass because a new solver is made after
                // every swap.
                ConfigureHookeJeeves(opt);
                // A solver failure abandons the whole layout and returns null, not the partial
                // result.
                if (!opt.Solve())
                    return null;
                if (!context.remainingIntersections.Any())
                    break;

                // swap the worst and solve again
                logger.Debug($"Solver left intersections.  Obj = {opt.FinalObjective}  - will swap and resolve");
                // The sort depends on the intersection type's ordering. The first item after
                // sorting is the one swapped.
                context.remainingIntersections.Sort();
                foreach (var item in context.remainingIntersections)
                {
                    logger.Debug($" intersection {item.idxA}, {item.idxB}, area {item.intersectionArea}");
                }
                var choice = context.remainingIntersections.First();
                // Overlaps under 0.001 area are tolerated, which ends further swap passes.
                if (choice.intersectionArea < 0.001)
                    break;
                // Only the positions are swapped. Anchors stay fixed, so the objective stays
                // comparable between passes.
                result.SwapLabelLocations(choice.idxA, choice.idxB);
                logger.Debug($"  swapped locations for {choice.idxA}, {choice.idxB}");
                opt = new SystemSolverHookeJeeves(context);
            }
            lastUnHappiness = ComputeUnHappinessObjective(result);
            logger.Info($"Compute took {sw.Elapsed},  Obj = {opt.FinalObjective}, UnHappiness = {lastUnHappiness}, Iterations = {opt.IterationCount}, Eval {opt.EvaluationCount}, Attempt {iteration}, intersections {context.remainingIntersections.Count}");
            return result;
        }


        private void ConfigureHookeJeeves(SystemSolverHookeJeeves sys)
        {
            if (Settings.largestPerturbation > 0)
                sys.PerturbGain = Settings.largestPerturbation;
            else sys.PerturbGain = 0.05 * this.Board.SmallestDimension;

            if (Settings.smallestPerturbation > 0)
                sys.MinPerturbGain = Settings.smallestPerturbation;
            else sys.MinPerturbGain = .005 * Board.SmallestDimension;
        }

        private NRectangle Board => Settings.board;


        /// <summary>
        /// This function returns the value of the score, explcitly ignoring penalties for overlap, ocluusions, etc.
        /// It allows intersections to be tested relative to that score.
        /// </summary>
        /// <param name="set"></param>
        /// <returns></returns>
        public double ComputeUnHappinessObjective(LabelLayoutSet set)
        {
            // The weights are zeroed only for this evaluation and then restored, so the score
            // leaves out the edge and overlap penalties.
            var saved = Settings.MakeCopy();
            Settings.nearEdgeWeight = 0;
            Settings.calloutAreaOverlapWeight = 0;
            Settings.outsideEdgeWeight = 0;
            var context = new LabelLayoutOptimizer(this, set);
            double result = context.EvaluateOnly(true);
            // The saved copy replaces the Settings object. Other code holding the old reference
            // keeps the zeroed weights.
            Settings = saved;

            return result;
        }

        private LabelLayoutSet ComputeLayoutRadial()
        {
            LabelLayoutSet result = LabelSet.MakeCopy();

            var perturbation = this.Settings.edgeSpacingFactor;
            double boardSize = Board.LargestDimension;

            // compute the centroid
            var pc = new List<NVector2D>();
            foreach (var label in LabelSet.labels)
            {
                if (label.anchorPoint != null)
                {
                    if (Board.IsPointInside(label.anchorPoint))
                        pc.Add(label.anchorPoint);
                }
            }
            // The centroid uses only anchors on the board. It is the origin for each label's
            // outward ray.
            var p = pc.Avg();

            // make sure not all the ancors are outside the board
            if (LabelSet.labels.Count == 1)
            {
                // With a single label its own anchor would be the centroid, which leaves no ray
                // direction. The board centre is used for that one instead.
                p = Board.Center;
            }

            foreach (var label in result.labels)
            {
                if (label.anchorPoint != null)
                {
                    // Labels anchored off the board are hidden and left unplaced.
                    if (Board.IsPointOutside(label.anchorPoint))
                    {
                        label.show = false;
                        continue;
                    }

                    // Make a ray from the center through the anchor to achor on the perimeter
                    Ray2D ray = MakeCenterToAnchorRay(label.anchorPoint, p);
                    var (edge, poi) = Board.IntersectInternalRayWithPerimeter(ray);
                    if (edge == NRectangle.Side.None)
                        continue;   // this is likely an error condition

                    label.labelRect.Center = poi;
                    var margin = label.GetEnlargedLabelRect(Settings.Margin);

                    // Half the label's margin size. This moves the label's centre inward so the
                    // whole label sits inside the board edge.
                    var spotMove = new NFreeVector2D(margin.Size / 2);
                    NFreeVector2D displacement = new NFreeVector2D();
                    if (edge == NRectangle.Side.Top)
                        displacement.y = spotMove.y;
                    else if (edge == NRectangle.Side.Left)
                        displacement.x = spotMove.x;
                    else if (edge == NRectangle.Side.Bottom)
                        displacement.y = -spotMove.y;
                    else if (edge == NRectangle.Side.Right)
                        displacement.x = -spotMove.x;


                    // x and y are swapped on purpose
                    if (edge == NRectangle.Side.Top || edge == NRectangle.Side.Bottom)
                    {
                        var excelOverLeft = margin.TopLeft.x - Board.TopLeft.x;
                        if (excelOverLeft < 0)
                            displacement.x = -excelOverLeft;
                        var excelOverRight = Board.TopRight.x - margin.TopRight.x;
                        if (excelOverRight < 0)
                            displacement.x -= -excelOverRight;
                    }

                    if (edge == NRectangle.Side.Right || edge == NRectangle.Side.Left)
                    {
                        var excelOverTop = margin.TopLeft.y - Board.TopLeft.y;
                        if (excelOverTop < 0)
                            displacement.y = -excelOverTop;
                        var excelOverBottom = Board.BottomLeft.y - margin.BottomLeft.y;
                        if (excelOverBottom < 0)
                            displacement.y -= -excelOverBottom;
                    }
                    label.labelRect.Center = poi + displacement;
                }
            }

            return result;
        }


        private Ray2D MakeCenterToAnchorRay(NVector2D anchor, NVector2D center)
        {
            var ding = anchor - center;
            // The ray starts at the anchor and points away from the centre, so it meets the board
            // edge beyond the anchor.
            return new Ray2D(anchor, ding.ToUnitVector());
        }
    }
}
