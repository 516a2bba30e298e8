/*
 * Maps between script item locations and an UngroupCommand: building the command unwraps each
 * location to its cubby, and reading back wraps the command's cubbies.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using System.Linq;
using System.Collections.Generic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(Description = "Ungroup the items.")]
    public class IN_UngroupCommand : ScriptingCommandWithFacade<UngroupCommand>
    {
        /// <summary>
        /// Locations of items to ungroup.
        /// </summary>
        [Input("Item locations for undo.")]
        public List<IN_DataLocation> DataLocations { get; set; }

        protected override void OnSetThisFromCommand(UngroupCommand cmd)
        {
            if (cmd == null)
                return;

            DataLocations = cmd.CubbiesToUngroup?.Select(c => c.Wrap()).ToList();
        }

        protected override UngroupCommand OnGetCommandFromThis()
        {
            // A null list yields no command, while an empty list still yields one with no cubbies.
            if (DataLocations == null)
                return null;

            // Every location must have a non-null Object, since its Cubby is read directly.
            return new UngroupCommand(Facade, DataLocations.Select(c => c.Object.Cubby).ToList());
        }
    }
}
