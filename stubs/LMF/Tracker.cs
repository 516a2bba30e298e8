// Stand-in for the LMF tracker SDK's tracker (LMF.Tracker.Tracker and its parts): no device is driven. The stand-in
// keeps the state the add-in sets (targets, profiles, units, meteo, levelling, laser, power lock ...) and a beam
// direction (Hz and zenith angle) with the distance to the reflector it is locked on. Measurements are that position;
// area scans sample the plane through the scan region's perimeter corners.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LMF.Tracker.BasicTypes.BoolValue;
using LMF.Tracker.BasicTypes.DoubleValue;
using LMF.Tracker.BasicTypes.EnumTypes;
using LMF.Tracker.Enums;
using LMF.Tracker.ErrorHandling;
using LMF.Tracker.MeasurementResults;
using LMF.Tracker.Measurements;
using LMF.Tracker.Measurements.Profiles;
using LMF.Tracker.Targets;
using LMF.Tracker.Targets.Probes.ActiveProbes;
using LMF.Tracker.Targets.Probes.ActiveProbes.Tips;
using LMF.Units;

namespace LMF.Tracker
{
    public class Tracker
    {
        public delegate void TrackerExceptionHandler(Tracker sender, LmfException ex);
        public delegate void ErrorArrivedHandler(Tracker sender, LmfError error);
        public delegate void WarningArrivedHandler(Tracker sender, LmfWarning warning);
        public delegate void InformationArrivedHandler(Tracker sender, LmfInformation info);
        public delegate void PositionToFinishedHandler(Tracker sender, Target foundTarget, LmfException ex);
        public delegate void TipChangedHandler(Tracker sender, Tip tip);
        public delegate void TargetPositionChangedHandler(Tracker sender, SingleShotMeasurement3D position);

        private CancellationTokenSource _measuring;
        private CancellationTokenSource _moving;
        private bool _connected = true;

        internal Tracker(string productName, string name)
        {
            ProductName = productName;
            Name = name;
            bool scanner = productName.StartsWith("ATS", StringComparison.Ordinal);
            bool sixDof = productName.StartsWith("AT9", StringComparison.Ordinal);
            var targets = new List<Target>
            {
                new Targets.Reflectors.Reflector("RRR 1.5in", 19.05),
                new Targets.Reflectors.Reflector("RRR 0.5in", 6.35),
                new Targets.Reflectors.Reflector("TBR 0.5in", 6.35),
                new Targets.Reflectors.Reflector("Cateye", 25.4),
            };
            var profiles = new List<MeasurementProfile> { new StationaryMeasurementProfile(), new ContinuousTimeProfile(), new ContinuousDistanceProfile() };
            if (scanner)
            {
                targets.Add(new Targets.ScanTargets.Surface("Surface"));
                targets.Add(new Targets.ScanTargets.Sphere("Sphere 38.1mm", 38.1));
                profiles.Add(new AreaScanProfile());
            }
            else
            {
                targets.Add(new Targets.Probes.PassiveProbes.BProbes.BProbe("B-Probe", 3.0));
                profiles.Add(new CustomTriggerProfile());
            }
            if (sixDof)
            {
                targets.Add(new Targets.Probes.ActiveProbes.TProbes.TProbe("T-Probe", new[] { new Tip("Tip 6mm x 100mm", 6.0, 100.0, 1) }));
                targets.Add(new Targets.Probes.ActiveProbes.TMacs.TMacBasic("T-Mac"));
                targets.Add(new Targets.Probes.ActiveProbes.TScans.TScan("T-Scan"));
                targets.Add(new Targets.Probes.ActiveProbes.TScans.LAS("LAS"));
            }
            Targets = new TargetCollection(this, targets);
            Measurement = new MeasurementSettings(this, profiles);
            TargetSearch = new TargetSearch(this);
            Face = new Face(this);
            Settings = new TrackerSettings();
            MeteoStation = new Meteo.MeteoStation(Settings);
            InclinationSensor = new Inclination.InclinationSensor();
            OverviewCamera = new OVC.OverviewCamera();
            Triggers = new Triggers.TriggerCollection(scanner ? new Triggers.Trigger[] { new Triggers.RemoteControlTrigger() }
                                                              : new Triggers.Trigger[] { new Triggers.ProbeButtonTrigger(), new Triggers.RemoteControlTrigger() });
            // The beam starts locked on the 1.5in reflector, 3 m ahead of the tracker at the horizon.
            Hz = 0;
            Zenith = 90;
            Distance = 3000;
            Targets.Select(Targets[0]);
            SetReady();
        }

