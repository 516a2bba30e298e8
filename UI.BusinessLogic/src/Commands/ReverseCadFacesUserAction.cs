/*
 * Menu action that starts a prompt workflow built around a FaceOperationStep set to Reverse. It
 * subscribes to prompting and to whether CAD exists in the facade.
 */
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Prompting;
using UI.Data.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class ReverseCadFacesUserAction : SubscribingUserAction
    {
        protected override Subscriptions Subscription => Subscriptions.Prompting | Subscriptions.CadExistenceInFacade;

        protected override async Task OnExecute()
        {
            var wf = new PromptWorkflow(Facade, new FaceOperationStep(Interfaces.Graphics.CadFaceOperation.Reverse),
                () => Strings.Reverse_CAD_Faces);
            // OnExecute ends after BeginPrompt and runs no command itself.
            Facade.PromptingManager.BeginPrompt(wf);
        }

        public override string MenuTitle => Strings.Reverse_CAD_Faces;
        public override string Tooltip => Strings.Reverse_CAD_Faces_Tooltip;
        public override string IconResource { get; } = "ReverseFacesIcon";
    }
}
