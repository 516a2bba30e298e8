/*
 * Menu command that begins a one-step prompt workflow in which the user selects cloud points to
 * copy into a separate new cloud. It is registered for prompting subscriptions, and its OnExecute
 * does nothing beyond building the step and beginning the prompt.
 */
using System.Threading.Tasks;
using GARSALIA.Core;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Prompting;
using UI.Localization;
// ReSharper disable PossibleMultipleEnumeration

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Makes a new cloud from the selected points.
    /// </summary>
    public class MakeCloudFromCloudPointsUserAction : SubscribingUserAction, IMenuUserAction
    {

        public override string MenuTitle => Strings.Make_Cloud_from_Cloud_Points;
        public override string IconResource => "CloudFromCloudPointsIcon";
        public override string Tooltip => Strings.MakeCloudFromCloudPointsTooltip;
        protected override Subscriptions Subscription { get; } = Subscriptions.Prompting;

        protected override async Task OnExecute()
        {
            var stepMakeNewCloud = new CopyPointsToCloudStep(Strings.Select_cloud_points_to_copy_to_a_separate_cloud);
            // YieldList wraps the single step in the step sequence that the workflow constructor
            // takes.
            Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, stepMakeNewCloud.YieldList(), () => Strings.Make_Cloud_from_Cloud_Points));
        }
    }
}