        // ---- identity ----
        public string ProductName { get; }
        public string Name { get; }
        /// <summary>
        /// A fixed string in this stub; the real tracker reports the firmware installed on the
        /// connected device.
        /// </summary>
        public string InstalledFirmware { get; } = "1.6.0";

        // ---- parts ----
        public MeasurementSettings Measurement { get; }
        public TargetCollection Targets { get; }
        public TargetSearch TargetSearch { get; }
        public Face Face { get; }
        public PowerLockSettings PowerLock { get; } = new PowerLockSettings();
        public Inclination.InclinationSensor InclinationSensor { get; }
        public Meteo.MeteoStation MeteoStation { get; }
        public LaserSettings Laser { get; } = new LaserSettings();
        /// <summary>
        /// Both power statuses are fixed at a level of 100 on AC here and never change, unlike a
        /// real tracker, which reports its actual supply.
        /// </summary>
        public PowerSourceInfo PowerSource { get; } = new PowerSourceInfo();
        /// <summary>
        /// Always true in this stub; the real value is read from the device.
        /// </summary>
        public ReadOnlyBoolValue QuickRelease { get; } = new ReadOnlyBoolValue("Quick Release", true);
        public OVC.OverviewCamera OverviewCamera { get; }
        public TrackerSettings Settings { get; }
        public Triggers.TriggerCollection Triggers { get; }

        // ---- events ----
        public event TrackerExceptionHandler InitializeFinished;
        public event TrackerExceptionHandler Disconnected;
        public event ErrorArrivedHandler ErrorArrived;
        public event WarningArrivedHandler WarningArrived;
        public event InformationArrivedHandler InformationArrived;
        public event PositionToFinishedHandler PositionToFinished;
        public event PositionToFinishedHandler PositionToTargetFinished;

        // ---- beam state ----
        /// <summary>Beam direction: horizontal angle (degrees, clockwise from the x axis) and zenith angle (degrees).</summary>
        public double Hz { get; private set; }
        public double Zenith { get; private set; }
        /// <summary>Distance to the reflector the beam is on, in millimetres.</summary>
        public double Distance { get; private set; }
        internal bool BeamOnTarget { get; private set; } = true;

        internal void CatchBeam()
        {
            BeamOnTarget = true;
            if (Targets.PreSelected != null)
                Targets.Lock(Targets.PreSelected);
            SetReady();
        }

        internal void BreakBeam()
        {
            BeamOnTarget = false;
            Targets.Unlock();
            SetReady();
        }

        private void SetReady()
        {
            if (!Measurement.MeasurementInProgress.Value)
                Measurement.Status.Set(BeamOnTarget && Targets.Selected != null && Laser.IsOn.Value ? EMeasurementStatus.ReadyToMeasure : EMeasurementStatus.NotReady);
        }

        private void CheckConnected()
        {
            if (!_connected)
                throw new LmfException(100001, "Not connected", "The tracker is not connected.", "Connect to the tracker.");
        }

        // ---- units and coordinates ----
        internal double[] CartesianMm(double hz, double zenith, double dist)
        {
            double t = -hz * Math.PI / 180, p = zenith * Math.PI / 180;
            return new[] { dist * Math.Sin(p) * Math.Cos(t), dist * Math.Sin(p) * Math.Sin(t), dist * Math.Cos(p) };
        }

