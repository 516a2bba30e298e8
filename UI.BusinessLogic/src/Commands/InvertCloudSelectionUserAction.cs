/*
 * Inverts the point selection of each cloud that currently has a component selection, as a menu
 * action. Selections for the same cloud are first merged into one. Each merged selection is then
 * inverted in place, and the component selection is replaced with the results.
 */
using GARSALIA;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Facade;
using UI.Injection;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using System.Collections.Generic;
using UI.Interfaces.Commands;
using System.Linq;
using UI.Localization;
using System.Threading.Tasks;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.Base;
using System.Collections;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class InvertCloudSelectionUserAction : UserAction, IMenuUserAction
    {
        public override string MenuTitle => Strings.Invert_Cloud_Selection;
        public override string InputGestureText => "I";
        public override int Priority => 120;

        public InvertCloudSelectionUserAction(IFacade facade) : base(facade)
        { }

        protected override async Task OnExecute()
        {
            // Returns without any change when the current component selection holds no
            // CloudSelection.
            if (!OnCanExecute())
                return;

            var cloudSelections = CombineCloudIndexSelectionsByCloud(this.Facade.SelectionManager.CurrentComponentSelection.OfType<CloudSelection>().ToList());

            foreach (CloudSelection selection in cloudSelections)
            {
                selection.InvertSelection();
            }

            // The old selection is cleared before the inverted ones are added, so the originals
            // are not kept alongside them.
            this.Facade.SelectionManager.ClearComponentSelection(true);
            this.Facade.SelectionManager.AddToComponentSelection(cloudSelections.OfType<IComponentSelection>().ToList(), SelectionSource.Toy);
        }

        protected override bool OnCanExecute()
        {
            return this.Facade.SelectionManager.CurrentComponentSelection.OfType<CloudSelection>().Any();
        }

        /// <summary>
        /// Keeps the first selection seen for each CloudToy and unions the indices of later ones
        /// into it; for A{1,2}, A{2,5}, B{7} the result is A{1,2,5} and B{7}. The first selection
        /// object for each cloud is changed in place rather than copied.
        /// </summary>
        public static List<CloudSelection> CombineCloudIndexSelectionsByCloud(IEnumerable<CloudSelection> inputList)
        {
            List<CloudSelection> finalCloudSelections = new();
            foreach (CloudSelection cloudSelection in inputList)
            {
                // look to see if there is already an item with the same cloud
                var pastCloudSelection = finalCloudSelections.FirstOrDefault(pastItem => pastItem.CloudToy == cloudSelection.CloudToy);
                if (pastCloudSelection == null)
                {
                    finalCloudSelections.Add(cloudSelection);
                    continue;
                }
                HashSet<ulong> newSelectedIndicies = new HashSet<ulong>(pastCloudSelection.SelectedIndicies);
                newSelectedIndicies.UnionWith(cloudSelection.SelectedIndicies);
                // Passing the indices through a HashSet drops duplicates, and the original index
                // order is not kept.
                pastCloudSelection.SelectedIndicies.ReplaceWith(newSelectedIndicies.ToList());
            }
            return finalCloudSelections.ToList();
        }
    }
}
