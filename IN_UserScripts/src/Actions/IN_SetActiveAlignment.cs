/*
 * Lets a script set whether an alignment is active. Reading a command wraps the alignment's view
 * model for this Facade and copies IsActive. Building a command needs the wrapped item's toy to be
 * an Alignment; otherwise it returns null without logging.
 */
using IN_UserScripts.Actions.Base;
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
    [ExposeToScripting(Description = "Set Alignment Active State.")]
    public class IN_SetActiveAlignment : ScriptingCommandWithFacade<SetAlignmentActiveCommand>
    {
        /// <summary>
        /// The alignment whose active state is set.
        /// </summary>
        [Input("The Alignment.")]
        public IN_Data Alignment { get; set; }

        [Input("Is active?")]
        public bool Active { get; set; }


        protected override void OnSetThisFromCommand(SetAlignmentActiveCommand cmd)
        {
            if (cmd == null) return;

            Alignment = cmd.Alignment?.GetViewModel(Facade).Wrap();
            Active = cmd.IsActive;
        }

        protected override SetAlignmentActiveCommand OnGetCommandFromThis()
        {
            var data = this.Alignment?.Object?.GetToy();

            // The as cast yields null both for a missing item and for a toy of another type, so
            // one check covers both.
            var algn = data as Alignment;
            if (algn == null) return null;

            return new SetAlignmentActiveCommand(this.Facade, algn, this.Active);
        }
    }
}
