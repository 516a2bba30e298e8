/*
 * Variant of the circular pattern features step for use inside a cross-section result. It directs
 * selection to a given graphics pane and accepts only toys that have the cut's features node on a
 * path to the root, then applies the base type and bucket rules. Copies keep the same cut, pattern
 * delegate and pane.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;

namespace UI.BusinessLogic.Prompting
{
    /// <summary>
    /// Allows using it in the cross section result building (as opposed to at the work space root)
    /// </summary>
    public class CrossSectionCircularPatternDimensionFeaturesStep : CircularPatternDimensionFeaturesStep
    {
        private readonly Interfaces.Graphics.IGraphicsPaneViewModel _paneVm;

        /// <summary>
        /// Settable after construction; IsSelectable reads it on every call, so a change affects
        /// later checks.
        /// </summary>
        public CrossSectionCutToy CutToy { get; set; }

        public CrossSectionCircularPatternDimensionFeaturesStep(CrossSectionCutToy cutToy, System.Func<CircularPatternDimensionToy> patternToyFunc,
            Interfaces.Graphics.IGraphicsPaneViewModel paneVm) : base(patternToyFunc)
        {
            CutToy = cutToy;
            _paneVm = paneVm;
        }

        protected override Interfaces.Prompting.IPromptStep OnMakeCopy()
        {
            return new CrossSectionCircularPatternDimensionFeaturesStep(CutToy, _patternToyFunc, _paneVm);
        }

        public override Interfaces.Graphics.IGraphicsPaneViewModel TargetedGraphicsPaneViewModel { get { return _paneVm; } }

        public override bool IsSelectable(Interfaces.Data.IToyViewModel toyVmCandidate)
        {
            // The candidate must also implement IExposeToy, or this cast throws.
            var toy = ((Interfaces.Data.IExposeToy)toyVmCandidate).GetToy();

            // Location filter first; only toys under the cut's features node reach the base
            // checks.
            if (!toy.IsThingInPathsToRoot(CutToy.GetFeaturesNode())) return false;

            return base.IsSelectable(toyVmCandidate);
        }

    }
}
