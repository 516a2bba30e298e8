/*
 * Creates a point projector as a construction with a PointGroupBehavior by running a three-step
 * prompt workflow. The first step runs the construction command and stores the result in the
 * shared holder. The following steps read the construction from the holder through lambdas when
 * they run.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddPointProjectorUserAction : SubscribingUserAction
    {
        public override string MenuTitle => Strings.Create_Point_Projector;
        public override string IconResource => "ProjectorIcon";
        public override string Tooltip => Strings.AddPointProjectorTooltip;

        protected override Subscriptions Subscription => Subscriptions.Prompting;

        protected override async Task OnExecute()
        {
            var constructionHolder = new ToyHolder<Construction>();
            var cmd = new CreateConstructionCommand(Facade, new PointGroupBehavior(), true);
            var toyList = new AddToyStep<Construction>(() => cmd, constructionHolder);
            // Although it is created before the properties step, this input-selection step runs
            // after it, because the steps follow the list order below.
            var wizardcmd = new SelectPointGroupProjectorInputsStep(() => constructionHolder.Toy);
            var viewProp = new ShowToyPropertiesStep(() => constructionHolder.Toy.Yield());

            var steps = new List<IPromptStep>()
            {
                toyList,
                viewProp,
                wizardcmd,
            };

            // The title is a fixed localized string that matches MenuTitle.
            var workflow = new PromptWorkflow(Facade, steps, () => Strings.Create_Point_Projector);
            Facade.PromptingManager.BeginPrompt(workflow);
        }
    }
}
