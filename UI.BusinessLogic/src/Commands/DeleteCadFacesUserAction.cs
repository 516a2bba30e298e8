/*
 * Menu action that opens a prompt workflow for picking CAD faces and removing them with
 * CadFaceOperation.Remove, and does nothing itself beyond starting the prompt. It subscribes to
 * prompting and to whether CAD exists in the facade.
 */
using System.Threading.Tasks;
using UI.Localization;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Graphics;

using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class DeleteCadFacesUserAction : SubscribingUserAction
    {
        public override string IconResource { get; } = "RemoveFacesIcon";

        protected override Subscriptions Subscription => Subscriptions.Prompting | Subscriptions.CadExistenceInFacade;

        protected override async Task OnExecute()
        {
            var prompt = new PromptWorkflow(Facade, new FaceOperationStep(CadFaceOperation.Remove),
                () => Strings.DeleteCadFacesMenuDescription);

            Facade.PromptingManager.BeginPrompt(prompt);
        }

        public override string MenuTitle => Strings.Remove_Faces;

        public override string Tooltip => Strings.Delete_CAD_Faces_Tooltip;
    }
}
