/*
 * Host-side handler classes that turn the fake instrument's callbacks into collections the tests
 * read. ConnectionHandlers.Copy copies the single points from updates and measurements into new
 * NVectors. Events the tests wait on go into blocking collections so that Take can block until
 * they arrive, while scanner events and line sizes go into concurrent queues read after the scan
 * ends. Callbacks the tests do not check are left empty.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Instruments.HostView;

namespace GARSALIA.Instruments.FakeInstrument.Tests
{
    /// <summary>
    /// Host-side handlers that record what the fake instrument sends through the pipeline. Points are copied on
    /// arrival: in-process the add-in keeps working on the objects it sent.
    /// </summary>
    public class ConnectionHandlers : InstrumentConnectionHostEventHandlers
    {
        /// <summary>
        /// Blocking collections let the tests wait for the next status or position update.
        /// </summary>
        public readonly BlockingCollection<StatusChangedEventArgs> Statuses = new BlockingCollection<StatusChangedEventArgs>();
        public readonly BlockingCollection<NVector> Updates = new BlockingCollection<NVector>();

        public override void OnStatusChangedHandler(StatusChangedEventArgs args) => Statuses.Add(args);
        public override void OnPowerSourceInfo(PowerSource ps) { }
        public override void OnConnectionAttributesChanged(ConnectionAttributes attributes) { }
        public override void OnPopUIwithOkButton(InstrumentAction contents, string okButtonLabel) { }
        public override void OnUpdate(Measurement data) => Updates.Add(Copy(data));
        public override void OnNextFeature() { }
        public override void OnFailureNoticeFromAddin(string header, string body, bool requireShutdown = false) { }
        public override void OnHeartbeat(bool beat) { }

        /// <summary>
        /// Single throws unless the measurement carries exactly one point; its coordinates go into
        /// a new NVector, independent of the sent object.
        /// </summary>
        internal static NVector Copy(Measurement data)
        {
            var p = data.pointData.Single().point3d;
            return new NVector(p.x, p.y, p.z);
        }
    }

    public class ProbeHandlers : ProbeHostEventHandlers
    {
        public readonly BlockingCollection<NVector> Points = new BlockingCollection<NVector>();

        public override void OnButtonEvent(ProgrammableButton button) { }
        /// <summary>
        /// Uses the same copy as updates, so probed points are also detached from the add-in's
        /// measurement.
        /// </summary>
        public override void OnMeasurement(Measurement data) => Points.Add(ConnectionHandlers.Copy(data));
        public override void OnTipChange(double radiusMM, string name, bool isTargetSelectable, TargetAttributes targAtt) { }
        public override void OnMeasureProfileChange(string name) { }
        public override void OnPointScanStarted() { }
        public override void OnPointScanStopped() { }
        public override void OnPointProbingStarted() { }
        public override void OnPointProbingStopped() { }
    }

    public class ScannerHandlers : ScannerHostEventHandlers
    {
        public readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<int> LinePoints = new ConcurrentQueue<int>();

        public override void OnScannerSwitchedOn() { }
        public override void OnScannerSwitchedOff() { }
        public override void OnScanStarted() => Events.Enqueue("started");
        public override void OnScanStopped() => Events.Enqueue("stopped");
        public override void OnUpdate(Measurement data) { }

        /// <summary>
        /// Queues only the number of points in each line; the scan test checks these counts
        /// afterwards, for example 180 to 200 out of 200.
        /// </summary>
        public override void OnMeasurement(Measurement data)
        {
            foreach (var line in data.cloudData.Lines)
                LinePoints.Enqueue(line.points.Count);
        }
    }

    public class DriveHandlers : DriveHostEventHandlers
    {
        public readonly BlockingCollection<bool> Completed = new BlockingCollection<bool>();

        public override void OnPowerLockToggledByInstrument(bool powerLockEnabled) { }
        public override void OnDriveToPointCompleted(bool success) => Completed.Add(success);
        public override void OnTargetSearchCompleted(bool success) { }
    }

    public class ModelHandlers : ModelHostEventHandlers
    {
        public readonly BlockingCollection<List<NTransform>> Updates = new BlockingCollection<List<NTransform>>();

        /// <summary>
        /// The transform list is stored as received; the tests count its entries.
        /// </summary>
        public override void OnInstrumentModelUpdate(List<NTransform> transforms) => Updates.Add(transforms);
    }

    public class LevelHandlers : LevelHostEventHandlers
    {
        public readonly BlockingCollection<NTransform> Levels = new BlockingCollection<NTransform>();

        public override void OnLevelChanged(LevelData levelData) { }
        /// <summary>
        /// Only level measurements are kept; level changes are ignored.
        /// </summary>
        public override void OnLevelMeasurement(NTransform levelMeas) => Levels.Add(levelMeas);
    }

    public class WeatherHandlers : WeatherHostEventHandlers
    {
        public readonly BlockingCollection<WeatherStationData> Readings = new BlockingCollection<WeatherStationData>();

        /// <summary>
        /// Each weather reading is kept for the test to take.
        /// </summary>
        public override void OnEnvironmentalConditionsChanged(WeatherStationData weather) => Readings.Add(weather);
    }
}
