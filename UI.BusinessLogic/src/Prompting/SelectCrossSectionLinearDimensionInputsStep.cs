/*
 * Linear-dimension input step confined to one cross-section cut and aimed at a given graphics
 * pane. Candidates must lie under the cut's features node before the base rules apply. The steps
 * it builds for the second end and for repeats keep the same cut, pane and
 * ConstructionsCreatedHelper, so every dimension made during the session is recorded in one place.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class SelectCrossSectionLinearDimensionInputsStep : SelectLinearDimensionInputsStep
    {
        private readonly IGraphicsPaneViewModel _paneVm;

        public CrossSectionCutToy CutToy { get; set; }

        public SelectCrossSectionLinearDimensionInputsStep(CrossSectionCutToy cutToy,
            Func<IEnumerable<Construction>> dimensionHolder, Func<string> promptText, bool firstEnd,
            ConstructionsCreatedHelper constructionsCreatedHelper, IGraphicsPaneViewModel paneVm) : base(dimensionHolder, promptText, firstEnd, true, constructionsCreatedHelper)
        {
            CutToy = cutToy;
            _paneVm = paneVm;
        }

        #region Overrides of PromptStep

        protected override IPromptStep OnMakeCopy()
        {
            return new SelectCrossSectionLinearDimensionInputsStep(CutToy, _dimensionHolder, _promptText, _firstEnd, _constructionsCreatedHelper, _paneVm);
        }

        public override IGraphicsPaneViewModel TargetedGraphicsPaneViewModel => _paneVm;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            if (!toyVmCandidate.GetToy().IsThingInPathsToRoot(CutToy.GetFeaturesNode())) return false;
            return base.IsSelectable(toyVmCandidate);
        }

        protected override IPromptStep GetSecondStep()
        {
            // The second-end step is the same kind of step, with firstEnd set to false and the
            // second-object prompt text.
            return new SelectCrossSectionLinearDimensionInputsStep(CutToy, _dimensionHolder, () => Strings.Pick_the_second_object_, false, _constructionsCreatedHelper, _paneVm){IsCopy = true};
        }

        protected override List<IPromptStep> GetRepeatSteps()
        {
            // Each repeat gets a fresh holder, which the CreateConstructionStep below fills with a
            // length dimension placed under the first holder of the cut's features node.
            var holder = new ConstructionHolder(() => new DimensionBehaviorLength());
            return new List<IPromptStep>()
            {
                new CreateConstructionStep(holder, false, ((Toy)CutToy.GetFeaturesNode()).GetFirstHolderOfMe()){IsCopy = true, ConstructionAdded = construction =>
                {
                    _constructionsCreatedHelper.Constructions.Add(construction);
                }
            },
                new SelectCrossSectionLinearDimensionInputsStep(CutToy, () => holder.Toy.Yield(), () => Strings.Pick_the_first_object_, true, _constructionsCreatedHelper, _paneVm){IsCopy = true}
            };
        }

        #endregion
    }
}
