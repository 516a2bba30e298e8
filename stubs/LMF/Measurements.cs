// Stand-in for the LMF tracker SDK's measurement settings (LMF.Tracker.Measurements.*): the profiles a tracker
// measures with, the area-scan regions and their perimeters, and starting/stopping a measurement.
using System;
using System.Collections.Generic;
using System.Linq;
using LMF.Tracker.BasicTypes.BoolValue;
using LMF.Tracker.BasicTypes.Collections;
using LMF.Tracker.BasicTypes.DoubleValue;
using LMF.Tracker.BasicTypes.EnumTypes;
using LMF.Tracker.BasicTypes.TimeSpanValue;
using LMF.Tracker.Enums;
using LMF.Tracker.ErrorHandling;
using LMF.Tracker.MeasurementResults;
using LMF.Tracker.Measurements.Profiles;

namespace LMF.Tracker.Measurements
{
    public delegate void MeasurementArrivedHandler(MeasurementSettings sender, MeasurementCollection measurements, LmfException exception);

    public class MeasurementSettings
    {
        private readonly Tracker _owner;

        internal MeasurementSettings(Tracker owner, IEnumerable<MeasurementProfile> profiles)
        {
            _owner = owner;
            Profiles = new MeasurementProfileCollection(profiles);
        }

        public MeasurementProfileCollection Profiles { get; }
        public MeasurementStatus.MeasurementStatusValue Status { get; } = new MeasurementStatus.MeasurementStatusValue(EMeasurementStatus.NotReady);
        public ReadOnlyBoolValue MeasurementInProgress { get; } = new ReadOnlyBoolValue("Measurement In Progress", false);
        public event MeasurementArrivedHandler MeasurementArrived;

        public void StartMeasurement() => _owner.StartMeasurement();
        public void StopMeasurement() => _owner.StopMeasurement();

        internal void RaiseArrived(MeasurementCollection measurements, LmfException ex) => MeasurementArrived?.Invoke(this, measurements, ex);
    }

    public class MeasurementProfileCollection : ReadOnlyCollectionBase<MeasurementProfile>
    {
        internal MeasurementProfileCollection(IEnumerable<MeasurementProfile> profiles)
        {
            foreach (var p in profiles)
            {
                p.Collection = this;
                Items.Add(p);
            }
            Selected = Items.FirstOrDefault();
        }

        public MeasurementProfile Selected { get; internal set; }
    }
}

namespace LMF.Tracker.Measurements.Profiles
{
    public abstract class MeasurementProfile
    {
        protected MeasurementProfile(string name) { Name = name; }

        internal MeasurementProfileCollection Collection { get; set; }
        public string Name { get; }

        public void Select() => Collection.Selected = this;

        public override string ToString() => Name;
    }

    public class StationaryMeasurementProfile : MeasurementProfile
    {
        public StationaryMeasurementProfile(string name = "Stationary") : base(name) { }
        public EnumValue<EAccuracy> Accuracy { get; } = new EnumValue<EAccuracy>("Accuracy", EAccuracy.Standard);
        public BoolValue TwoFace { get; } = new BoolValue("Two Face", false);
    }

    public class ContinuousDistanceProfile : MeasurementProfile
    {
        public ContinuousDistanceProfile() : base("Continuous Distance") { }
        public DoubleValue DistanceSeparation { get; } = new DoubleValue("Distance Separation", 1, 0.01, 10000);
    }

    public class ContinuousTimeProfile : MeasurementProfile
    {
        public ContinuousTimeProfile() : base("Continuous Time") { }
        /// <summary>Time between two measurements, in milliseconds.</summary>
        public DoubleValue TimeSeparation { get; } = new DoubleValue("Time Separation", 100, 1, 60000);
    }

    public delegate void TriggeredMeasurementsArrivedHandler(CustomTriggerProfile sender, TriggeredMeasurementCollection measurements);

