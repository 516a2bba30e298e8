/*
 * Angular-dimension input step confined to one cross-section cut. It reuses the selection rules of
 * SelectAngularDimensionInputsStep, but first rejects any toy whose path to root does not pass
 * through the cut's features node, and it directs the prompt at a given graphics pane. Copies keep
 * the same cut, dimension source, prompt text and pane.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Prompting;
using UI.Localization;

namespace UI.BusinessLogic.Prompting
{
    public class SelectCrossSectionAngularDimensionInputsStep : SelectAngularDimensionInputsStep
    {
        private readonly IGraphicsPaneViewModel _graphicsPaneVm;

        public CrossSectionCutToy CutToy { get; set; }

        public SelectCrossSectionAngularDimensionInputsStep(CrossSectionCutToy cutToy,
            Func<IEnumerable<Construction>> dimensionHolder, Func<string> promptText, IGraphicsPaneViewModel gfxPaneVm) : base(dimensionHolder, promptText)
        {
            CutToy = cutToy;
            _graphicsPaneVm = gfxPaneVm;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectCrossSectionAngularDimensionInputsStep(CutToy, _dimensionHolder, _promptText, _graphicsPaneVm);
        }

        public override IGraphicsPaneViewModel TargetedGraphicsPaneViewModel => _graphicsPaneVm;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            // CutToy must be set before candidates are tested. The cut check runs before the base
            // rules.
            if (!toyVmCandidate.GetToy().IsThingInPathsToRoot(CutToy.GetFeaturesNode())) return false;
            return base.IsSelectable(toyVmCandidate);
        }
    }
}
