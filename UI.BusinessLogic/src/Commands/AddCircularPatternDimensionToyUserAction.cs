/*
 * Creates a circular pattern dimension by starting a four-step prompt workflow: the first step
 * runs the add command, the next shows the new toy's properties, and the last two ask the user for
 * its features and its origin. The add step is given the shared holder, and every later step reads
 * holder.Toy through a lambda, so the toy is looked up when that step needs it rather than when
 * the list is built.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddCircularPatternDimensionToyUserAction : SubscribingUserAction
    {
        public override string MenuTitle => Strings.Create_Pattern_Dimension;
        public override string IconResource => "PatternDimensionIcon";
        public override string Tooltip => Strings.CreatePatternDimensionTooltip;

        protected override Subscriptions Subscription => Subscriptions.Prompting;

        protected override async Task OnExecute()
        {
            // The command is only constructed here; the add step receives it through a lambda and
            // runs it as the first step of the workflow.
            var cmd = new AddCircularPatternDimensionToyCommand(Facade);
            var holder = new ToyHolder<CircularPatternDimensionToy>();
            var steps = new List<IPromptStep>
            {
                new AddToyStep<CircularPatternDimensionToy>(() => cmd, holder),
                new ShowToyPropertiesStep(() => holder.Toy.Yield()),
                new CircularPatternDimensionFeaturesStep(() => holder.Toy),
                new CircularPatternDimensionOriginStep(() => holder.Toy)
            };

            // The title lambda reads MenuTitle each time it is called.
            Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, steps, () => MenuTitle));
        }
    }
}
