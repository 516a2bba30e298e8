/*
 * Exposes instrument connection to scripts by converting between one wrapped Instrument input and
 * a ConnectInstrumentCommand that carries a one-element instrument list. When WaitForConnect is
 * true, Run subscribes to InstrumentConnectedEvent before starting the base run. HarvestResults
 * then blocks on a ManualResetEvent that the subscription's handler sets, and disposes the
 * subscription afterwards. The wait handle and the subscription token are the state those two
 * methods share.
 */
using System.Linq;
using System.Threading;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using Prism.Events;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Interfaces.Commands.Base;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Scripting support for connecting an instrument using ConnectInstrumentCommand
    /// </summary>
    [ExposeToScripting(Description = "Connect Instrument.")]
    public class IN_ConnectInstrument : ScriptingCommandWithFacade<ConnectInstrumentCommand>
    {
        #region Fields
        /// <summary>
        /// Starts unsignalled and is never reset in this class, so once any connected event
        /// arrives, later waits on this instance return at once.
        /// </summary>
        private readonly ManualResetEvent _instrumentConnected = new ManualResetEvent(false);
        IDisposable _connectToken;
        #endregion

        #region Properties
        /// <summary>
        /// The instrument to connect.
        /// </summary>
        [Input("The instrument.")]
        public IN_Data Instrument { get; set; }
        
        /// <summary>
        /// True if waiting for the instrument to connect - otherwise returns immediately.
        /// </summary>
        [Input("Wait for the instrument to connect.")]
        public bool WaitForConnect { get; set; }
        #endregion

        #region ScriptingCommandWithFacade
        /// <inheritdoc />
        protected override void OnSetThisFromCommand(ConnectInstrumentCommand cmd)
        {
            if (cmd == null)
            {
                return;
            }

            // Only the first instrument of the command is kept, so with two instruments the second
            // is dropped; a null or empty list leaves Instrument unchanged.
            var instrument = 
                cmd.Instruments?.Select(i => i.GetViewModel())
                .ToList();

            if (instrument?.Count > 0)
            {
                Instrument = instrument[0].Wrap();
            }
        }

        /// <inheritdoc />
        protected override ConnectInstrumentCommand OnGetCommandFromThis()
        {
            // The as-cast gives null when the wrapped object is missing or is not an Instrument,
            // and then no command is built.
            var instr = Instrument?.Object?.GetToy() as Instrument;
            ConnectInstrumentCommand result = null;

            if (instr != null)
            {
                var instruments = new List<Instrument> { instr };

                result = new ConnectInstrumentCommand(ScriptableObject.CurrentFacade, instruments);
            }

            return result;
        }

        /// <inheritdoc />
        public override bool Run()
        {
            if (WaitForConnect)
            {
                // Subscribing before base.Run keeps an event raised while the command runs from
                // being missed; the handler signals for any instrument, whether or not it
                // connected.
                _connectToken = GarsaliaLightVmBase.Aggregator.GetEvent<InstrumentConnectedEvent>().Subscribe(i =>
                {
                    _instrumentConnected.Set();

                    ScriptLogger.Log($"Instrument {(i.Connected ? "successfully" : "unsuccessfully")} connected.");
                });
            }

            return base.Run();
        }
        
        /// <inheritdoc />
        protected override void HarvestResults()
        {
            if (WaitForConnect)
            {
                // Blocks with no timeout until the handler fires; only after that is the token
                // disposed and cleared.
                _instrumentConnected.WaitOne();
                _connectToken?.Dispose();
                _connectToken = null;
            }
        }
        #endregion
    }
}
