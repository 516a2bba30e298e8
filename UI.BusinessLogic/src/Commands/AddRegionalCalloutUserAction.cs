/*
 * Menu action for regional callouts that starts a prompting workflow with one
 * AddRegionalCalloutStep. It does not create callouts itself; the prompt step does that work. The
 * subscription marks it as tied to prompting.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class AddRegionalCalloutUserAction : SubscribingUserAction
    {
        public override string MenuTitle => Strings.Create_Regional_Callouts;

        public override string IconResource => "AddRegionalCalloutIcon";
        public override string Tooltip => Strings.CreateRegionalCalloutTooltip;

        protected override async Task OnExecute()
        {
            // An empty holder shared with the step, which can store the node chosen during the
            // prompt.
            var ParentToyHolder = new ToyHolder<Node>();
            var prompts = new List<IPromptStep>
            {
                new AddRegionalCalloutStep(ParentToyHolder)
            };

            this.Facade.PromptingManager.BeginPrompt(new PromptWorkflow(this.Facade, prompts, () => Strings.Create_Regional_Callouts));
        }

        protected override Subscriptions Subscription { get; } = Subscriptions.Prompting;
    }
}
