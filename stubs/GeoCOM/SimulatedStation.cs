// Stand-in for a GeoCOM total station (MS50 class): the state the GeoCOM requests set (angles, face, ATR/lock,
// target type, programs, station, prisms, EDM, scans, files), and readings derived from it. The station stands in
// a room whose north wall lies WallDistance metres away (plane y = WallDistance in the station frame); a distance
// is the slope distance along the telescope line to that wall.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using GeoComClient.GeoComTypes;

namespace GeoComClient
{
    public class SimulatedStation
    {
        public double WallDistance { get; set; } = 10.0;
        public TPS_DEVICE Config { get; } = new TPS_DEVICE
        {
            eClass = TPS_DEVICE_CLASS.TPS_CLASS_MS50,
            Type = TPS_DEVICE_ENUM.TPS_DEVICE_MOT | TPS_DEVICE_ENUM.TPS_DEVICE_ATR | TPS_DEVICE_ENUM.TPS_DEVICE_EGL |
                   TPS_DEVICE_ENUM.TPS_DEVICE_LPNT | TPS_DEVICE_ENUM.TPS_DEVICE_RLC | TPS_DEVICE_ENUM.TPS_DEVICE_POWERSEARCH
        };
        public string Name { get; set; } = "MS50";
        public int SerialNo { get; set; } = 1234567;

        // Telescope direction in radians: Hz from the y axis clockwise, V from the zenith (pi/2 = level).
        public double Hz { get; set; }
        public double V { get; set; } = Math.PI / 2;
        public TMC_FACE Face { get; set; } = TMC_FACE.TMC_FACE_1;
        public ON_OFF_TYPE Atr { get; set; } = ON_OFF_TYPE.ON;
        public ON_OFF_TYPE Lock { get; set; } = ON_OFF_TYPE.OFF;
        public ON_OFF_TYPE Incline { get; set; } = ON_OFF_TYPE.ON;
        public ON_OFF_TYPE LaserPointer { get; set; } = ON_OFF_TYPE.OFF;
        public EDM_EGLINTENSITY_TYPE Egl { get; set; } = EDM_EGLINTENSITY_TYPE.EDM_OFF;
        public BAP_TARGET_TYPE TargetType { get; set; } = BAP_TARGET_TYPE.BAP_PRISM;
        public BAP_USER_MEASPRG MeasPrg { get; set; } = BAP_USER_MEASPRG.BAP_SINGLE_REF_STANDARD;
        public BAP_PRISMTYPE PrismType { get; set; } = BAP_PRISMTYPE.BAP_PRISM_ROUND;
        public string PrismName { get; set; } = "Round";
        public LossOfLockSearchKind LossOfLockSearch { get; set; } = LossOfLockSearchKind.Search;
        public TMC_STATION Station;
        public AUT_SEARCH_AREA SearchArea;
        public AUT_SEARCH_SPIRAL Spiral = new AUT_SEARCH_SPIRAL { dRangeHz = 0.1, dRangeV = 0.1 };
        public bool PoweredOn { get; private set; } = true;
        public Dictionary<string, Tuple<double, BAP_REFLTYPE, string>> UserPrisms { get; } = new Dictionary<string, Tuple<double, BAP_REFLTYPE, string>>();

        /// <summary>Distance measured by the last TMC_DoMeasure with a distance program; null when cleared.</summary>
        public double? MeasuredDistance { get; private set; }

        /// <summary>
        /// The distance comes from the fixed wall geometry here, not from an EDM reading. With Hz =
        /// 0 and V = pi/2 the factor is 1, so a 10 m wall gives 10 m; at Hz = 60 degrees it is 0.5,
        /// giving 20 m. When the factor is at most 1e-3 (pointing away from or nearly along the
        /// wall), 0 stands for no return, which DoMeasure turns into TMC_NO_DIST.
        /// </summary>
        public double SlopeDistanceAlongTelescope()
        {
            double towardsWall = Math.Sin(V) * Math.Cos(Hz);
            return towardsWall > 1e-3 ? WallDistance / towardsWall : 0.0;
        }

        public int DoMeasure(TMC_MEASURE_PRG prg)
        {
            if (prg == TMC_MEASURE_PRG.TMC_CLEAR || prg == TMC_MEASURE_PRG.TMC_STOP)
            {
                MeasuredDistance = null;
                return 0;
            }
            double d = SlopeDistanceAlongTelescope();
            MeasuredDistance = d > 0 ? d : (double?)null;
            return d > 0 ? 0 : (int)RC.TMC_NO_DIST;
        }

        /// <summary>
        /// Only this flag changes in this stub; no member of the class reads it, so requests keep
        /// being answered after power-off, unlike a switched-off instrument, which stops
        /// responding.
        /// </summary>
        public void PowerOff() => PoweredOn = false;

        public void AbortCurrent()
        {
            lock (this)
                if (_scanStart != null && Progress() < 100.0)
                    _scanStart = null;
        }

        // ---- scanning: a region from corner angles, a grid at the angular resolution, points where the wall is hit ----
        private readonly List<double[]> _regionCorners = new List<double[]>();
        private double _resHz = 0.01, _resV = 0.01, _minDist, _maxDist;
        private int _pointsPerSecond = 1000;
        private SCN_MEMORY_TYPE _scanMemory;
        private DateTime? _scanStart;
        private List<double[]> _scanPoints;
        private int _scanCount;

