/*
 * Adds user-picked objects as callouts under the node held by CalloutGroup. Only view models that
 * implement ICalloutProvider are selectable, and regional-value callouts are excluded. Each
 * selection runs one AddCalloutCommand against the group's toy. Confirming with nothing selected
 * while the group has no children cancels the prompt and hands back a fresh copy of this step.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Prompting
{
    public class AddCalloutStep : SelectionStep
    {
        /// <summary>
        /// The copy made in OnMakeCopy reuses this same holder, so the copy and this step add to
        /// one group.
        /// </summary>
        public ToyHolder<Node> CalloutGroup { get; set; }

        public AddCalloutStep(ToyHolder<Node> calloutGroup) : base(() => Strings.SelectObjectsToCallOutPrompt)
        {
            CalloutGroup = calloutGroup;
        }

        protected override IPromptStep OnMakeCopy()
        {
            return new AddCalloutStep(CalloutGroup);
        }

        public override async Task<IEnumerable<IPromptStep>> PromptConfirmedWithNoSelection()
        {
            // An empty group means nothing was added yet, so the prompt is cancelled and a copy of
            // this step is returned to start over. A group with children returns null.
            if (!CalloutGroup.Toy.Children.Any())
            {
                await Facade.PromptingManager.CancelPrompt();
                return MakeCopy().Yield();
            }
            return null;
        }

        public override SelectionManager.SelectionModes AllowedSelectionModes => SelectionManager.SelectionModes.Object;
        protected override AmbiguityResolutionBehavior AdvancedPromptingBehaviors => AmbiguityResolutionBehavior.ProvideConstructionAndOutputsAsOptions;
        protected override AmbiguityResolutionBehavior BasicPromptingBehaviors => AmbiguityResolutionBehavior.AssumeConstructions;
        protected override bool RepeatAfterSelection => true;

        public override bool IsSelectable(IToyViewModel toyVmCandidate)
        {
            // type check
            if (!(toyVmCandidate is ICalloutProvider))
            {
                return false;
            }

            // dependency check
            if (toyVmCandidate is CalloutRegionalValueToyViewModel)
            {
                return false;
            }

            return true;
        }

        protected override async Task<IEnumerable<IPromptStep>> OnSelected(List<object> selectedObjects, SelectionSource selectionSource)
        {
            // Only the first selected object is used, and the command receives it as a one-item
            // list.
            var obj = ((IToyViewModel)selectedObjects[0]).GetToy();
            var cmd = new AddCalloutCommand(Facade, obj.YieldList(), CalloutGroup.Toy);
            await cmd.Run();
            return null;
        }
    }
}
