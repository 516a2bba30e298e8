/*
 * Adds a comparison through a five-step prompt workflow: create the comparison toy, show its
 * properties, pick reference inputs, pick actual inputs, and finally hide the clouds that ended up
 * under its input bucket. All steps share one ToyHolder and read the toy through lambdas. Because
 * of this, the cloud list for the last step is gathered only when that step runs, so it includes
 * whatever inputs the two earlier selection steps added.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddComparisonUserAction : SubscribingUserAction
    {
        public override string MenuTitle => Strings.Add_Comparison;
        public override string IconResource => "ComparisonIcon";
        public override string Tooltip => Strings.AddComparisonTooltip;

        protected override Subscriptions Subscription => Subscriptions.Prompting;

        protected override async Task OnExecute()
        {
            var cmd = new AddComparisonCommand(Facade);
            var holder = new ToyHolder<ComparisonToy>();
            var toyList = new AddToyStep<ComparisonToy>(() => cmd, holder);
            var viewProp = new ShowToyPropertiesStep(() => holder.Toy.Yield());
            var referenceInputsStep = new AddComparisonReferenceInputsStep(() => holder.Toy);
            var actualInputsStep = new AddComparisonActualInputsStep(() => holder.Toy);
            // Gathers the CloudToy and CloudBundle children of the comparison's input bucket,
            // including those inside drill containers, into one list with clouds before bundles.
            // An empty bucket gives an empty list.
            Func<List<Toy>> getToys = (() =>
            {
                Thing input = holder.Toy.GetInputBucket();
                var clouds = input.GetSpecificChildToysAndDrillContainers<CloudToy>();
                var bundles = input.GetSpecificChildToysAndDrillContainers<CloudBundle>();
                var toys = new List<Toy>();
                toys.AddRange(clouds);
                toys.AddRange(bundles);
                return toys;
            });
            // Point clouds and cloud bundles under the input bucket are set to
            // VisibilityState.Hidden.
            var setVisibility = new SetVisibilityStep(getToys, VisibilityState.Hidden);

            // The order matters: visibility is set last so it acts on the inputs chosen by the
            // reference and actual steps.
            var steps = new List<IPromptStep>()
            {
                toyList,
                viewProp,
                referenceInputsStep,
                actualInputsStep,
                setVisibility
            };

            // Unlike the other actions, the workflow title comes from the command's Description
            // rather than from MenuTitle.
            var workflow = new PromptWorkflow(Facade, steps, () => cmd.Description);
            Facade.PromptingManager.BeginPrompt(workflow);
        }
    }
}
