/*
 * Host callbacks through which a probe add-in reports button presses, measurements, tip and
 * measure-profile changes, and the start and stop of point scanning and point probing.
 */
using System.AddIn.Pipeline;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.AddInView
{
    public abstract class ProbeHostEventHandlers
    {
        public abstract void OnButtonEvent(ProgrammableButton button);

        public abstract void OnMeasurement(Measurement data);

        public abstract void OnTipChange(double radiusMM, string name, bool isTargetSelectable, TargetAttributes targAtt);

        public abstract void OnMeasureProfleChange(string name);

        public abstract void OnPointScanStarted();

        public abstract void OnPointScanStopped();

        public abstract void OnPointProbingStarted();

        public abstract void OnPointProbingStopped();

    }
}
