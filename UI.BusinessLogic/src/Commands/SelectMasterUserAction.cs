/*
 * Selects the master of a single selected reference, which is the first holder of that reference's
 * toy. Execution clears the current selection, then, outside unit tests, waits on the dispatcher
 * and expands the tree to show the master, and finally selects it; the action is enabled only when
 * a master is found.
 */
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class SelectMasterUserAction : UserAction
    {
        protected override async Task OnExecute()
        {
            var cubby = MasterCubby();
            var vm = cubby?.GetViewModel();
            if (vm == null)
                return;

            // Clearing first leaves the master as the only selected item.
            await Facade.SelectionManager.DeselectAll(SelectionSource.Software);

            if (!Globals.InUnitTest)
            {
                Dispatcher.Wait();
                Facade.TreeViewModel?.ExpandItemIntoView(vm);
            }

            await Facade.SelectionManager.SetSelection(vm, SelectionSource.Software);
        }
        protected override bool OnCanExecute()
        {
            return MasterCubby() != null;
        }
        public override string MenuTitle => Strings.Select_Master;
        public override int Priority => 170;

        private Cubby MasterCubby()
        {
            var selection = ContextCubbyViewModels;
            // Any count other than one, or a single item that is not a reference, gives null.
            if (selection.Count == 1 && selection[0].IsReference)
            {
                return selection[0].GetToy().GetFirstHolderOfMe();
            }

            return null;
        }
    }
}