        internal static double[] SphericalOf(double x, double y, double z)
        {
            double d = Math.Sqrt(x * x + y * y + z * z);
            double hz = -Math.Atan2(y, x) * 180 / Math.PI;
            if (hz < 0) hz += 360;
            double zen = d > 0 ? Math.Acos(Math.Max(-1, Math.Min(1, z / d))) * 180 / Math.PI : 0;
            return new[] { hz, zen, d };
        }

        private double Length(double mm) => Settings.Units.LengthUnit == ELengthUnit.Meter ? mm / 1000 : Settings.Units.LengthUnit == ELengthUnit.Inch ? mm / 25.4 : mm;
        private double LengthToMm(double v) => Settings.Units.LengthUnit == ELengthUnit.Meter ? v * 1000 : Settings.Units.LengthUnit == ELengthUnit.Inch ? v * 25.4 : v;
        private double Angle(double deg) => Settings.Units.AngleUnit == EAngleUnit.Radian ? deg * Math.PI / 180 : Settings.Units.AngleUnit == EAngleUnit.Gon ? deg * 400 / 360 : deg;
        private double AngleToDeg(double v) => Settings.Units.AngleUnit == EAngleUnit.Radian ? v * 180 / Math.PI : Settings.Units.AngleUnit == EAngleUnit.Gon ? v * 360 / 400 : v;
        private bool Spherical => Settings.CoordinateType == ECoordinateType.Spherical || Settings.CoordinateType == ECoordinateType.Sensor;

        /// <summary>A position (Hz, zenith, distance mm) in the current coordinate type and units.</summary>
        private Position PositionOf(double hz, double zenith, double dist, double precisionMm)
        {
            if (Spherical)
                return new Position(Angle(hz), Angle(zenith), Length(dist), Length(precisionMm));
            var c = CartesianMm(hz, zenith, dist);
            return new Position(Length(c[0]), Length(c[1]), Length(c[2]), Length(precisionMm));
        }

        /// <summary>Converts coordinates given in the current coordinate type and units to Hz, zenith (degrees), distance (mm).</summary>
        private double[] ToBeam(double c1, double c2, double c3)
        {
            if (Spherical)
                return new[] { AngleToDeg(c1), AngleToDeg(c2), LengthToMm(c3) };
            return SphericalOf(LengthToMm(c1), LengthToMm(c2), LengthToMm(c3));
        }

        private bool SixDof => Targets.Selected is ActiveProbe;

        private SingleShotMeasurement3D SingleShot()
        {
            var pos = PositionOf(Hz, Zenith, Distance, 0.01);
            return SixDof ? new SingleShotMeasurement6D(MeteoStation, pos, new Rotation(0, 0, 0, 0.01)) : new SingleShotMeasurement3D(MeteoStation, pos);
        }

        // ---- connection ----
        public void Disconnect()
        {
            if (!_connected)
                return;
            StopMeasurement();
            _connected = false;
            Disconnected?.Invoke(this, null);
        }

        /// <summary>
        /// Here this only disconnects; the real call also shuts the tracker itself down.
        /// </summary>
        public void ShutDown() => Disconnect();

        /// <summary>
        /// After a short delay this only resets the inclination sensor and raises
        /// InitializeFinished with no exception; no device is initialized, so this stub cannot
        /// report an initialization failure.
        /// </summary>
        public void InitializeAsync()
        {
            CheckConnected();
            Task.Run(async () =>
            {
                await Task.Delay(20);
                InclinationSensor.Reset();
                InitializeFinished?.Invoke(this, null);
            });
        }

        public string GenerateLFile()
        {
            CheckConnected();
            var path = Path.Combine(Path.GetTempPath(), ProductName + "_" + Name + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".lfile.txt");
            File.WriteAllLines(path, new[]
            {
                "Product: " + ProductName, "Name: " + Name, "Firmware: " + InstalledFirmware,
                "Beam: Hz " + Hz + " deg, zenith " + Zenith + " deg, distance " + Distance + " mm", "Target: " + Targets.Selected,
                "Profile: " + Measurement.Profiles.Selected
            });
            return path;
        }

