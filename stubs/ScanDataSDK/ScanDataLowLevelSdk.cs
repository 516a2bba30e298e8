// Stand-in for the scan-data low-level SDK (ScanDataLowLevelSdk) that turns an instrument scan database (.sdb) into a
// .pts point file. The stand-in reads the .sdb files of the GeoCOM stand-in (one "hz v distance" line per point,
// radians and metres), applies the station transform and the output unit, and writes a text .pts file
// (point count, then "x y z" per line).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace ScanDataLowLevelSdk
{
    public enum RcT { RC_OK = 0, RC_NOSCAN = 1, RC_FILE_NOT_FOUND = 2, RC_BAD_DATA = 3, RC_NOSTATION = 4 }
    public enum UnitLinearT { UNITLINEAR_M = 0, UNITLINEAR_MM = 1, UNITLINEAR_FT = 2, UNITLINEAR_IN = 3 }

    public class ScanC
    {
        public string Name { get; private set; }
        public string DataFileName { get; private set; }
        public uint OutputFormat { get; private set; }
        public void SetScanName(string name) => Name = name;
        public void SetScanDataFileName(string name) => DataFileName = name;
        public void SetOutputFormat(uint format) => OutputFormat = format;
    }

    /// <summary>Translation, rotation angles (degrees, about x, y, z) and scale of a station.</summary>
    public class ScanTrafoC
    {
        public readonly double Tx, Ty, Tz, Rx, Ry, Rz, Sx, Sy, Sz;
        public ScanTrafoC(double tx, double ty, double tz, double rx, double ry, double rz, double sx, double sy, double sz)
        {
            Tx = tx; Ty = ty; Tz = tz; Rx = rx; Ry = ry; Rz = rz; Sx = sx; Sy = sy; Sz = sz;
        }

        public double[] Apply(double x, double y, double z)
        {
            x *= Sx; y *= Sy; z *= Sz;
            double a = Rx * Math.PI / 180, b = Ry * Math.PI / 180, c = Rz * Math.PI / 180;
            double y1 = y * Math.Cos(a) - z * Math.Sin(a), z1 = y * Math.Sin(a) + z * Math.Cos(a);
            double x2 = x * Math.Cos(b) + z1 * Math.Sin(b), z2 = -x * Math.Sin(b) + z1 * Math.Cos(b);
            double x3 = x2 * Math.Cos(c) - y1 * Math.Sin(c), y3 = x2 * Math.Sin(c) + y1 * Math.Cos(c);
            return new[] { x3 + Tx, y3 + Ty, z2 + Tz };
        }
    }

    public class StationInfoC
    {
        public StationInfoC(string name, int id, double e, double n, double h, double hi, double orientation, ScanTrafoC trafo)
        {
            Name = name; Id = id; Trafo = trafo;
        }
        public string Name { get; private set; }
        public int Id { get; }
        public ScanTrafoC Trafo { get; }
        public List<int> ScanIds { get; } = new List<int>();
        public void SetName(string name) => Name = name;
        public void AddScanUniqueId(int id) => ScanIds.Add(id);
    }

    public class ScanDataLowLevelSdkC
    {
        private readonly Dictionary<int, ScanC> _scans = new Dictionary<int, ScanC>();
        private readonly List<StationInfoC> _stations = new List<StationInfoC>();
        private string _sdbPath;
        private UnitLinearT _units = UnitLinearT.UNITLINEAR_M;

        public void ClearStationInfos() => _stations.Clear();
        public void SetScan(int id, ScanC scan) => _scans[id] = scan;
        public void AddStationInfo(StationInfoC station) => _stations.Add(station);
        public void SetSdbPath(string path) => _sdbPath = path;
        public void SetOutputUnits(UnitLinearT units) => _units = units;

        public RcT GeneratePts(string outputDir)
        {
            if (_scans.Count == 0) return RcT.RC_NOSCAN;
            double scale = _units == UnitLinearT.UNITLINEAR_MM ? 1000 : _units == UnitLinearT.UNITLINEAR_FT ? 1 / 0.3048 : _units == UnitLinearT.UNITLINEAR_IN ? 1 / 0.0254 : 1;
            foreach (var scan in _scans)
            {
                var station = _stations.Find(s => s.ScanIds.Contains(scan.Key));
                if (station == null) return RcT.RC_NOSTATION;
                var sdb = Path.Combine(_sdbPath ?? "", scan.Value.DataFileName + ".sdb");
                if (!File.Exists(sdb)) return RcT.RC_FILE_NOT_FOUND;
                var lines = new List<string>();
                foreach (var line in File.ReadAllLines(sdb))
                {
                    if (line.Trim().Length == 0) continue;
                    var f = line.Split(' ');
                    if (f.Length < 3 || !double.TryParse(f[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var hz) ||
                        !double.TryParse(f[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ||
                        !double.TryParse(f[2], NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
                        return RcT.RC_BAD_DATA;
                    var p = station.Trafo.Apply(d * Math.Sin(v) * Math.Sin(hz), d * Math.Sin(v) * Math.Cos(hz), d * Math.Cos(v));
                    lines.Add(string.Format(CultureInfo.InvariantCulture, "{0:R} {1:R} {2:R}", p[0] * scale, p[1] * scale, p[2] * scale));
                }
                var text = new StringBuilder().AppendLine(lines.Count.ToString(CultureInfo.InvariantCulture));
                lines.ForEach(l => text.AppendLine(l));
                File.WriteAllText(Path.Combine(outputDir, scan.Value.DataFileName + ".pts"), text.ToString());
            }
            return RcT.RC_OK;
        }
    }
}
