/*
 * Variant of the circular pattern origin step for picking the center inside a cross-section
 * result. Selection is directed to the given graphics pane, and only toys with the cut's features
 * node on a path to the root are passed on to the base origin rules. OnMakeCopy carries over the
 * cut, the pattern delegate and the pane.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;

namespace UI.BusinessLogic.Prompting
{
    /// <summary>
    /// Allows using it in the cross section result building (as opposed to at the work space root)
    /// </summary>
    public class CrossSectionCircularPatternDimensionOriginStep : CircularPatternDimensionOriginStep
    {
        private readonly Interfaces.Graphics.IGraphicsPaneViewModel _paneVm;

        public CrossSectionCutToy CutToy { get; set; }

        public CrossSectionCircularPatternDimensionOriginStep(
            CrossSectionCutToy cutToy, System.Func<CircularPatternDimensionToy> patternToyFunc,
            Interfaces.Graphics.IGraphicsPaneViewModel paneVm)
            : base(patternToyFunc)
        {
            CutToy = cutToy;
            _paneVm = paneVm;
        }

        /// <summary>
        /// Pins selection for this step to the pane supplied at construction.
        /// </summary>
        public override Interfaces.Graphics.IGraphicsPaneViewModel TargetedGraphicsPaneViewModel { get { return _paneVm; } }

        protected override Interfaces.Prompting.IPromptStep OnMakeCopy()
        {
            return new CrossSectionCircularPatternDimensionOriginStep(CutToy, _patternToyFunc, _paneVm);
        }

        public override bool IsSelectable(Interfaces.Data.IToyViewModel toyVmCandidate)
        {
            var toy = ((Interfaces.Data.IExposeToy)toyVmCandidate).GetToy();

            // Toys outside the cut's features node are rejected before the base rules, including
            // its features-bucket check, run.
            if (!toy.IsThingInPathsToRoot(CutToy.GetFeaturesNode())) return false;

            return base.IsSelectable(toyVmCandidate);
        }
    }
}
