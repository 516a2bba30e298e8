/*
 * Loads tracker and probe add-ins through the same store and activation calls the host uses,
 * rooted at the test output folder, and records what they raise so tests can check it.
 * Pipeline.Find looks an add-in up by name and Load activates it in the test's app domain.
 * Statuses.ConnectSimulator and ConnectAt then run the host's connect order: apply the dispatcher
 * shim, load, set up isolation, register handlers, open add-in-to-host communication, then fetch
 * parameters and Connect. The handler classes push events and measurements into concurrent queues,
 * which WaitFor polls while callbacks may still be adding to them.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.HostView;
using Xunit;

namespace GARSALIA.Instruments.Tests
{
    /// <summary>Loads an add-in the way the host does: store under the pipeline root (the test output folder), then activation.</summary>
    internal static class Pipeline
    {
        /// <summary>
        /// The store and the isolation safeguards are both given this folder, so add-ins load from
        /// where the build copies them.
        /// </summary>
        internal static readonly string Root = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// SingleOrDefault gives null for an unknown name and throws if two add-ins share the name.
        /// </summary>
        internal static AddInInfo Find(string name) =>
            HostAddInWrapper.InitializeStore<InstrumentConnectHostView>(Root).SingleOrDefault(i => i.Name == name);

        /// <summary>
        /// An unknown name fails here with a NullReferenceException on Find(name).AddIn.
        /// </summary>
        internal static InstrumentConnectHostView Load(string name) =>
            HostAddInWrapper.LoadInstrumentAddIn<InstrumentConnectHostView>(Find(name).AddIn, MafIsolation.InAppDomain);

        /// <summary>Waits until a queue holds an item matching the condition.</summary>
        internal static bool WaitFor<T>(ConcurrentQueue<T> queue, Func<T, bool> match, int ms = 10000)
        {
            // The deadline is fixed once, so the default 10000 ms allows about 500 polls of 20 ms,
            // plus the time each scan takes.
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            while (DateTime.UtcNow < end)
            {
                // Items are never dequeued, so a match already present returns true at once, and
                // later waits on the same queue see it again.
                if (queue.Any(match))
                    return true;
                Thread.Sleep(20);
            }
            // A ms of zero or less skips the loop and returns false even when a match is already
            // queued.
            return false;
        }
    }

    /// <summary>
    /// Keeps only status changes; every other connection callback below is ignored.
    /// </summary>
    public class Statuses : InstrumentConnectionHostEventHandlers
    {
        public readonly ConcurrentQueue<StatusChangedEventArgs> Received = new ConcurrentQueue<StatusChangedEventArgs>();

        public override void OnStatusChangedHandler(StatusChangedEventArgs args) => Received.Enqueue(args);

        /// <summary>Connects a tracker add-in to the simulator its model names, the way the host does (isolation first).</summary>
        internal static InstrumentConnectHostView ConnectSimulator(string addInName, string modelId, out Statuses statuses)
        {
            // The shim must be in place before Connect, where the tracker add-ins create their
            // DispatcherSynchronizationContext.
            MonoDispatcherShim.Ensure();
            var view = Pipeline.Load(addInName);
            // Isolation is set up before any handler is registered, as the host does.
            HostAddInWrapper.EstablishIsolationSafeguards(view, MafIsolation.InAppDomain, Pipeline.Root, Pipeline.Root);
            statuses = new Statuses();
            view.RegisterConnectionEventHandler(statuses);
            var notices = new ConcurrentQueue<string>();
            // Add-in notices are kept only to serve as the failure message if Connect fails.
            view.InitializeAddInToHostCommunication(n => notices.Enqueue(n.AugmentingData));
            var attributes = view.GetConnectionParameters(modelId);
            // Makes Connect start the simulator for this model.
            attributes.runSimulator = true;
            Assert.True(view.Connect(attributes, out var connected, out var status), string.Join("\n", notices));
            // A true return alone is not enough: the status must also report connected and the
            // connected model must match.
            Assert.Equal(hudStatusType.connected, status.hudStat);
            Assert.Equal(modelId, connected.modelID);
            return view;
        }

        /// <summary>Connects a tracker add-in to the IP address typed in, the way the host does.</summary>
        internal static bool ConnectAt(string addInName, string modelId, string ip, out StatusChangedEventArgs status)
        {
            MonoDispatcherShim.Ensure();
            var view = Pipeline.Load(addInName);
            HostAddInWrapper.EstablishIsolationSafeguards(view, MafIsolation.InAppDomain, Pipeline.Root, Pipeline.Root);
            // The status handler is discarded; only Connect's own result and status reach the
            // caller, who checks them, including for failed connections.
            view.RegisterConnectionEventHandler(new Statuses());
            view.InitializeAddInToHostCommunication(n => { });
            // Assumes the first connection parameter is the IP address; any other type throws
            // InvalidCastException.
            var attributes = view.GetConnectionParameters(modelId);
            ((IPAddressConnectionParameter)attributes.parameters[0]).ipAddress = ip;
            return view.Connect(attributes, out _, out status);
        }

        public override void OnPowerSourceInfo(PowerSource ps) { }
        public override void OnConnectionAttributesChanged(ConnectionAttributes attributes) { }
        public override void OnPopUIwithOkButton(InstrumentAction contents, string okButtonLabel) { }
        public override void OnUpdate(Measurement data) { }
        public override void OnNextFeature() { }
        public override void OnFailureNoticeFromAddin(string header, string body, bool requireShutdown = false) { }
        public override void OnHeartbeat(bool beat) { }
    }

    public class ProbeEvents : ProbeHostEventHandlers
    {
        public readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<Measurement> Measurements = new ConcurrentQueue<Measurement>();

        public override void OnButtonEvent(ProgrammableButton button) { }
        public override void OnMeasurement(Measurement data) => Measurements.Enqueue(data);
        public override void OnTipChange(double radiusMM, string name, bool isTargetSelectable, TargetAttributes targAtt) { }
        public override void OnMeasureProfileChange(string name) { }
        /// <summary>
        /// Scan events get their own names so they stay apart from the probing "started" and
        /// "stopped" in the same queue.
        /// </summary>
        public override void OnPointScanStarted() => Events.Enqueue("scan started");
        public override void OnPointScanStopped() => Events.Enqueue("scan stopped");
        public override void OnPointProbingStarted() => Events.Enqueue("started");
        public override void OnPointProbingStopped() => Events.Enqueue("stopped");
    }

    public class ScanEvents : ScannerHostEventHandlers
    {
        public readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<Measurement> Measurements = new ConcurrentQueue<Measurement>();

        public override void OnScannerSwitchedOn() { }
        public override void OnScannerSwitchedOff() { }
        /// <summary>
        /// Filled in the same order as Measurements, so the nth count belongs to the nth
        /// measurement.
        /// </summary>
        public readonly ConcurrentQueue<int> PointsPerMeasurement = new ConcurrentQueue<int>();

        public override void OnScanStarted() => Events.Enqueue("started");
        public override void OnScanStopped() => Events.Enqueue("stopped");

        /// <summary>Counts the cloud's points on arrival: the add-ins reuse their buffer once it is sent.</summary>
        public override void OnMeasurement(Measurement data)
        {
            // A measurement without cloud data counts 0; with two lines of 3 and 5 points it
            // counts 8.
            PointsPerMeasurement.Enqueue(data.cloudData?.Lines.Sum(l => l.points.Count) ?? 0);
            Measurements.Enqueue(data);
        }
        /// <summary>
        /// Only OnMeasurement records data; updates are dropped.
        /// </summary>
        public override void OnUpdate(Measurement data) { }
    }
}