        // ---- positioning ----
        public void PositionToAsync(bool searchTarget, bool isRelative, double c1, double c2, double c3) => MoveTo(searchTarget ? Targets.PreSelected : null, isRelative, c1, c2, c3, false);

        public void PositionToTargetAsync(LockOnToken token, bool isRelative, double c1, double c2, double c3) => MoveTo(token?.Target, isRelative, c1, c2, c3, true);

        private void MoveTo(Target lockOn, bool isRelative, double c1, double c2, double c3, bool toTarget)
        {
            CheckConnected();
            var beam = ToBeam(c1, c2, c3);
            if (isRelative)
            {
                beam = Spherical ? new[] { Hz + beam[0], Zenith + beam[1], Distance + beam[2] }
                                 : SphericalOf(CartesianMm(Hz, Zenith, Distance)[0] + LengthToMm(c1), CartesianMm(Hz, Zenith, Distance)[1] + LengthToMm(c2), CartesianMm(Hz, Zenith, Distance)[2] + LengthToMm(c3));
            }
            MoveBeam(lockOn, beam, toTarget);
        }

        /// <summary>Turns the beam to Hz, zenith (degrees) and distance (mm); locks on the target given, if any.</summary>
        internal void MoveBeam(Target lockOn, double[] beam, bool toTarget)
        {
            _moving?.Cancel();
            var moving = _moving = new CancellationTokenSource();
            BreakBeam();
            Task.Run(async () =>
            {
                await Task.Delay(30);
                if (moving.IsCancellationRequested)
                {
                    (toTarget ? PositionToTargetFinished : PositionToFinished)?.Invoke(this, null, new LmfException(200101, "Move stopped", "The move was stopped."));
                    return;
                }
                Hz = ((beam[0] % 360) + 360) % 360;
                Zenith = beam[1];
                Distance = beam[2];
                if (lockOn != null)
                {
                    if (Targets.PreSelected != lockOn)
                        Targets.Select(lockOn);
                    CatchBeam();
                    Targets.RaisePositionChanged(SingleShot());
                }
                (toTarget ? PositionToTargetFinished : PositionToFinished)?.Invoke(this, lockOn != null ? Targets.Selected : null, null);
            });
        }

        public void StopMove() => _moving?.Cancel();

        public MeasurementResults.Measurement GetPrismPosition()
        {
            CheckConnected();
            if (!BeamOnTarget)
                throw new LmfException(200201, "No target", "The beam is not on a target.", "Lock the beam on a target.");
            return SingleShot();
        }

        // ---- measuring ----
        internal void StartMeasurement()
        {
            CheckConnected();
            var profile = Measurement.Profiles.Selected;
            if (!(profile is AreaScanProfile) && Measurement.Status.Value != EMeasurementStatus.ReadyToMeasure)
                throw new LmfException(200001, "Not ready", "The tracker is not ready to measure.", "Lock the beam on a target.");
            if (Measurement.MeasurementInProgress.Value)
                throw new LmfException(200002, "Measurement in progress", "A measurement is already running.");
            var cancel = _measuring = new CancellationTokenSource();
            Measurement.Status.Set(EMeasurementStatus.MeasurementInProgress);
            Measurement.MeasurementInProgress.SetValue(true);
            Task.Run(() =>
            {
                try
                {
                    if (profile is StationaryMeasurementProfile stationary)
                        MeasureStationary(stationary, cancel.Token);
                    else if (profile is ContinuousTimeProfile time)
                        MeasureContinuous(cancel.Token, TimeSpan.FromMilliseconds(time.TimeSeparation.Value), 0);
                    else if (profile is ContinuousDistanceProfile dist)
                        MeasureContinuous(cancel.Token, TimeSpan.FromMilliseconds(20), LengthToMm(dist.DistanceSeparation.Value));
                    else if (profile is AreaScanProfile area)
                        ScanArea(area, cancel.Token);
                }
                catch (LmfException ex)
                {
                    Measurement.RaiseArrived(new MeasurementCollection(), ex);
                }
                finally
                {
                    Measurement.MeasurementInProgress.SetValue(false);
                    SetReady();
                }
            });
        }

