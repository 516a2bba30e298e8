/*
 * Defines a menu command that adds a circular pattern dimension to a cross-section cut and then
 * prompts for its features and its origin. It is enabled only while the cut delegate yields a cut
 * that has a features node. The add command is built up front with the features node's first
 * holder. AddToyStep receives that command together with a ToyHolder, and the two later steps read
 * holder.Toy lazily.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.Base;
using UI.Interfaces.Prompting;
using UI.Localization;
using UI.Interfaces.Graphics;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands.DimensionUserActions
{
    public class AddCrossSectionCircularPatternDimensionUserAction : SubscribingUserAction
    {
        private readonly IGraphicsPaneViewModel _paneVm;
        public System.Func<CrossSectionCutToy> CutToyFunc { get; set; }

        protected override Subscriptions Subscription { get; } = Subscriptions.Prompting;

        public AddCrossSectionCircularPatternDimensionUserAction(System.Func<CrossSectionCutToy> cutToyFunc, IGraphicsPaneViewModel paneVm)
        {
            CutToyFunc = cutToyFunc;
            _paneVm = paneVm;
        }

        protected override bool OnCanExecute()
        {
            return CutToyFunc()?.GetFeaturesNode() != null;
        }

        protected override async Task OnExecute()
        {
            // CutToyFunc is evaluated here and again for each step below, so each call returns
            // whatever cut the delegate currently yields.
            var command = new AddCircularPatternDimensionToyCommand(Facade, CutToyFunc().GetFeaturesNode().GetFirstHolderOfMe());
            var holder = new ToyHolder<CircularPatternDimensionToy>();

            var steps = new List<IPromptStep>
            {
                new AddToyStep<CircularPatternDimensionToy>(() => command, holder),
                new CrossSectionCircularPatternDimensionFeaturesStep(CutToyFunc(), () => holder.Toy, _paneVm),
                new CrossSectionCircularPatternDimensionOriginStep(CutToyFunc(), () => holder.Toy, _paneVm)
            };

            // The title delegates to MenuTitle, so the prompt and the menu show the same text.
            Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, steps, () => MenuTitle));
        }

        public override string MenuTitle => Strings.Create_Pattern_Dimension;
        public override string IconResource => "PatternDimensionIcon";
        public override string Tooltip => Strings.CreatePatternDimensionTooltip;
    }
}