        public string LastScanFileName { get; private set; }

        /// <summary>Files held by the instrument, per memory device.</summary>
        public Dictionary<FTR_DEVICETYPE, Dictionary<string, byte[]>> Files { get; } = new Dictionary<FTR_DEVICETYPE, Dictionary<string, byte[]>>
        {
            { FTR_DEVICETYPE.INTERNAL, new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase) },
            { FTR_DEVICETYPE.MEMCARD, new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase) }
        };

        public int CreateScan(SCN_SCAN_DEF_TYPE type, SCN_MEMORY_TYPE memory)
        {
            lock (this)
            {
                if (_scanStart != null && Progress() < 100.0)
                    return (int)RC.SCN_E_ACTIVE;
                _regionCorners.Clear();
                _scanMemory = memory;
                _minDist = _maxDist = 0;
                _scanStart = null;
                return 0;
            }
        }

        public int AddScanPoint(double hz, double v, double dist)
        {
            lock (this)
                _regionCorners.Add(new[] { hz, v, dist });
            return 0;
        }

        public int SetResolution(double hz, double v)
        {
            if (hz <= 0 || v <= 0)
                return (int)RC.IVPARAM;
            _resHz = hz;
            _resV = v;
            return 0;
        }

        public int SetMinMax(double min, double max)
        {
            _minDist = min;
            _maxDist = max;
            return 0;
        }

        public int SetRate(SCN_SCAN_RATE_TYPE rate)
        {
            _pointsPerSecond = rate == SCN_SCAN_RATE_TYPE.SCANRATE_1_000_800 ? 1000 : rate == SCN_SCAN_RATE_TYPE.SCANRATE_1_400 ? 400 : rate == SCN_SCAN_RATE_TYPE.SCANRATE_1_200 ? 200 : 1000;
            return 0;
        }

        public int StartScan()
        {
            lock (this)
            {
                if (_regionCorners.Count < 2)
                    return (int)RC.IVPARAM;
                if (_scanStart != null && Progress() < 100.0)
                    return (int)RC.SCN_E_ACTIVE;
                double hz0 = _regionCorners.Min(c => c[0]), hz1 = _regionCorners.Max(c => c[0]);
                double v0 = _regionCorners.Min(c => c[1]), v1 = _regionCorners.Max(c => c[1]);
                _scanPoints = new List<double[]>();
                // The whole grid is worked out at once in this stub, and the telescope is left on
                // the last grid point. Only the reported progress is paced, by elapsed time
                // against points per second: 500 points at 200 per second read 100 after 2.5 s.
                for (double v = v0; v <= v1 + 1e-12; v += _resV)
                    for (double hz = hz0; hz <= hz1 + 1e-12; hz += _resHz)
                    {
                        Hz = hz;
                        V = v;
                        double d = SlopeDistanceAlongTelescope();
                        if (d <= 0 || d < _minDist || (_maxDist > 0 && d > _maxDist))
                            continue;
                        _scanPoints.Add(new[] { hz, v, d });
                    }
                _scanStart = DateTime.UtcNow;
                LastScanFileName = null;
                return 0;
            }
        }

        private double Progress()
        {
            if (_scanStart == null)
                return 0;
            double seconds = Math.Max(1, _scanPoints.Count) / (double)_pointsPerSecond;
            return Math.Min(100.0, (DateTime.UtcNow - _scanStart.Value).TotalSeconds / seconds * 100.0);
        }

        public int GetScanProgress(out double percent)
        {
            lock (this)
            {
                percent = Progress();
                return _scanStart == null ? (int)RC.SCN_E_NOSCAN : 0;
            }
        }

        public int WaitForScan(int timeoutMs)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                lock (this)
                {
                    if (_scanStart == null)
                        return (int)RC.SCN_E_NOSCAN;
                    if (Progress() >= 100.0)
                        return 0;
                }
                if (DateTime.UtcNow > end)
                    return (int)RC.ABORT;
                Thread.Sleep(10);
            }
        }

        /// <summary>Stores the finished scan as a file of the memory it was created on (one "hz v d" line per point, radians and metres).</summary>
        public int GetScanResult()
        {
            lock (this)
            {
                if (_scanStart == null || Progress() < 100.0)
                    return (int)RC.SCN_E_ACTIVE;
                if (LastScanFileName != null)
                    return 0;
                var text = new StringBuilder();
                foreach (var p in _scanPoints)
                    text.AppendLine(string.Join(" ", p.Select(x => x.ToString("R", CultureInfo.InvariantCulture))));
                LastScanFileName = string.Format(CultureInfo.InvariantCulture, "SCAN_{0:D4}.sdb", ++_scanCount);
                var device = _scanMemory == SCN_MEMORY_TYPE.SCN_INTMEMORY ? FTR_DEVICETYPE.INTERNAL : FTR_DEVICETYPE.MEMCARD;
                Files[device][LastScanFileName] = Encoding.ASCII.GetBytes(text.ToString());
                return 0;
            }
        }

        public int AbortScan()
        {
            lock (this)
            {
                if (_scanStart == null)
                    return (int)RC.SCN_E_NOSCAN;
                _scanStart = null;
                return 0;
            }
        }
    }
}
