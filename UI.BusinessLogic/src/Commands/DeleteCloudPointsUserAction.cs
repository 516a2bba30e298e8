/*
 * Adds a menu entry that starts a prompt workflow for deleting cloud points. The entry is enabled
 * only when at least one cloud toy view model wraps a toy whose points pass the delete check.
 * Executing gives the prompting manager one DeleteCloudPointsStep and an empty selection set, with
 * texts passed as lambdas.
 */
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using UI.Settings;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class DeleteCloudPointsUserAction : UserAction, IMenuUserAction
    {
        public DeleteCloudPointsUserAction(IFacade facade) : base(facade)
        {
        }

        public override string MenuTitle => Strings.Cloud_Points;

        public override int Priority => 145;

        protected override async Task OnExecute()
        {
            // Starts empty; the step receives this same set instance.
            var pointsToIgnore = new HashSet<CloudPointSelection>();

            Facade.PromptingManager.BeginPrompt(new PromptWorkflow(Facade, new DeleteCloudPointsStep(()
                => Strings.Delete_Cloud_Points_Prompt_Text, pointsToIgnore), ()
                    => Strings.DeleteCloudPoints));
        }

        protected override bool OnCanExecute()
        {

            // Returns true at the first toy that passes the check; with no cloud toy view models
            // the loop is skipped and the action is disabled.
            foreach (var toyVm in Facade.AllToyViewModels.OfType<CloudToyViewModel>())
            {
                if (RemoveCloudPointsCommand.CanPointsBeDeletedFromCloud(toyVm.GetToy() as CloudToy))
                {
                    return true;
                }
            }

            return false;
        }

    }
}
