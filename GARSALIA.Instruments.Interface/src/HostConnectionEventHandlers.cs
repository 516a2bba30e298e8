/*
 * Turns connection-level callbacks from the host into packets on the wrapper's connector incoming
 * queue, so other code handles them later and not inside the callback. Each handler builds one
 * packet per event. The status handler first lets the wrapper react to a connect or disconnect and
 * then still queues the raw status arguments. The heartbeat is written straight onto the add-in
 * instead of being queued, and failure notices are only logged. Handlers that use the wrapper go
 * through null checks, so a missing wrapper, connector or add-in makes them do nothing.
 */
using GARSALIA.Instruments.Interface;
using GARSALIA.Instruments.HostView;
using GARSALIA.Logging;
using GARSALIA.Backplane;
using GARSALIA.Data.Metrology;

namespace GARSALIA.Instruments.Interface
{
    public class HostConnectionEventHandlers : InstrumentConnectionHostEventHandlers
    {
        private InstrumentMafWrapper MafWrapper { get; set; }

        /// <summary>
        /// Static, so one logger serves every instance of these handlers.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("From_Maf_Instrument_Interface");

        public HostConnectionEventHandlers(InstrumentMafWrapper mafWrap)
        {
            MafWrapper = mafWrap;
        }

        // delegate handlers - i.e. these monitor for spontaneous host occurrences that we need to deal with, such as connection changes or data changes:

        public override void OnFailureNoticeFromAddin(string header, string body, bool requireShutdown = false)
        {
            // The header, body and shutdown flag are not acted on; only the arrival of a notice is
            // logged.
            logger.Debug("HostConnectionEventHandlers OnFailureNoticeFromAddin");
        }

        public override void OnUpdate(Measurement data)
        {
            // The measurement is queued as a probe update packet; nothing else is done on the
            // calling thread.
            MafWrapper?.Connector?.AddToIncomingQueue(new InstPakProbeUpdate() { data = data });
        }

        public override void OnStatusChangedHandler(StatusChangedEventArgs args)
        {
            // this is when the instrument gets connected/disconnected (e.g. pops up an error message or user selects "disconnect")
            switch (args.hudStat)
            {
                case hudStatusType.connected:
                    logger.Debug("Connected!");
                    MafWrapper?.OnConnect();
                    break;

                case hudStatusType.disconnected:
                    logger.Debug("DisConnected!");
                    MafWrapper?.OnDisconnect();
                    break;
            }

            // Runs for every status value, including those the switch ignores. For connect and
            // disconnect it runs only after OnConnect or OnDisconnect has returned.
            MafWrapper?.Connector?.AddToIncomingQueue(new InstPakStatusChanged() { args = args });
        }

        public override void OnPowerSourceInfo(PowerSource ps)
        {
            MafWrapper?.Connector?.AddToIncomingQueue(new InstPakPowerSourceUpdate() { powerSourceInfo = ps });
        }

        public override void OnConnectionAttributesChanged(ConnectionAttributes attributes)
        {
            MafWrapper?.Connector?.AddToIncomingQueue(new InstPakConnectionAttributesUpdate() { attributesUpdate = attributes });
        }

        public override void OnPopUIwithOkButton(InstrumentAction contents, string okButtonLabel)
        {
            MafWrapper?.Connector?.AddToIncomingQueue(new InstPakPopUIwithOkButton() { contents = contents, labelForOKButton = okButtonLabel });
        }

        public override void OnNextFeature()
        {
            MafWrapper?.Connector?.AddToIncomingQueue(new InstPakNextFeature());
        }

        public override void OnHeartbeat(bool beat)
        {
            // The beat is stored on the add-in instead of being queued, so only the latest value
            // is kept and each call overwrites the one before.
            if(MafWrapper?.AddIn != null)
            {
                MafWrapper.AddIn.HeartbeatStatus = beat;
            }
        }
    }
}
