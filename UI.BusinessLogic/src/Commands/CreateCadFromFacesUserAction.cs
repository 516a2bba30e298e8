/*
 * Menu action that starts a prompt workflow for picking CAD faces with the copy-to-new-CAD
 * operation, and leaves the work to that workflow. It subscribes to prompting and to whether CAD
 * exists in the facade.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Graphics;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class CreateCadFromFacesUserAction : SubscribingUserAction
    {
        public override string IconResource { get; } = "ExtractFacesIcon";

        protected override Subscriptions Subscription => Subscriptions.Prompting | Subscriptions.CadExistenceInFacade;

        protected override async Task OnExecute()
        {
            // The title is passed as a delegate, so the prompt reads the localized string when it
            // needs it.
            var prompt = new PromptWorkflow(Facade, new FaceOperationStep(CadFaceOperation.CopyToNewCad),
               () => Strings.Create_CAD_from_Faces);

            Facade.PromptingManager.BeginPrompt(prompt);


        }

        public override string MenuTitle => Strings.Create_CAD_from_Faces;

        public override string Tooltip => Strings.Create_CAD_from_Faces_Tooltip;
    }
}
