/*
 * Lets a script rename an item in the tree. OnSetThisFromCommand copies the new name and the
 * wrapped item out of an existing rename command, and OnGetCommandFromThis builds a new command
 * from the script's properties. ChangedByUser is only read when building a command; filling the
 * properties from a command leaves it at its current value.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data;
using IN_UserScripts.Data.Base;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(Description = "Rename an item in the tree.")]
    public class IN_Rename : ScriptingCommandWithFacade<RenameToyCommand>
    {
        [Input("The new name to applied to the item.")]
        public string NewName { get; set; }

        [Input("The item in the tree to be renamed.")]
        public IN_Data DataItem { get; set; }

        [Input("Indicates whether this item should be marked has having been changed by the user.")]
        public bool ChangedByUser { get; set; }

        protected override void OnSetThisFromCommand(RenameToyCommand cmd)
        {
            if (cmd == null) return;

            this.NewName = cmd.NewName;
            this.DataItem = ObjectFactory.Wrap(cmd.Toy.GetViewModel());
        }

        protected override RenameToyCommand OnGetCommandFromThis()
        {
            var view = DataItem?.Object;

            if (view == null)
                return null;

            // Returns null when DataItem or its view object is unset. The last argument is always
            // true.
            return new RenameToyCommand(this.Facade, view.GetToy(), this.NewName, this.ChangedByUser, true);
        }
    }
}
