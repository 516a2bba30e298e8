using System;
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Core
{
    /// <summary>Data that carries one value per point and can be queried around a location.</summary>
    public interface IRegionalValues
    {
        bool CanHaveRegionalValues();
        List<double> GetRegionalValues(NVector center, double radius);
        StatisticsDouble ComputeRegionalValueStatistics();
    }

    /// <summary>A set of clipping volumes: a point is clipped when it lies outside what the set keeps.</summary>
    public interface IClippingSet
    {
        bool IsPointClipped(NVector point);
    }

    /// <summary>Summary statistics of a set of values (NaN values are left out).</summary>
    [Serializable]
    public class StatisticsDouble
    {
        public int Count;
        public double Min;
        public double Max;
        public double MaxAbs;
        public double Avg;
        public double Rms;
        public double StdDev;

        public StatisticsDouble() { }

        public StatisticsDouble(IEnumerable<double> values)
        {
            var v = (values ?? Enumerable.Empty<double>()).Where(d => !double.IsNaN(d)).ToList();
            Count = v.Count;
            if (Count == 0)
                return;
            Min = v.Min();
            Max = v.Max();
            MaxAbs = v.MaxAbs();
            Avg = v.Avg();
            Rms = v.RMS();
            StdDev = v.StandardDeviation();
        }

        public override string ToString() => $"Count {Count}, Min {Min}, Max {Max}, Avg {Avg}, RMS {Rms}, StdDev {StdDev}";
    }

    /// <summary>One scanner stripe: its points and the scanner frame they were taken from.</summary>
    [Serializable]
    public class NScanLine
    {
        public List<NPoint> points = new List<NPoint>();
        public List<double> values;
        public NTransform scannerFrame;

        public NScanLine MakeCopy() => new NScanLine
        {
            points = points.ToList(),
            values = values?.ToList(),
            scannerFrame = scannerFrame?.MakeCopy(),
        };
    }

    /// <summary>A cloud of plain points.</summary>
    [Serializable]
    public class NPointCloud
    {
        public List<NPoint> Points = new List<NPoint>();
    }

    /// <summary>
    /// A cloud kept as scan lines (stripes). Point indexes run over all lines in order. Values,
    /// when every line has them, are one per point.
    /// </summary>
    [Serializable]
    public class NScannedPointCloud : IRegionalValues
    {
        public List<NScanLine> Lines = new List<NScanLine>();

        public NScannedPointCloud MakeClone() => new NScannedPointCloud { Lines = Lines.Select(l => l.MakeCopy()).ToList() };

        public void AddScanLine(NScanLine line) => Lines.Add(line);

        /// <summary>Adds the points as one new line (no scanner frame).</summary>
        public void AddPoints(IEnumerable<NPoint> pts) => Lines.Add(new NScanLine { points = pts.ToList() });

        public void Clear() => Lines.Clear();

        /// <summary>Adds copies of the other cloud's lines.</summary>
        public void Append(NScannedPointCloud other)
        {
            if (other != null)
                Lines.AddRange(other.Lines.Select(l => l.MakeCopy()));
        }

        /// <summary>A copy keeping only the points the clipper does not clip (all of them for a null clipper).</summary>
        public NScannedPointCloud GetClippedCloud(IClippingSet clipper)
        {
            var result = new NScannedPointCloud();
            foreach (var line in Lines)
            {
                var keep = new NScanLine { scannerFrame = line.scannerFrame?.MakeCopy(), values = line.values == null ? null : new List<double>() };
                for (int i = 0; i < line.points.Count; i++)
                {
                    if (clipper != null && clipper.IsPointClipped(line.points[i]))
                        continue;
                    keep.points.Add(line.points[i]);
                    if (keep.values != null && i < line.values.Count)
                        keep.values.Add(line.values[i]);
                }
                result.Lines.Add(keep);
            }
            return result;
        }

        /// <summary>Scales points and scanner positions about the origin, in place.</summary>
        public void Scale(double s)
        {
            foreach (var line in Lines)
            {
                line.points = line.points.Select(p => p * s).ToList();
                line.scannerFrame?.ScaleTranslation(s);
            }
        }

        /// <summary>Maps points and scanner frames by t, in place.</summary>
        public void TransformPoints(NTransform t)
        {
            foreach (var line in Lines)
            {
                line.points = line.points.Select(p => t * p).ToList();
                if (line.scannerFrame != null)
                    line.scannerFrame = t * line.scannerFrame;
            }
        }

        public ulong ComputePointCount() => (ulong)Lines.Sum(l => (long)l.points.Count);
        public bool HasData() => Lines.Any(l => l != null && l.points.Count > 0);

        /// <summary>True when there are points and every line holding points has its scanner frame (real stripes, not loose points).</summary>
        public bool HasStripeData() => HasData() && Lines.All(l => l == null || l.points.Count == 0 || l.scannerFrame != null);

        public List<NPoint> GetAllPoints() => Lines.SelectMany(l => l.points).ToList();

        /// <summary>All values in point order, or null when some line has none.</summary>
        public List<double> GetAllValues()
        {
            if (!CanHaveRegionalValues())
                return null;
            return Lines.SelectMany(l => l.values).ToList();
        }

        public List<NPoint> GetPointsByIndex(List<ulong> indices)
        {
            var all = GetAllPoints();
            return indices.Select(i => all[(int)i]).ToList();
        }

        /// <summary>Removes the points at the given overall indexes; returns how many went.</summary>
        public ulong RemovePoints(List<ulong> indicesToRemove)
        {
            var remove = new HashSet<ulong>(indicesToRemove);
            ulong index = 0, removed = 0;
            foreach (var line in Lines)
            {
                var keepPts = new List<NPoint>();
                var keepVals = line.values == null ? null : new List<double>();
                for (int i = 0; i < line.points.Count; i++, index++)
                {
                    if (remove.Contains(index))
                    {
                        removed++;
                        continue;
                    }
                    keepPts.Add(line.points[i]);
                    if (keepVals != null && i < line.values.Count)
                        keepVals.Add(line.values[i]);
                }
                line.points = keepPts;
                line.values = keepVals;
            }
            return removed;
        }

        /// <summary>Removes the points falling in occupied voxels of the mask (points mapped by cloudToMask first).</summary>
        public ulong RemovePoints(NVoxelCloud deletionMask, NTransform cloudToMask = null)
        {
            var indices = new List<ulong>();
            ulong index = 0;
            foreach (var p in Lines.SelectMany(l => l.points))
            {
                if (deletionMask.IsVoxelOccupied(cloudToMask == null ? p : cloudToMask * p))
                    indices.Add(index);
                index++;
            }
            return indices.Count == 0 ? 0 : RemovePoints(indices);
        }

        /// <summary>The mean of the scanner Z axes of the lines that have a frame, or null.</summary>
        public NUnitVector GetAverageScanFrameDirection()
        {
            var dirs = Lines.Where(l => l.scannerFrame != null).Select(l => (NVector)l.scannerFrame.GetZAxis()).ToList();
            var avg = dirs.Avg();
            return avg == null || avg.IsZero() ? null : avg.ToUnitVector();
        }

        public bool CanHaveRegionalValues() => Lines.Count > 0 && Lines.All(l => l.values != null && l.values.Count == l.points.Count);

        /// <summary>The (non-NaN) values of the points within radius of center, or null without values.</summary>
        public List<double> GetRegionalValues(NVector center, double radius)
        {
            if (!CanHaveRegionalValues())
                return null;
            double r2 = radius * radius;
            var result = new List<double>();
            foreach (var line in Lines)
                for (int i = 0; i < line.points.Count; i++)
                    if (!double.IsNaN(line.values[i]) && line.points[i].SquaredDistance(center) <= r2)
                        result.Add(line.values[i]);
            return result;
        }

        public StatisticsDouble ComputeRegionalValueStatistics() => CanHaveRegionalValues() ? new StatisticsDouble(GetAllValues()) : null;
    }

    /// <summary>A fixed set of points indexed (sorted by x) for box queries.</summary>
    public class CloudSpatialQuery
    {
        private readonly List<NPoint> _points;
        private readonly int[] _byX;
        private readonly double[] _xs;

        public CloudSpatialQuery(IList<NPoint> points)
        {
            _points = points.ToList();
            _byX = Enumerable.Range(0, _points.Count).OrderBy(i => _points[i].x).ToArray();
            _xs = _byX.Select(i => _points[i].x).ToArray();
        }

        /// <summary>The points inside the box, with their indexes in the original list (ascending).</summary>
        public List<NPoint> GetPointsInBoundingBox(BoundingBox box, out List<int> indices)
        {
            indices = new List<int>();
            if (box == null || box.IsEmpty() || _xs.Length == 0)
                return new List<NPoint>();
            int lo = Array.BinarySearch(_xs, box.Min.x);
            if (lo < 0)
                lo = ~lo;
            while (lo > 0 && _xs[lo - 1] >= box.Min.x)
                lo--;
            for (int k = lo; k < _xs.Length && _xs[k] <= box.Max.x; k++)
                if (box.IsPointInBox(_points[_byX[k]]))
                    indices.Add(_byX[k]);
            indices.Sort();
            return indices.Select(i => _points[i]).ToList();
        }
    }

    /// <summary>
    /// A voxelized cloud: space is cut into cubes of VoxelSize and each occupied cube keeps the
    /// first point that fell in it. Point indexes follow the order the voxels were filled.
    /// </summary>
    [Serializable]
    public class NVoxelCloud
    {
        public double VoxelSize { get; private set; }

        private List<NPoint> _points = new List<NPoint>();
        private Dictionary<(long, long, long), int> _index = new Dictionary<(long, long, long), int>();

        public NVoxelCloud(double voxelSize)
        {
            if (!(voxelSize > 0))
                throw new ArgumentOutOfRangeException(nameof(voxelSize), "Voxel size must be positive.");
            VoxelSize = voxelSize;
        }

        private (long, long, long) Key(NVector p) =>
            ((long)System.Math.Floor(p.x / VoxelSize), (long)System.Math.Floor(p.y / VoxelSize), (long)System.Math.Floor(p.z / VoxelSize));

        private (long, long, long) Key(NPoint p) =>
            ((long)System.Math.Floor(p.x / VoxelSize), (long)System.Math.Floor(p.y / VoxelSize), (long)System.Math.Floor(p.z / VoxelSize));

        public NVoxelCloud MakeClone() => new NVoxelCloud(VoxelSize)
        {
            _points = _points.ToList(),
            _index = new Dictionary<(long, long, long), int>(_index),
        };

        public void AddPoints(IEnumerable<NPoint> pts)
        {
            foreach (var p in pts)
            {
                var k = Key(p);
                if (!_index.ContainsKey(k))
                {
                    _index[k] = _points.Count;
                    _points.Add(p);
                }
            }
        }

        /// <summary>As AddPoints, with the voxel keys computed in parallel.</summary>
        public void AddPointsParallel(IList<NPoint> pts)
        {
            var keys = pts.AsParallel().AsOrdered().Select(Key).ToList();
            for (int i = 0; i < keys.Count; i++)
            {
                if (!_index.ContainsKey(keys[i]))
                {
                    _index[keys[i]] = _points.Count;
                    _points.Add(pts[i]);
                }
            }
        }

        /// <summary>Merges another cloud's points (voxelized again at this size).</summary>
        public void AddPoints(NVoxelCloud source) => AddPoints(source._points);

        public void Clear()
        {
            _points.Clear();
            _index.Clear();
        }

        public bool IsVoxelOccupied(NVector p) => _index.ContainsKey(Key(p));

        public ulong GetVoxelCount() => (ulong)_points.Count;
        public bool HasVoxels() => _points.Count > 0;
        public List<NPoint> GetVoxelPoints() => _points.ToList();
        public List<NPoint> GetPointsByIndex(List<ulong> indices) => indices.Select(i => _points[(int)i]).ToList();

        public List<NPoint> GetPointsInBoundingBox(BoundingBox box) => _points.Where(p => box.IsPointInBox(p)).ToList();

        private ulong KeepOnly(Func<int, bool> keep)
        {
            var old = _points;
            _points = new List<NPoint>();
            _index = new Dictionary<(long, long, long), int>();
            AddPoints(old.Where((p, i) => keep(i)));
            return (ulong)(old.Count - _points.Count);
        }

        public ulong RemovePoints(List<ulong> indicesToRemove)
        {
            var remove = new HashSet<ulong>(indicesToRemove);
            return KeepOnly(i => !remove.Contains((ulong)i));
        }

        /// <summary>Removes the points falling in occupied voxels of the mask (points mapped by cloudToMask first).</summary>
        public ulong RemovePoints(NVoxelCloud deletionMask, NTransform cloudToMask = null)
        {
            var pts = _points;
            return KeepOnly(i => !deletionMask.IsVoxelOccupied(cloudToMask == null ? pts[i] : cloudToMask * pts[i]));
        }
    }
}
