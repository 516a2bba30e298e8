/*
 * Exposes setting the working frame to scripts by mapping a wrapped frame item to a
 * SetWorkingFrameCommand and back.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using System;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(Description = "Set Working Frame.")]
    public class IN_SetWorkingFrame : ScriptingCommandWithFacade<SetWorkingFrameCommand>
    {
        /// <summary>
        /// Frame to make the working frame.
        /// </summary>
        [Input("The new working frame.")]
        public IN_Data DataItem { get; set; }

        protected override void OnSetThisFromCommand(SetWorkingFrameCommand cmd)
        {
            if (cmd == null)
                return;

            // Only the command itself is null-checked; its NewWorkingFrameToy is dereferenced
            // directly.
            DataItem = ObjectFactory.Wrap(cmd.NewWorkingFrameToy.GetViewModel());
        }

        protected override SetWorkingFrameCommand OnGetCommandFromThis()
        {
            var frame = DataItem?.Object;
            // With no item or no wrapped object, null is returned instead of a command.
            if (frame == null)
                return null;

            // The toy must be a FrameToy or the cast throws InvalidCastException.
            return new SetWorkingFrameCommand(Facade, (FrameToy)((IExposeToy)frame).GetToy());
        }
    }
}
