/*
 * Host callbacks a scanner add-in uses to report scanner switch state, scan start and stop, and
 * measurement and update data.
 */
using System.AddIn.Pipeline;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.AddInView
{
    public abstract class ScannerHostEventHandlers
    {
        public abstract void OnScannerSwitchedOn();

        public abstract void OnScannerSwitchedOff();

        public abstract void OnScanStarted();

        public abstract void OnScanStopped();

        public abstract void OnMeasurement(Measurement data);

        public abstract void OnUpdate(Measurement data);
    }
}
