/*
 * Carries the board rectangle, the margin factor and the penalty weights read by the label layout
 * optimizer, plus iteration and perturbation values.
 */
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// The settings regarding how a label's position is determined.
    /// </summary>
    public class LabelLayoutSettings
    {
        public double edgeSpacingFactor = 0.01; //fraction of one dimension of the image plane. smallest dimension is used as basis
        /// <summary>
        /// The area the labels should stay inside; Margin and both board penalties read it.
        /// </summary>
        public NRectangle board;
        /// <summary>
        /// Each weight scales its penalty term in the optimizer; a weight of 0 drops that term.
        /// </summary>
        public double nearEdgeWeight = 0.1;
        public double calloutAreaOverlapWeight = 1.0;
        public double leaderLineCalloutAreaOverlapWeight = 1.0;
        public double leaderLineToItsCalloutOverlapWeight = 1.0;
        public double leaderLineCrossingWeight = 1.0;
        public double outsideEdgeWeight = 10.0;
        public int maxSwapResolveIterations = 5;
        public bool guessOnly;
        public double largestPerturbation, smallestPerturbation;

        public LabelLayoutSettings(){}

        public LabelLayoutSettings(LabelLayoutSettings source)
        {
            // Requires source.board to be set, since MakeCopy is called on it.
            board = source.board.MakeCopy();
            edgeSpacingFactor = source.edgeSpacingFactor;
            nearEdgeWeight = source.nearEdgeWeight;
            calloutAreaOverlapWeight = source.calloutAreaOverlapWeight;
            leaderLineCalloutAreaOverlapWeight = source.leaderLineCalloutAreaOverlapWeight;
            leaderLineToItsCalloutOverlapWeight = source.leaderLineToItsCalloutOverlapWeight;
            leaderLineCrossingWeight = source.leaderLineCrossingWeight;
            outsideEdgeWeight = source.outsideEdgeWeight;
            maxSwapResolveIterations = source.maxSwapResolveIterations;
            guessOnly = source.guessOnly;
            largestPerturbation = source.largestPerturbation;
            smallestPerturbation = source.smallestPerturbation;
        }

        /// <summary>
        /// Example: 0.01 with a SmallestDimension of 600 gives a margin of 6 units.
        /// </summary>
        public double Margin => edgeSpacingFactor * board.SmallestDimension;

        public bool IsComputationRequired(LabelLayoutSettings newSettings)
        {
            // Only the board and the margin factor count; changing a weight alone reports that no
            // recompute is needed.
            if (!board.IsEqualWithinTolerance(newSettings.board)) return true;
            if (!edgeSpacingFactor.IsEqualWithinTolerance(newSettings.edgeSpacingFactor)) return true;

            return false;
        }
    }
}