        internal void StopMeasurement() => _measuring?.Cancel();

        private void MeasureStationary(StationaryMeasurementProfile profile, CancellationToken cancel)
        {
            int ms = profile.Accuracy.Value == EAccuracy.Fast ? 20 : profile.Accuracy.Value == EAccuracy.Standard ? 50 : 100;
            double precision = profile.Accuracy.Value == EAccuracy.Fast ? 0.02 : profile.Accuracy.Value == EAccuracy.Standard ? 0.01 : 0.005;
            if (cancel.WaitHandle.WaitOne(ms))
                return;
            MeasurementResults.Measurement result;
            var face1 = StationaryAt(precision);
            if (profile.TwoFace.Value)
            {
                Face.Toggle();
                var face2 = StationaryAt(precision);
                Face.Toggle();
                result = new TwoFaceMeasurement(MeteoStation, face1, face2);
            }
            else
            {
                result = face1;
            }
            Measurement.RaiseArrived(new MeasurementCollection(new[] { result }), null);
        }

        private StationaryMeasurement3D StationaryAt(double precisionMm)
        {
            var pos = PositionOf(Hz, Zenith, Distance, precisionMm);
            return SixDof ? new StationaryMeasurement6D(MeteoStation, pos, new Rotation(0, 0, 0, 0.005)) : new StationaryMeasurement3D(MeteoStation, pos);
        }

        /// <summary>Streams single shots: one per period, or (separation > 0) one whenever the target moved that far.</summary>
        private void MeasureContinuous(CancellationToken cancel, TimeSpan period, double separationMm)
        {
            double[] last = null;
            while (!cancel.WaitHandle.WaitOne(period))
            {
                if (!BeamOnTarget)
                    throw new LmfException(200301, "Beam broken", "The beam was broken during the measurement.", "Lock the beam on a target again.");
                var here = CartesianMm(Hz, Zenith, Distance);
                if (separationMm > 0 && last != null && Math.Sqrt(here.Zip(last, (a, b) => (a - b) * (a - b)).Sum()) < separationMm)
                    continue;
                last = here;
                Measurement.RaiseArrived(new MeasurementCollection(new MeasurementResults.Measurement[] { SingleShot() }), null);
            }
        }

        /// <summary>Scans every region of the profile, a packet per scan line, at the profile's point rate.</summary>
        private void ScanArea(AreaScanProfile profile, CancellationToken cancel)
        {
            var regions = profile.Regions.ToList();
            if (!regions.Any(r => r.GridPoints().Count > 0))
                throw new LmfException(500001, "No scan region", "The area scan has no region with points.", "Define a region with a perimeter.");
            for (int r = 0; r < regions.Count; r++)
            {
                var lines = regions[r].GridLines();
                for (int l = 0; l < lines.Count; l++)
                {
                    if (cancel.WaitHandle.WaitOne(TimeSpan.FromSeconds(lines[l].Count / profile.PointsPerSecond)))
                        return;
                    var packet = new List<MeasurementResults.Measurement>();
                    foreach (var p in lines[l])
                    {
                        var s = SphericalOf(p[0], p[1], p[2]);
                        var m = new SingleShotMeasurement3D(MeteoStation, PositionOf(s[0], s[1], s[2], 0.05));
                        // The returned signal falls with the angle between the beam and the surface normal (the x
                        // axis): from 1e-3 head-on to 1e-5 at grazing incidence.
                        double cosIncidence = s[2] > 0 ? Math.Abs(p[0]) / s[2] : 0;
                        m.Info = new MeasurementInfo
                        {
                            Intensity = new ReadOnlyDoubleValue("Intensity", 1e-5 * Math.Pow(100, cosIncidence), 0, 1e-2),
                            DistanceBroadening = new ReadOnlyDoubleValue("Distance Broadening", 0.0001 * (1 - cosIncidence), -1, 1),
                            RegionIndex = r,
                            LineIndex = l
                        };
                        packet.Add(m);
                    }
                    Measurement.RaiseArrived(new MeasurementCollection(packet), null);
                }
            }
        }

