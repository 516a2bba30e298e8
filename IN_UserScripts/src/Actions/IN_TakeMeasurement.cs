/*
 * Maps between a wrapped instrument and a TakeInstrumentMeasurementCommand. The command is built
 * from the instrument's first holder rather than the instrument itself, and reading back wraps the
 * toy obtained from that holder.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(Description = "Take Instrument Measurement.")]
    public class IN_TakeMeasurement : ScriptingCommandWithFacade<TakeInstrumentMeasurementCommand>
    {
        /// <summary>
        /// The Instrument.
        /// </summary>
        [Input("The Instrument.")]
        public IN_Data Instrument { get; set; }

        protected override void OnSetThisFromCommand(TakeInstrumentMeasurementCommand cmd)
        {
            if (cmd == null)
                return;

            this.Instrument = cmd.InstrumentCubby?.GetToy().GetViewModel().Wrap();
        }

        protected override TakeInstrumentMeasurementCommand OnGetCommandFromThis()
        {
            // The as-cast turns a missing item or a toy that is not an Instrument into null and no
            // command, but an Object lacking IExposeToy still throws.
            var instrument = ((IExposeToy)Instrument?.Object)?.GetToy() as Instrument;
            if (instrument == null)
                return null;

            // GetFirstHolderOfMe supplies the holder the command takes.
            return new TakeInstrumentMeasurementCommand(Facade, instrument.GetFirstHolderOfMe());
        }
    }
}
