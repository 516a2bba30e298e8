/*
 * Lets a script start or stop scanning on an instrument. Reading a command wraps the instrument's
 * view model for this Facade and copies the start flag. Building a command needs the wrapped item
 * to resolve to an Instrument. When it does not, the problem is logged and no command is produced.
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
    [ExposeToScripting(Description = "Scan Trigger.")]
    public class IN_ScanTrigger : ScriptingCommandWithFacade<ScanTriggerCommand>
    {
        /// <summary>
        /// The instrument to trigger.
        /// </summary>
        [Input("The Instrument.")]
        public IN_Data Instrument { get; set; }

        [Input("Start or Stop Scan.")]
        public bool StartScan { get; set; }

        protected override void OnSetThisFromCommand(ScanTriggerCommand cmd)
        {
            if (cmd == null) return;

            // A command with no instrument sets Instrument to null, but StartScan is still copied.
            Instrument = cmd.Instrument?.GetToy().GetViewModel(Facade).Wrap();
            StartScan = cmd.StartScan;
        }

        protected override ScanTriggerCommand OnGetCommandFromThis()
        {
            var inst = Instrument?.Object?.GetToy() as Instrument;
            // Covers three cases: Instrument is unset, its object is unset, or the toy is some
            // type other than Instrument.
            if (inst == null)
            {
                ScriptLogger.Log("ScanTriggerCommand - instrument is null! Cannot start scanning. Check path to inst. in script.");
                return null;
            }
            return new ScanTriggerCommand(this.Facade, inst, this.StartScan);
        }
    }
}
