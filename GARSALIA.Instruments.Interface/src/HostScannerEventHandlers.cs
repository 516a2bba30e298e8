/*
 * Maps scanner callbacks from the host onto packets for the wrapper's connector incoming queue.
 * Power on and off and scan start and stop share one signal packet type, while measurements and
 * updates get their own. Switching the scanner on first resets the wrapper's scanning interface
 * and only then queues the signal. Neither the wrapper nor the connector is null-checked.
 */
using GARSALIA.Backplane;
using GARSALIA.Core;
using GARSALIA.Instruments.HostView;

namespace GARSALIA.Instruments.Interface
{
    public class HostScannerEventHandlers : ScannerHostEventHandlers
    {
        private InstrumentMafWrapper MafWrapper { get; set; }

        public HostScannerEventHandlers(InstrumentMafWrapper mafWrap)
        {
            MafWrapper = mafWrap;
        }

        public override void OnScannerSwitchedOn()
        {
            // This is called before the ScannerOn packet is enqueued, so the reset has returned by
            // the time the signal is on the queue.
            MafWrapper.ResetScanningInterface();
            MafWrapper.Connector.AddToIncomingQueue(new InstPakScanSignal() { signal = InstPakScanSignal.Signal.ScannerOn });
        }

        public override void OnScannerSwitchedOff()
        {
            MafWrapper.Connector.AddToIncomingQueue(new InstPakScanSignal() { signal = InstPakScanSignal.Signal.ScannerOff });
        }

        public override void OnScanStarted()
        {
            MafWrapper.Connector.AddToIncomingQueue(new InstPakScanSignal() { signal = InstPakScanSignal.Signal.ScanStarted });
        }

        public override void OnScanStopped()
        {
            MafWrapper.Connector.AddToIncomingQueue(new InstPakScanSignal() { signal = InstPakScanSignal.Signal.ScanStopped });
        }

        public override void OnMeasurement(Measurement data)
        {
            // A measurement that carries mesh data goes out as a mesh packet and any other as a
            // plain scan measurement, so each call yields exactly one packet.
            if(data.meshData != null)
            {
                MafWrapper.Connector.AddToIncomingQueue(new InstPakMeshData() { data = data });
            }
            else
            {
                MafWrapper.Connector.AddToIncomingQueue(new InstPakScanMeasurement() { data = data });
            }
        }

        public override void OnUpdate(Measurement data)
        {
            MafWrapper.Connector.AddToIncomingQueue(new InstPakScanUpdate() { data =  data });
        }

    }
}