    public class CustomTriggerProfile : MeasurementProfile
    {
        public CustomTriggerProfile() : base("Custom Trigger") { }
        public event TriggeredMeasurementsArrivedHandler TriggeredMeasurementsArrived;
        internal void Raise(TriggeredMeasurementCollection m) => TriggeredMeasurementsArrived?.Invoke(this, m);
    }

    public class AreaScanProfile : MeasurementProfile
    {
        public AreaScanProfile() : base("Area Scan")
        {
            Regions = new Scanning.ScanningRegionCollection(this);
        }

        public EnumValue<EAccuracy> Accuracy { get; } = new EnumValue<EAccuracy>("Accuracy", EAccuracy.Fast);
        public ReadOnlyTimeSpanValue EstimatedScanTime { get; } = new ReadOnlyTimeSpanValue("Estimated Scan Time", TimeSpan.Zero);
        public Scanning.ScanningRegionCollection Regions { get; }

        /// <summary>Points scanned per second at the profile's accuracy.</summary>
        internal double PointsPerSecond => Accuracy.Value == EAccuracy.Fast ? 1000 : Accuracy.Value == EAccuracy.Standard ? 500 : 100;

        internal void UpdateEstimate()
        {
            int n = Regions.Sum(r => r.GridPoints().Count);
            EstimatedScanTime.SetValue(TimeSpan.FromSeconds(n / PointsPerSecond));
        }
    }
}

namespace LMF.Tracker.Measurements.Perimeters
{
    public class PerimeterPoint
    {
        internal PerimeterPoint(double x, double y, double z)
        {
            Coordinate1 = new ReadOnlyDoubleValue("Coordinate1", x);
            Coordinate2 = new ReadOnlyDoubleValue("Coordinate2", y);
            Coordinate3 = new ReadOnlyDoubleValue("Coordinate3", z);
        }

        public ReadOnlyDoubleValue Coordinate1 { get; }
        public ReadOnlyDoubleValue Coordinate2 { get; }
        public ReadOnlyDoubleValue Coordinate3 { get; }
        internal double this[int i] => i == 0 ? Coordinate1.Value : i == 1 ? Coordinate2.Value : Coordinate3.Value;
    }

    public class PointCollection : ReadOnlyCollectionBase<PerimeterPoint>
    {
        private readonly Action _changed;
        internal PointCollection(Action changed) { _changed = changed; }

        /// <summary>Adds a perimeter corner (x, y, z in the current length unit, user coordinate system).</summary>
        public void AddPoint(double x, double y, double z)
        {
            if (double.IsNaN(x) || double.IsNaN(y) || double.IsNaN(z))
                throw new ErrorHandling.LmfException(500101, "Invalid point", "A perimeter point needs three coordinates.");
            Items.Add(new PerimeterPoint(x, y, z));
            _changed();
        }
    }

    public class BoundaryPolygon
    {
        internal BoundaryPolygon(Action changed) { Points = new PointCollection(changed); }

        public bool IsInclusion { get; set; } = true;
        public PointCollection Points { get; }

        public override string ToString() => (IsInclusion ? "Inclusion" : "Exclusion") + " polygon (" + Points.Count + " points)";

        /// <summary>True when (y, z) lies inside the polygon's outline seen along the x axis, or on it.</summary>
        internal bool Contains(double y, double z)
        {
            bool inside = false;
            for (int i = 0, j = Points.Count - 1; i < Points.Count; j = i++)
            {
                double xi = Points[i][1], zi = Points[i][2], xj = Points[j][1], zj = Points[j][2];
                double ex = xj - xi, ez = zj - zi, len2 = ex * ex + ez * ez;
                double t = len2 > 0 ? Math.Max(0, Math.Min(1, ((y - xi) * ex + (z - zi) * ez) / len2)) : 0;
                if (Math.Abs(y - (xi + t * ex)) < 1e-6 && Math.Abs(z - (zi + t * ez)) < 1e-6)
                    return true;
                if ((zi > z) != (zj > z) && y < (xj - xi) * (z - zi) / (zj - zi) + xi)
                    inside = !inside;
            }
            return inside;
        }
    }

