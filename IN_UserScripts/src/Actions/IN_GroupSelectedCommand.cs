/*
 * Script command with no inputs that groups whatever is currently selected in the tree.
 */
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Base;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(null, Description = "Group selected items in the tree.")]
    public class IN_GroupSelectedCommand : IN_UserScripts.Actions.Base.ScriptingCommandWithFacade<UI.BusinessLogic.Commands.CreateGroupCommand>
    {



        /// <summary>
        /// Get a new internal command from this object.
        /// </summary>
        /// <returns>The internal command to pass along.</returns>
        protected override UI.BusinessLogic.Commands.CreateGroupCommand OnGetCommandFromThis()
        {
            // Building.Root and the live selection are read when the command is built, so a later
            // change of selection does not alter a command that already exists.
            return new UI.BusinessLogic.Commands.CreateGroupCommand(this.Facade, this.Facade.Building.Root, this.Facade.SelectionManager.SelectedCubbies, -1, null);
        }
    }
}
