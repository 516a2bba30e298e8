/*
 * Runs a cloud-to-cloud alignment prompt: the user picks a fixed cloud bundle, then a moving one,
 * and a last step initializes the alignment from both. Each selection step fills its own holder,
 * and the final step reads both holders.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Prompting;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands.AlignmentUserActions
{
    /// <summary>
    /// Prompts for a fixed cloud, then a moving cloud, and then starts cloud-to-cloud alignment on
    /// the pair.
    /// </summary>
    public class PerformCloudToCloudAlignmentUserAction : SubscribingUserAction
    {
        /// <summary>
        /// Only prompting is subscribed; no instrument is needed for this alignment.
        /// </summary>
        protected override Subscriptions Subscription { get; } = Subscriptions.Prompting;

        protected override async Task OnExecute()
        {
            // Starts no workflow when the action cannot execute at this moment.
            if (!OnCanExecute()) return;

            ToyHolder<CloudBundle> fixedCloudHolder = new ToyHolder<CloudBundle>();
            ToyHolder<CloudBundle> movingCloudHolder = new ToyHolder<CloudBundle>();

            // The fixed-cloud holder is also passed to the moving-cloud step as a one-item list,
            // and the fixed-cloud step runs before it.
            PromptWorkflow workflow = new PromptWorkflow(Facade, new List<IPromptStep>
            {
                new SelectFixedOrMovingCloudForCloudToCloudAlignmentStep(()=> Strings.PickFixedCloudPrompt, fixedCloudHolder),
                new SelectFixedOrMovingCloudForCloudToCloudAlignmentStep(()=> Strings.PickMovingCloudPrompt, movingCloudHolder, fixedCloudHolder.YieldList()),
                new InitializeCloudToCloudStep(fixedCloudHolder, movingCloudHolder)
            }, () => Strings.Cloud_to_Cloud_Alignment);

            // Nothing here awaits the workflow, so this method returns as soon as prompting
            // starts.
            Facade.PromptingManager.BeginPrompt(workflow);
        }

        public override string MenuTitle => Strings.Add_Cloud_to_Cloud_Alignment;

        public override string IconResource => "CloudToCloudAlignmentIcon";

        public override string Tooltip => Strings.CloudToCloudAlignmentTooltip;
    }
}
