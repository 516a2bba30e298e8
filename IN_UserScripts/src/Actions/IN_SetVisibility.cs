/*
 * Converts between a script's item list plus visible flag and a SetVisibilityCommand, in both
 * directions. Building the command unwraps each item to its toy and maps the flag to Visible or
 * Hidden. Reading a command back wraps its toys and collapses its state to a flag.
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
    [ExposeToScripting(Description = "Set Visibility of Specified Objects.")]
    public class IN_SetVisibility : ScriptingCommandWithFacade<SetVisibilityCommand>
    {
        /// <summary>
        /// The objects to change their visibility.
        /// </summary>
        [Input("Objects to set visibility state.")]
        public List<IN_Data> Items { get; set; }
        /// <summary>
        /// Whether or not given items are Visible.
        /// </summary>
        [Input("Is visible?")]
        public bool Visible { get; set; }

        protected override SetVisibilityCommand OnGetCommandFromThis()
        {
            // A null Items list becomes an empty list, and items whose Object is null are dropped,
            // so the command may receive no toys.
            var toys = Items?.Where(p => p.Object != null)
                    .ToList()
                    ?? new List<IN_Data>();
            // Each remaining Object must implement IExposeToy or the cast throws; Distinct drops
            // duplicate toys by their default equality.
            var tmp = toys.Select(p => ((IExposeToy)p.Object).GetToy())
                    .Distinct()
                    .ToList();

            VisibilityState desiredState = Visible ? VisibilityState.Visible : VisibilityState.Hidden;
            return new SetVisibilityCommand(Facade, tmp, desiredState);
        }

        protected override void OnSetThisFromCommand(SetVisibilityCommand cmd)
        {
            if (cmd == null)
                return;

            // A null Toys list leaves Items null rather than empty.
            Items = cmd.Toys?.Select(t => t.Wrap()).ToList();
            // Both Hidden and NotApplicable read back as not visible; any other state reads as
            // visible.
            Visible = cmd.DesiredVisibilityState != VisibilityState.Hidden && cmd.DesiredVisibilityState != VisibilityState.NotApplicable;
        }
    }
}