    public class PerimeterCollection : ReadOnlyCollectionBase<BoundaryPolygon>
    {
        private readonly Action _changed;
        internal PerimeterCollection(Action changed) { _changed = changed; }

        public BoundaryPolygon AddPolygon()
        {
            var p = new BoundaryPolygon(_changed);
            Items.Add(p);
            _changed();
            return p;
        }
    }
}

namespace LMF.Tracker.Measurements.Scanning
{
    using LMF.Tracker.Measurements.Perimeters;

    public class ScanningRegionCollectionChangedEventArgs : EventArgs
    {
        internal ScanningRegionCollectionChangedEventArgs(int count) { Count = count; }
        public int Count { get; }
    }

    public delegate void ScanningRegionCollectionChangedHandler(ScanningRegionCollection regions, ScanningRegionCollectionChangedEventArgs args);

    /// <summary>
    /// One area to scan: the inclusion polygons minus the exclusion polygons, seen along the x axis of the user
    /// coordinate system, sampled every PointToPointDistance along y and every LineToLineDistance along z. The scanned
    /// surface is the plane x = mean x of the perimeter corners.
    /// </summary>
    public class ScanningRegion
    {
        internal ScanningRegion(Action changed)
        {
            Perimeters = new PerimeterCollection(changed);
            LineToLineDistance.Changed += (s, v) => changed();
            PointToPointDistance.Changed += (s, v) => changed();
        }

        public DoubleValue LineToLineDistance { get; } = new DoubleValue("Line To Line Distance", 5, 0.1, 1000);
        public DoubleValue PointToPointDistance { get; } = new DoubleValue("Point To Point Distance", 5, 0.1, 1000);
        public PerimeterCollection Perimeters { get; }

        /// <summary>Grid points (x, y, z) of the region, line by line.</summary>
        internal List<List<double[]>> GridLines()
        {
            var lines = new List<List<double[]>>();
            var inclusions = Perimeters.Where(p => p.IsInclusion && p.Points.Count >= 3).ToList();
            if (inclusions.Count == 0)
                return lines;
            var all = inclusions.SelectMany(p => p.Points).ToList();
            double x = all.Average(p => p[0]);
            double y0 = all.Min(p => p[1]), y1 = all.Max(p => p[1]), z0 = all.Min(p => p[2]), z1 = all.Max(p => p[2]);
            for (double z = z0; z <= z1 + 1e-9; z += LineToLineDistance.Value)
            {
                var line = new List<double[]>();
                for (double y = y0; y <= y1 + 1e-9; y += PointToPointDistance.Value)
                    if (inclusions.Any(p => p.Contains(y, z)) && !Perimeters.Any(p => !p.IsInclusion && p.Contains(y, z)))
                        line.Add(new[] { x, y, z });
                if (line.Count > 0)
                    lines.Add(line);
            }
            return lines;
        }

        internal List<double[]> GridPoints() => GridLines().SelectMany(l => l).ToList();

        public override string ToString() => "Region (" + Perimeters.Count + " perimeters)";
    }

    public class ScanningRegionCollection : ReadOnlyCollectionBase<ScanningRegion>
    {
        private readonly AreaScanProfile _profile;

        internal ScanningRegionCollection(AreaScanProfile profile) { _profile = profile; }

        public event ScanningRegionCollectionChangedHandler Changed;

        public ScanningRegion AddRegion()
        {
            var r = new ScanningRegion(OnChanged);
            Items.Add(r);
            OnChanged();
            return r;
        }

        public void Clear()
        {
            Items.Clear();
            OnChanged();
        }

        private void OnChanged()
        {
            _profile.UpdateEstimate();
            Changed?.Invoke(this, new ScanningRegionCollectionChangedEventArgs(Items.Count));
        }
    }
}
