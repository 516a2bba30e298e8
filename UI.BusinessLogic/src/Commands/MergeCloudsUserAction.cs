/*
 * Starts a two-step prompt workflow in which the user first selects clouds and those clouds are
 * then merged into one. The list of selected clouds is created here and handed to both steps,
 * which is how the chosen clouds reach the merge step. The steps run in list order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Combines clouds into single cloud
    /// </summary>
    public class MergeCloudsUserAction : SubscribingUserAction
    {
        protected override async Task OnExecute()
        {
            // Both steps must receive this same instance.
            var selectedClouds = new List<CloudBundle>();
            var selectCloudStep = new SelectManyCloudsStep(() => Strings.Select_clouds_to_merge, selectedClouds);
            var createNewCloudStep = new MergeCloudsStep(selectedClouds);
            var workflow = new PromptWorkflow(Facade, new List<IPromptStep>{selectCloudStep, createNewCloudStep}, () => Strings.Merge_Clouds);
            Facade.PromptingManager.BeginPrompt(workflow);
        }

        public override string MenuTitle => Strings.Merge_Clouds;
        public override string IconResource => "CloudCombinerIcon";
        public override string Tooltip => Strings.MergeCloudsTooltip;

        protected override Subscriptions Subscription { get; } = Subscriptions.Prompting;
    }


}
