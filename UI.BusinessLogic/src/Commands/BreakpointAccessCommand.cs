/*
 * Does nothing to the data. Do builds two child hierarchies and discards them: one from the
 * building root and one from the first cubby view model. It then breaks only when a debugger is
 * attached. Undo does nothing.
 */
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class BreakpointAccessCommand : UI.BusinessLogic.Base.CommandBase
    {
        public BreakpointAccessCommand(IFacade facade) : base(facade)
        {

        }

        public override async Task Do()
        {
            _ = Facade.Building.Root.GetChildrenHierarchy();
            // First throws when there are no cubby view models, so Do then fails before the break.
            _ =  Facade.AllCubbyViewModels.First().GetChildrenHierarchyFromCubbyVm();

            if (System.Diagnostics.Debugger.IsAttached)
            {
                System.Diagnostics.Debugger.Break();
            }
        }

        public override async Task Undo()
        {
        }

        public override string Description { get; set; }
    }
}