        // ---- what an operator does at the tracker (stand-in controls) ----
        /// <summary>The operator brings the named target into the beam: the tracker locks on it.</summary>
        public void HoldInBeam(string targetName)
        {
            var target = Targets.FirstOrDefault(t => t.Name == targetName) ?? throw new ArgumentException("No target " + targetName, nameof(targetName));
            Targets.Preselect(target);
            CatchBeam();
        }

        /// <summary>The operator breaks the beam (a hand in front of the reflector).</summary>
        public void BreakBeamByHand() => BreakBeam();

        internal void RaiseError(LmfError e) => ErrorArrived?.Invoke(this, e);
        internal void RaiseWarning(LmfWarning w) => WarningArrived?.Invoke(this, w);
        internal void RaiseInformation(LmfInformation i) => InformationArrived?.Invoke(this, i);
    }

    /// <summary>AT40x trackers can be sent to stand-by until a given time.</summary>
    public class AT40xTracker : Tracker
    {
        internal AT40xTracker(string product, string name) : base(product, name) { }
        public DateTime? StandByUntil { get; private set; }
        /// <summary>
        /// This only records the time; nothing in this stub reads StandByUntil, so the tracker
        /// keeps measuring and moving as before.
        /// </summary>
        public void GotoStandBy(DateTime until) => StandByUntil = until;
    }

    public class AT401Tracker : AT40xTracker { internal AT401Tracker(string name) : base("AT401", name) { } }
    public class AT402Tracker : AT40xTracker { internal AT402Tracker(string name) : base("AT402", name) { } }
    public class AT403Tracker : AT40xTracker { internal AT403Tracker(string name) : base("AT403", name) { } }
    public class AT901Tracker : Tracker
    {
        internal AT901Tracker(string name) : base("AT901", name) { }

        /// <summary>Sends the beam home to the bird bath, the reflector nest on the tracker, and locks on the reflector there.</summary>
        public void GoBirdBath() => MoveBeam(Targets.PreSelected, (double[])BirdBath.Clone(), false);

        /// <summary>Where the bird bath sits: Hz and zenith angle (degrees), distance (mm).</summary>
        public double[] BirdBath { get; set; } = { 0, 100, 150 };
    }

    public class Face
    {
        private readonly Tracker _owner;
        internal Face(Tracker owner) { _owner = owner; }

        public EFace Value { get; private set; } = EFace.Face1;

        internal void Toggle() => Value = Value == EFace.Face1 ? EFace.Face2 : EFace.Face1;

        /// <summary>Turns the head over to the other face; the beam stays on the target.</summary>
        public void Change()
        {
            if (_owner.Measurement.MeasurementInProgress.Value)
                throw new LmfException(200401, "Measurement in progress", "The face cannot change while measuring.");
            Toggle();
        }
    }

    public class PowerLockSettings
    {
        public BoolValue UsePowerLock { get; } = new BoolValue("Use PowerLock", true);
    }

    public class LaserSettings
    {
        public BoolValue IsOn { get; } = new BoolValue("Laser On", true);
        public ReadOnlyBoolValue IsLaserWarmedUp { get; } = new ReadOnlyBoolValue("Laser Warmed Up", true);
        public DateTime? SleepUntil { get; private set; }

        /// <summary>
        /// The laser is switched off, but nothing here switches it back on when the wake-up time
        /// comes; it stays off until IsOn is set again.
        /// </summary>
        public void GoToSleep(DateTime wakeUp)
        {
            SleepUntil = wakeUp;
            IsOn.Value = false;
        }
    }

    public class PowerStatus
    {
        internal PowerStatus(double level, EPowerSource source)
        {
            Level = new ReadOnlyDoubleValue("Level", level, 0, 100);
            RunsOn = new ReadOnlyPowerSourceValue(source);
        }

        public ReadOnlyDoubleValue Level { get; }
        public ReadOnlyPowerSourceValue RunsOn { get; }
    }

