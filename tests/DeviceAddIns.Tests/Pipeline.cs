/*
 * Loads device add-ins from the add-in store in the test output folder, connects them in-domain
 * and records what they report through handler classes that push each event into concurrent
 * queues. Pipeline.Connect runs the load, safeguard, handler and connect steps in order; WaitUntil
 * and WaitFor poll those queues because results can arrive after a call returns. Host instead
 * connects through LiveInstrumentInterface into a Backplane over a fresh MetrologyBuilding. Acting
 * as the measurement placement, it puts measured points and clouds under the world frame, where
 * LandedMm reads a point back in millimetres.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.HostView;
using GARSALIA.Instruments.Interface;

namespace GARSALIA.Instruments.Tests
{
    /// <summary>Loads a device add-in the way the host does: store under the pipeline root (the test output folder), then activation.</summary>
    internal static class Pipeline
    {
        /// <summary>
        /// The test output folder serves as both the pipeline root and the isolation base folders.
        /// </summary>
        internal static readonly string Root = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Rebuilds the store on each call; it returns null for an unknown name and throws if two
        /// add-ins share the name.
        /// </summary>
        internal static AddInInfo Find(string name) =>
            HostAddInWrapper.InitializeStore<InstrumentConnectHostView>(Root).SingleOrDefault(i => i.Name == name);

        /// <summary>
        /// An unknown name makes Find return null, and this dereference then throws.
        /// </summary>
        internal static InstrumentConnectHostView Load(string name) =>
            HostAddInWrapper.LoadInstrumentAddIn<InstrumentConnectHostView>(Find(name).AddIn, MafIsolation.InAppDomain);

        /// <summary>Loads the add-in, registers host handlers and connects with the given attributes.</summary>
        internal static InstrumentConnectHostView Connect(string name, ConnectionAttributes attributes, Statuses statuses, out bool connected)
        {
            var view = Load(name);
            // Safeguards are set on the freshly loaded view before any handler is registered or
            // Connect is called.
            HostAddInWrapper.EstablishIsolationSafeguards(view, MafIsolation.InAppDomain, Root, Root);
            view.RegisterConnectionEventHandler(statuses);
            // The returned attributes and status are dropped; callers read the outcome from
            // connected and from the Statuses queue.
            connected = view.Connect(attributes, out _, out _);
            return view;
        }

        /// <summary>Waits until the condition holds.</summary>
        internal static bool WaitUntil(Func<bool> condition, int ms = 10000)
        {
            // Checks the condition, then sleeps 20 ms, until it holds or the deadline passes; the
            // default 10000 ms allows roughly 500 checks. With ms at zero or below, the loop never
            // runs and the result is false.
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            while (DateTime.UtcNow < end)
            {
                if (condition())
                    return true;
                Thread.Sleep(20);
            }
            return false;
        }

        /// <summary>Waits until a queue holds an item matching the condition.</summary>
        internal static bool WaitFor<T>(ConcurrentQueue<T> queue, Func<T, bool> match, int ms = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(ms);
            while (DateTime.UtcNow < end)
            {
                // Any enumerates a snapshot of the concurrent queue, so an item added during a
                // check is seen on a later pass; nothing is dequeued.
                if (queue.Any(match))
                    return true;
                Thread.Sleep(20);
            }
            return false;
        }
    }

    /// <summary>
    /// The program's side of an instrument: the add-in connected under the host's LiveInstrumentInterface, whose packets the
    /// Backplane puts into a building; measured points land under the world frame.
    /// </summary>
    internal sealed class Host : Backplane.IMeasurementPlacement, IDisposable
    {
        /// <summary>
        /// Each Host has its own building, so LandedMm sees only this host's points.
        /// </summary>
        private readonly MetrologyBuilding _building = new MetrologyBuilding();
        private readonly WorldFrameToy _world;
        private readonly Backplane.Backplane _backplane;
        public readonly LiveInstrumentInterface Live = new LiveInstrumentInterface();

        public Host(string name, ConnectionAttributes attributes)
        {
            // Single throws unless the new building holds exactly one world frame; the instrument
            // is added beneath that frame.
            _world = _building.Root.GetSpecificDescendentToys<WorldFrameToy>().Single();
            var instrument = new Instrument();
            _building.AddInstrument(_world, name, instrument);
            // The backplane must exist before PrepareConnectionMessaging, which takes it together
            // with the instrument; placement is set before Connect.
            _backplane = new Backplane.Backplane(_building);
            Live.LoadAddIn(Pipeline.Find(name).AddIn, Pipeline.Root, Pipeline.Root);
            Live.PrepareConnectionMessaging(_backplane, instrument);
            Live.SetIMeasurementPlacement(this);
            Connected = Live.Connect(attributes, out _, out _);
        }

        public bool Connected { get; }

        /// <summary>The first measured point in the building, in millimetres (null when none lands within 10 s).</summary>
        public NVector LandedMm()
        {
            TargetToy target = null;
            // The lambda stores the first TargetToy found under the world frame; if none appears
            // within 10 s, target stays null and the method returns null.
            Pipeline.WaitUntil(() => (target = _world.GetSpecificDescendentToys<TargetToy>().FirstOrDefault()) != null);
            // Single throws unless the target holds exactly one observation; the point is then
            // scaled from the building's length units to millimetres.
            var point = ((ObservationXyz)target?.GetObservations().Single())?.Measurement;
            return point == null ? null : point * UnitOfLength.GetConversionFactor(_building.Converter.BuildingUnits.LengthUnits, UnitOfLength.UnitType.Millimeter);
        }

        /// <summary>
        /// Each measured point goes directly under the world frame as P1, with no target offsets,
        /// which is where LandedMm searches.
        /// </summary>
        public bool GetMeasuredPointPlacement(ObservationXyz observation, out Toy parent, out string name) { parent = _world; name = "P1"; return true; }
        public TargetOffsets GetMeasuredPointTargetOffsets() => null;
        public void OnBeginProbeScan() { }
        public void OnEndProbeScan() { }
        public void OnMeasuredPointPlaced(TargetToy newPoint) { }
        /// <summary>
        /// Clouds go under the world frame as C1; the begin, end and placed notifications are
        /// ignored.
        /// </summary>
        public bool GetMeasuredCloudPlacement(out Toy parent, out string name) { parent = _world; name = "C1"; return true; }
        public void OnMeasuredCloudPlaced(MeasuredCloudToy newCloud) { }

        public void Dispose()
        {
            // The add-in is disposed before the backplane it sends packets into is shut down.
            Live.Dispose();
            _backplane.ShutDown();
        }
    }

    /// <summary>
    /// Records status changes in arrival order; the other connection events are ignored.
    /// </summary>
    public class Statuses : InstrumentConnectionHostEventHandlers
    {
        public readonly ConcurrentQueue<StatusChangedEventArgs> Received = new ConcurrentQueue<StatusChangedEventArgs>();

        /// <summary>
        /// Scans the whole queue, so a status counts once it has been seen, whatever followed it.
        /// </summary>
        public bool Saw(hudStatusType status) => Received.Any(s => s.hudStat == status);
        public override void OnStatusChangedHandler(StatusChangedEventArgs args) => Received.Enqueue(args);
        public override void OnPowerSourceInfo(PowerSource ps) { }
        public override void OnConnectionAttributesChanged(ConnectionAttributes attributes) { }
        public override void OnPopUIwithOkButton(InstrumentAction contents, string okButtonLabel) { }
        public override void OnUpdate(Measurement data) { }
        public override void OnNextFeature() { }
        public override void OnFailureNoticeFromAddin(string header, string body, bool requireShutdown = false) { }
        public override void OnHeartbeat(bool beat) { }
    }

    /// <summary>
    /// Single-point probing is recorded as started and stopped, and point scans as scan started and
    /// scan stopped, beside each measurement as sent.
    /// </summary>
    public class ProbeEvents : ProbeHostEventHandlers
    {
        public readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<Measurement> Measurements = new ConcurrentQueue<Measurement>();

        public override void OnButtonEvent(ProgrammableButton button) { }
        public override void OnMeasurement(Measurement data) => Measurements.Enqueue(data);
        public override void OnTipChange(double radiusMM, string name, bool isTargetSelectable, TargetAttributes targAtt) { }
        public override void OnMeasureProfileChange(string name) { }
        public override void OnPointScanStarted() => Events.Enqueue("scan started");
        public override void OnPointScanStopped() => Events.Enqueue("scan stopped");
        public override void OnPointProbingStarted() => Events.Enqueue("started");
        public override void OnPointProbingStopped() => Events.Enqueue("stopped");
    }

    /// <summary>
    /// Records scanner on, off, start and stop events and each measurement; OnUpdate is ignored.
    /// </summary>
    public class ScanEvents : ScannerHostEventHandlers
    {
        public readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<Measurement> Measurements = new ConcurrentQueue<Measurement>();

        public override void OnScannerSwitchedOn() => Events.Enqueue("on");
        public override void OnScannerSwitchedOff() => Events.Enqueue("off");
        public override void OnScanStarted() => Events.Enqueue("started");
        public override void OnScanStopped() => Events.Enqueue("stopped");
        /// <summary>Scan lines as received (add-ins reuse and clear their measurement after sending it).</summary>
        public readonly ConcurrentQueue<GARSALIA.Core.NPoint[]> Lines = new ConcurrentQueue<GARSALIA.Core.NPoint[]>();

        public override void OnMeasurement(Measurement data)
        {
            Measurements.Enqueue(data);
            // A measurement without cloud data adds no lines.
            foreach (var line in data.cloudData?.Lines ?? Enumerable.Empty<GARSALIA.Core.NScanLine>())
                Lines.Enqueue(line.points.ToArray());
        }
        public override void OnUpdate(Measurement data) { }
    }

    /// <summary>
    /// Queues each drive-to-point result; power-lock and target-search events are ignored.
    /// </summary>
    public class DriveEvents : DriveHostEventHandlers
    {
        public readonly ConcurrentQueue<bool> Completed = new ConcurrentQueue<bool>();

        public override void OnPowerLockToggledByInstrument(bool on) { }
        public override void OnDriveToPointCompleted(bool success) => Completed.Enqueue(success);
        public override void OnTargetSearchCompleted(bool success) { }
    }
}
