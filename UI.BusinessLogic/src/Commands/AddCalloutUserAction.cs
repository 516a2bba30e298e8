using System.Threading.Tasks;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments;
using GARSALIA.Logging;
using UI.BusinessLogic.Prompting;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Interfaces.UI;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using Strings = UI.Localization.Strings;
using ModifierKeys = UI.Interfaces.UI.ModifierKeys;

namespace UI.BusinessLogic.Commands
{
    public class AddCalloutUserAction : SubscribingUserAction
    {
        /// <summary>
        /// Name of the user action.
        /// </summary>
        public override string MenuTitle
        {
            get { return Strings.Create_Callouts; }
        }

        /// <summary>
        /// Icon resource of the user action. This is not static because
        /// GARSALIA instruments can have a custom asset package, and the resource
        /// name may change.
        /// </summary>
        public override string IconResource
        {
            get { return "CalloutIcon"; }
        }

        /// <summary>
        /// Tooltip of the user action.
        /// </summary>
        public override string Tooltip
        {
            get { return Strings.CreateCalloutTooltip; }
        }

        protected override async Task OnExecute()
        {
            // If the user is holding down Ctrl, do a collapsed undo-able callout on the selection.
            // Otherwise, start a new de-collapsed callout workflow
            var isCtrlPressed = IoC.GetInstance<IKeyboardHelper>().IsModifierKeyPressed(ModifierKeys.Control);

            // In unit tests the Ctrl shortcut is skipped, so the workflow path always runs there.
            if (!Globals.InUnitTest && isCtrlPressed)
            {
                var cmd2 = new AddCalloutCommand(Facade, ContextToys);
                await cmd2.Run();
            }
            else
            {
                // If they weren't holding Ctrl, start a workflow for a callout
                var groupHolder = new ToyHolder<Node>();
                // The first step creates a group named "<Callouts>1" under the root; its holder
                // passes the group on to the callout step.
                var attachPrompt = new AddToyStep<Node>(
                    () => new CreateGroupCommand(Facade, Facade.Building.Root, groupName: $"{Strings.Callouts}1"),
                    groupHolder);

                var promptSteps = new System.Collections.Generic.List<IPromptStep> { attachPrompt, new AddCalloutStep(groupHolder) };
                Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, promptSteps, () => Strings.Create_Callouts));
            }
        }

        protected override Subscriptions Subscription { get; } = Subscriptions.Prompting;
    }
}