    public class PowerSourceInfo
    {
        public PowerStatus ControllerPowerStatus { get; } = new PowerStatus(100, EPowerSource.AC);
        public PowerStatus SensorPowerStatus { get; } = new PowerStatus(100, EPowerSource.AC);
    }

    public class UnitSettings
    {
        public ETemperatureUnit TemperatureUnit { get; set; } = ETemperatureUnit.Celsius;
        public EPressureUnit PressureUnit { get; set; } = EPressureUnit.Millibar;
        public EAngleUnit AngleUnit { get; set; } = EAngleUnit.Degrees;
        public ELengthUnit LengthUnit { get; set; } = ELengthUnit.Millimeter;
        public EHumidityUnit HumidityUnit { get; set; } = EHumidityUnit.Percent;
        public ETimeUnit TimeUnit { get; set; } = ETimeUnit.Millisecond;
        public EPercentUnit PercentUnit { get; set; } = EPercentUnit.Percent;
    }

    public class TrackerSettings
    {
        public UnitSettings Units { get; } = new UnitSettings();
        public ECoordinateType CoordinateType { get; set; } = ECoordinateType.Spherical;
        public ERotationType RotationType { get; set; } = ERotationType.EulerZYX;
    }

    /// <summary>Opens a link to a tracker: an address, or the name of a simulator ("at960simulator", "ats600simulator" ...).</summary>
    public class Connection
    {
        private static readonly List<Tracker> OpenTrackers = new List<Tracker>();

        /// <summary>The trackers this process connected to, latest last (the stand-in's view of the bench).</summary>
        public static IReadOnlyList<Tracker> Open { get { lock (OpenTrackers) return OpenTrackers.ToList(); } }

        public Tracker Connect(string address)
        {
            var tracker = OpenLink(address);
            lock (OpenTrackers)
                OpenTrackers.Add(tracker);
            return tracker;
        }

        private static Tracker OpenLink(string address)
        {
            if (string.IsNullOrWhiteSpace(address))
                throw new LmfException(10001, "No address", "No tracker address was given.", "Enter the tracker's IP address.");
            var a = address.Trim().ToLowerInvariant();
            if (a.EndsWith("simulator", StringComparison.Ordinal))
            {
                var product = a.Substring(0, a.Length - "simulator".Length).ToUpperInvariant();
                switch (product)
                {
                    case "AT401": return new AT401Tracker("Simulator");
                    case "AT402": return new AT402Tracker("Simulator");
                    case "AT403": return new AT403Tracker("Simulator");
                    case "AT901": return new AT901Tracker("Simulator");
                    case "AT930":
                    case "AT960":
                    case "ATS600": return new Tracker(product, "Simulator");
                    default: throw new LmfException(10002, "Unknown simulator", "There is no simulator named " + address + ".");
                }
            }
            if (!System.Net.IPAddress.TryParse(address, out _))
                throw new LmfException(10003, "Invalid address", address + " is not an IP address.");
            var known = TrackerFinder.Known.FirstOrDefault(t => t.IPAddress == address);
            return new Tracker(known?.Type ?? "AT960", known?.Name ?? address);
        }
    }

    public class TrackerInfo
    {
        public TrackerInfo(string name, string type, string ipAddress)
        {
            Name = name;
            Type = type;
            IPAddress = ipAddress;
        }

        public string Name { get; }
        public string Type { get; }
        public string IPAddress { get; }
    }

    public class TrackerInfoCollection : BasicTypes.Collections.ReadOnlyCollectionBase<TrackerInfo>
    {
        internal TrackerInfoCollection(IEnumerable<TrackerInfo> items) { Items.AddRange(items); }
    }

    /// <summary>Finds the trackers on the network; the stand-in knows the ones listed in Known (none unless added).</summary>
    public class TrackerFinder
    {
        public static List<TrackerInfo> Known { get; } = new List<TrackerInfo>();
        public TrackerInfoCollection Trackers => new TrackerInfoCollection(Known);
    }
}
