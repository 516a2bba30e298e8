/*
 * Host-side event handlers that record what the instrument add-in sends back through the pipeline,
 * so tests can assert on order and content. Each recorder keeps ordered events and measurements in
 * concurrent queues. Handlers a test does not check are left empty. The connection recorder also
 * exposes a wait handle that a true heartbeat sets.
 */
using System.Collections.Concurrent;
using System.Threading;
using GARSALIA.Instruments.HostView;

namespace GARSALIA.Instruments.Tests
{
    /// <summary>Host-side handlers that record what the add-in sends through the pipeline.</summary>
    public class RecordingConnectionHandlers : InstrumentConnectionHostEventHandlers
    {
        /// <summary>
        /// Concurrent queues let callbacks running on other threads enqueue while the test thread
        /// reads.
        /// </summary>
        public readonly ConcurrentQueue<StatusChangedEventArgs> Statuses = new ConcurrentQueue<StatusChangedEventArgs>();
        /// <summary>
        /// Set by the first true heartbeat and never reset here, so a single beat is enough for a
        /// waiting test to continue.
        /// </summary>
        public readonly ManualResetEventSlim Beat = new ManualResetEventSlim();

        public override void OnStatusChangedHandler(StatusChangedEventArgs args) => Statuses.Enqueue(args);
        public override void OnPowerSourceInfo(PowerSource ps) { }
        public override void OnConnectionAttributesChanged(ConnectionAttributes attributes) { }
        public override void OnPopUIwithOkButton(InstrumentAction contents, string okButtonLabel) { }
        public override void OnUpdate(Measurement data) { }
        public override void OnNextFeature() { }
        public override void OnFailureNoticeFromAddin(string header, string body, bool requireShutdown = false) { }
        /// <summary>
        /// False beats are ignored; only a true beat releases the wait.
        /// </summary>
        public override void OnHeartbeat(bool beat) { if (beat) Beat.Set(); }
    }

    /// <summary>
    /// Records "started" and "stopped" in call order and keeps each measurement, so a test can
    /// check that the measurement falls between the two.
    /// </summary>
    public class RecordingProbeHandlers : ProbeHostEventHandlers
    {
        public readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<Measurement> Measurements = new ConcurrentQueue<Measurement>();

        public override void OnButtonEvent(ProgrammableButton button) { }
        public override void OnMeasurement(Measurement data) => Measurements.Enqueue(data);
        public override void OnTipChange(double radiusMM, string name, bool isTargetSelectable, TargetAttributes targAtt) { }
        public override void OnMeasureProfileChange(string name) { }
        public override void OnPointScanStarted() { }
        public override void OnPointScanStopped() { }
        public override void OnPointProbingStarted() => Events.Enqueue("started");
        public override void OnPointProbingStopped() => Events.Enqueue("stopped");
    }

    /// <summary>
    /// Records scan start and stop events in order, plus each measurement the scanner streams.
    /// </summary>
    public class RecordingScannerHandlers : ScannerHostEventHandlers
    {
        public readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<Measurement> Measurements = new ConcurrentQueue<Measurement>();

        public override void OnScannerSwitchedOn() { }
        public override void OnScannerSwitchedOff() { }
        public override void OnScanStarted() => Events.Enqueue("started");
        public override void OnScanStopped() => Events.Enqueue("stopped");
        public override void OnMeasurement(Measurement data) => Measurements.Enqueue(data);
        public override void OnUpdate(Measurement data) { }
    }
}
