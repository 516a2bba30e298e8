using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Base;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Script action that disconnects one instrument, even though the internal command takes a
    /// list.
    /// </summary>
    [ExposeToScripting(null, Description = "Disconnect Instrument.")]
    public class IN_DisconnectInstrument : IN_UserScripts.Actions.Base.ScriptingCommandWithFacade<UI.BusinessLogic.Commands.DisconnectInstrumentCommand>
    {


        /// <summary>
        /// The instrument.
        /// </summary>
        [Input("The instrument.")]
        public IN_UserScripts.Data.Base.IN_Data Instrument { get; set; }



        /// <summary>
        /// Set this from the internal command.
        /// </summary>
        /// <param name="cmd">The internal command to get data from.</param>
        protected override void OnSetThisFromCommand(UI.BusinessLogic.Commands.DisconnectInstrumentCommand cmd)
        {
            if (cmd == null) return;
            // Only the first instrument of the command is kept; the rest are dropped when copying
            // back.
            var temp = cmd.Instruments?.Select(i => i.GetViewModel(null).Wrap()).ToList();
            if (temp?.Count > 0)
                Instrument = temp[0];
        }

        /// <summary>
        /// Get a new internal command from this object.
        /// </summary>
        /// <returns>The internal command to pass along.</returns>
        protected override UI.BusinessLogic.Commands.DisconnectInstrumentCommand OnGetCommandFromThis()
        {
            // Anything that is not an Instrument toy, or a null input, leaves the instrument null.
            var instrument = Instrument?.Object?.GetToy() as Instrument;

            DisconnectInstrumentCommand command = null;
            if (instrument != null)
            {
                List<Instrument> insts = new List<Instrument>();
                insts.Add(instrument);
                command = new DisconnectInstrumentCommand(this.Facade, insts, false, true);
            }

            // Returns null when no instrument resolved, so no command is built for an empty or
            // wrong input.
            return command;
        }
    }
}
