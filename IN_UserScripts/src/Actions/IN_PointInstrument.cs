using System;
using IN_UserScripts.Actions.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using IN_UserScripts.Data.Base;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;
using GARSALIA.Data.Framework;
using UI.BusinessLogic;
using IN_UserScripts.Data;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Script wrapper that carries an instrument and a target point to and from a
    /// PointInstrumentCommand.
    /// </summary>
    [ExposeToScripting(Description = "Point Instrument.")]
    public class IN_PointInstrument : ScriptingCommandWithFacade<PointInstrumentCommand>
    {
        /// <summary>
        /// The Instrument that will be pointed at the point in the next property.
        /// </summary>
        [Input("The Instrument.")]
        public IN_Data Instrument { get; set; }

        /// <summary>
        /// The Point to aim the instrument at.
        /// </summary>
        [Input("Point here.")]
        public IN_NVector Point { get; set; }

        protected override void OnSetThisFromCommand(PointInstrumentCommand cmd)
        {
            if (cmd == null) return;

            // Rebuilds the script-side view of the command; a command without an instrument leaves
            // Instrument null.
            Instrument = cmd.Instrument?.GetToy().GetViewModel().Wrap();
            // Copies the point's x, y and z into a new script vector, so a null point stays null
            // here.
            Point = ((cmd.Point == null) ? null : new IN_NVector(cmd.Point.x, cmd.Point.y, cmd.Point.z));
        }


        protected override PointInstrumentCommand OnGetCommandFromThis()
        {
            // Anything that does not resolve to an Instrument, including an unset property, yields
            // no command.
            var inst = Instrument?.Object?.GetToy() as Instrument;
            if (inst == null) return null;

            // An unset Point also yields no command.
            if (this.Point == null) return null;
            return new PointInstrumentCommand(this.Facade, inst, this.Point.GetNVector());
        }
    }
}
