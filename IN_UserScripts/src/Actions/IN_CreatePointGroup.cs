/*
 * Builds a CreatePointGroupCommand from a name and an optional parent, and copies an existing
 * command back into those inputs. After the run, it exposes the created point group. The parent
 * comes in as a data wrapper and is resolved to the cubby that holds its toy.
 */
using System;
using System.ComponentModel;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(Description = "Creates a point group.")]
    [Category("Features")]
    public class IN_CreatePointGroup : ScriptingCommandWithFacade<CreatePointGroupCommand>
    {
        [Input("The name for the point group.")]
        public String Name { get; set; }

        [Input("Parent path for the new point group (null puts it at the root). ")]
        public IN_Data Parent { get; set; }

        protected override void OnSetThisFromCommand(CreatePointGroupCommand cmd)
        {
            if (cmd == null)
                return;

            // A root parent is not copied back, because a null Parent already stands for the root.
            if (cmd.ParentCubby != null && !(cmd.ParentCubby is GARSALIA.Data.Framework.RootCubby))
                Parent = cmd.ParentCubby.GetToy().Wrap();
            Name = cmd.Name;
        }


        protected override CreatePointGroupCommand OnGetCommandFromThis()
        {
            var parentToy = Parent?.Object.GetToy();
            // With no Parent, both steps give null, so the command gets a null parent cubby.
            var parentCubby = parentToy?.GetFirstHolderOfMe();
            return new CreatePointGroupCommand(Facade, parentCubby, null, true, true)
            {
                Name = Name
            };
        }

        protected override void HarvestResults()
        {
            // Waits for pending changes before reading the first new cubby from the command.
            WaitForChanges();
            NewPointGroup = _command.FirstNewCubbyCreated.GetToy().Wrap();
        }

        [Output("Created Point Group - set after Run().")]
        public IN_Data NewPointGroup { get; private set; }
    }
}
