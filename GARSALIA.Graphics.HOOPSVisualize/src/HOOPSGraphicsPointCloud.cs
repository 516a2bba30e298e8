/*
 * Collects point batches and pushes them into shells in the cloud's segment, each shell capped at
 * 50,000 points. Add queues points and widens local extents. PushToScene applies segment
 * attributes, appends the queued points to the shells in order and then empties the queue, so a
 * point's global index is its running order across _keys. Colors given before any shell exists
 * wait in _colors until the next push. Bounding uses the stored extents mapped by Frame, and
 * InnerRemove deletes the shells and drops _keys, which the next push recreates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HPS;
using GARSALIA.Core;
using GARSALIA.CAD;
using GARSALIA.Graphics;
using GARSALIA.Logging;
using GARSALIA.Geometry;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    internal class HOOPSGraphicsPointCloud : HOOPSGraphicsContainer, IGraphicsPointCloud
    {
        #region point marker geometry
        /// <summary>
        /// UpdateSegmentAttributes selects the marker symbol by these glyph names; each name is
        /// paired with a default glyph shape, and BigDot shares Dot's SolidCircle.
        /// </summary>
        public const string PointCloudGlyphNameDot = "MyPointCloudGlyphDot";
        public const Glyph.Default PointCloudMarkerDefaultGlyphDot = Glyph.Default.SolidCircle;

        public const string PointCloudGlyphNameBigDot = "MyPointCloudGlyphBigDot";
        public const Glyph.Default PointCloudMarkerDefaultGlyphBigDot = Glyph.Default.SolidCircle;

        public const string PointCloudGlyphNamePlus = "MyPointCloudGlyphPlus";
        public const Glyph.Default PointCloudMarkerDefaultGlyphPlus = Glyph.Default.Plus;

        public const string PointCloudGlyphNameBox = "MyPointCloudGlyphBox";
        public const Glyph.Default PointCloudMarkerDefaultGlyphBox = Glyph.Default.SolidBox;

        #endregion

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSGraphicsPointCloud");

        /// <summary>
        /// Points queued by Add and not yet inserted into a shell; PushToScene empties it after
        /// inserting them.
        /// </summary>
        private List<NPoint> _points;
        /// <summary>
        /// Per-point colors held until shells exist; the next push that inserts points applies them
        /// and clears this list.
        /// </summary>
        private List<System.Drawing.Color> _colors;
        /// <summary>
        /// Local-space minimum corner of every point added since the last Clear; pushes do not
        /// reset it. It stays null until the first point arrives.
        /// </summary>
        private NVector _minExtent;
        private NVector _maxExtent;
        /// <summary>
        /// Shells in insertion order; a point's global index is its index within its shell plus the
        /// point counts of all earlier shells.
        /// </summary>
        private List<ShellKey> _keys;

        public CloudPointMarkerType PointMarker { get; set; }
        public double PointSize { get; set; }
        public CloudPointSizeUnits PointSizeUnits { get; set; }
        public IList<GARSALIA.Geometry.Plane> ClippingPlanes { get; set; }
        public CloudPerformanceMode PerfMode { get; set; }

        /// <summary>
        /// clear point data
        /// NOTE: a hard cleanup will be done
        /// </summary>
        public void Clear()
        {
            // Queued points, queued colors and extents are reset before the shells are deleted, so
            // later Add calls start from an empty cloud and an empty bounding box.
            _points.Clear();
            _colors.Clear();
            _minExtent = null;
            _maxExtent = null;

            InnerRemove(true);
        }

        /// <summary>
        /// Queues points for the next push and widens the local extents, including for a batch of
        /// one point.
        /// </summary>
        public void Add(IList<NPoint> pts)
        {
            _points.AddRange(pts);

            if (pts.Count > 0)
            {
                // The very first point seeds both corners directly instead of being compared with
                // freshly built vectors; after that each coordinate only widens. Example: a first
                // batch (2,5,1),(-1,7,3) gives min (-1,5,1) and max (2,7,3); a later batch (0,9,0)
                // moves only max y to 9 and min z to 0.
                bool firstBatch = _minExtent == null || _maxExtent == null;

                for (int i = 0; i < pts.Count; i++)
                {
                    if (_minExtent == null) { _minExtent = new NVector(); }
                    if (_maxExtent == null) { _maxExtent = new NVector(); }

                    NPoint pp = pts[i];
                    bool init = firstBatch && i == 0;
                    if (init || pp.x < _minExtent.x) { _minExtent.x = pp.x; }
                    if (init || pp.y < _minExtent.y) { _minExtent.y = pp.y; }
                    if (init || pp.z < _minExtent.z) { _minExtent.z = pp.z; }

                    if (init || pp.x > _maxExtent.x) { _maxExtent.x = pp.x; }
                    if (init || pp.y > _maxExtent.y) { _maxExtent.y = pp.y; }
                    if (init || pp.z > _maxExtent.z) { _maxExtent.z = pp.z; }
                }
            }
        }

        public override BoundingKit ComputeBoundingKit()
        {
            // Without extents or a frame, the container's own bounding is returned unchanged.
            if(_minExtent == null || _maxExtent == null || this.Frame == null)
            {
                return base.ComputeBoundingKit();
            }

            if (this.SegKey == null) { return new BoundingKit().Validate("(container) null SegKey"); }

            bool wasVisible = this.Visible;

            // A hidden cloud is made visible and updated for the duration of the computation, then
            // hidden and updated again, so Visible ends as it started.
            if (!wasVisible)
            {
                Visible = true;
                this.InnerUpdate();
            }
            
            // A transformed min corner can end up above the transformed max corner under rotation
            // or mirroring, so the cuboid is rebuilt per axis from all eight transformed corners.
            var box = new BoundingBox(_minExtent, _maxExtent).Map(this.Frame);

            HPS.BoundingKit bk = new BoundingKit();
            // The kit holds only a cuboid volume, built from the mapped box's per-axis minimum and
            // maximum.
            bk.SetVolume(new SimpleCuboid(box.Min.GetHPSPoint(), box.Max.GetHPSPoint()));

            if (!wasVisible)
            {
                Visible = false;
                this.InnerUpdate();
            }

            return bk.Validate("(container) bounding for cloud");

        }

        /// <summary>
        /// Assigns colors in order to points by global index, walking the shells one after another.
        /// Example: with shells of 50,000 and 20,000 points and 60,000 colors, the first pass
        /// colors all of shell 0 and the second colors points 0–9,999 of shell 1, while the rest of
        /// shell 1 keeps its colors. Colors past the total point count are dropped once the last
        /// shell is full.
        /// </summary>
        public void SetPointColors(IList<System.Drawing.Color> colors)
        {
            // A null or empty list changes nothing, including any colors already waiting.
            if ((colors?.Count ?? 0) <= 0) { return; }

            // With no shells yet, the list replaces the waiting colors, which PushToScene applies
            // once points are inserted.
            if ((_keys?.Count ?? 0) <= 0)
            {
                _colors.Clear();
                _colors.AddRange(colors);

                return;
            }

            int curShellIdx = 0;
            ulong vertInCurShell = 0;
            int colorIdx = 0;

            do
            {
                ShellKey sk = _keys[curShellIdx].CheckHPSObject();
                ulong vertCntShell = sk.GetPointCount();
                ulong vertLeftShell = vertCntShell - vertInCurShell;

                // done is the smaller of what remains in this shell and what remains in the list,
                // so one pass never writes past either.
                ulong colorsLeft = (ulong)(colors.Count - colorIdx);
                ulong done = System.Math.Min(vertLeftShell, colorsLeft);

                RGBColor[] cols = colors.Skip(colorIdx).Take((int)done).Select(c => c.GetHPSColorRGB()).ToArray();

                sk.SetVertexRGBColorsByRange(vertInCurShell, cols);

                vertInCurShell += done;

                if (vertInCurShell >= vertCntShell)
                {
                    vertInCurShell = 0;

                    ++curShellIdx;

                    if (curShellIdx >= _keys.Count) { break; }
                }

                colorIdx += (int)done;
            } while (colorIdx < colors.Count);

            // Once applied, no colors stay pending. When PushToScene passes _colors itself, each
            // slice has already been copied into an array, so clearing here is harmless.
            _colors.Clear();

            return;
        }

        /// <summary>
        /// Paints one color on the points at the given global indices. The indices are sorted and
        /// then consumed shell by shell by subtracting each shell's base index; with 50,000-point
        /// shells, index 50,003 becomes local index 3 of the second shell. Indices at or past the
        /// total point count are never reached, and nothing happens before any shell exists.
        /// </summary>
        public void SetPointColors(IList<ulong> pointIndices, System.Drawing.Color color)
        {
            if ((pointIndices?.Count ?? 0) <= 0) { return; }

            if ((_keys?.Count ?? 0) <= 0)
            {
                return;
            }

            RGBColor clrRGB = color.GetHPSColorRGB();

            List<ulong> colorIndices = new List<ulong>();
            colorIndices.AddRange(pointIndices);
            // Sorting lets a single forward pass match indices to shells; a duplicate index is
            // simply passed twice.
            colorIndices.Sort();

            int curColorIdx = 0;
            ulong ptGlobalIdx = 0;

            for (int curShellIdx = 0; curShellIdx < _keys.Count && curColorIdx < colorIndices.Count; curShellIdx++)
            {
                ShellKey sk = _keys[curShellIdx].CheckHPSObject();
                ulong pointsCnt = sk.GetPointCount();

                List<ulong> ptsToColor = new List<ulong>();

                // The loop stops at the first index beyond this shell and leaves it for a later
                // shell.
                for (; curColorIdx < colorIndices.Count && colorIndices[curColorIdx] >= ptGlobalIdx && colorIndices[curColorIdx] < ptGlobalIdx + pointsCnt; curColorIdx++ )
                {
                    ulong ptIdx = colorIndices[curColorIdx] - ptGlobalIdx;
                    ptsToColor.Add(ptIdx);
                }

                if (ptsToColor.Count > 0)
                {
                    sk.SetVertexRGBColorsByList(ptsToColor.ToArray(), clrRGB);
                }

                ptGlobalIdx += pointsCnt;
            }

            return;
        }

        /// <summary>
        /// Strips per-vertex colors from every shell; colors still waiting in _colors are not
        /// touched.
        /// </summary>
        public void RemovePointColors()
        {
            if ((_keys?.Count ?? 0) <= 0) { return; }

            for (int i = 0; i < _keys.Count; i++)
            {
                ShellKey sk = _keys[i].CheckHPSObject();
                sk.UnsetVertexColors();
            }
        }

        /// <summary>
        /// Gets the global index of the shell's first point by summing the point counts of the
        /// shells before it, matched by instance ID. Example: with shells of 50,000, 50,000 and 7
        /// points, the third shell's base is 100,000. A shell not in the list yields the total
        /// point count, and a null list yields 0.
        /// </summary>
        public ulong GetShellBaseIndex(ShellKey shellKey)
        {
            ulong idx = 0;

            if(_keys == null) { return idx; }

            foreach (ShellKey k in _keys)
            {
                if (k.CheckHPSObject().GetInstanceIDSafe() == shellKey.GetInstanceIDSafe()) { break; }

                idx += k.GetPointCount();
            }

            return idx;
        }

        /// <summary>
        /// Counts only points already inserted into shells; queued points are reported by
        /// GetPendingPointCount.
        /// </summary>
        public ulong GetPointCount()
        {
            ulong ptCount = 0;

            if (_keys == null) { return ptCount; }

            foreach (ShellKey k in _keys)
            {
                ptCount += k.CheckHPSObject().GetPointCount();
            }

            return ptCount;
        }

        public int GetPendingPointCount()
        {
            return _points?.Count ?? 0;
        }

        /// <summary>
        /// Returns the eight corners of the cuboid from ComputeBoundingKit, in scene space, rather
        /// than the cloud's actual points.
        /// </summary>
        public override List<NVector> GetEntityVertices()
        {
            List<NVector> pts = new List<NVector>();

            ComputeBoundingKit().Validate("(cloud) GetEntityVertices").ShowVolume(out SimpleSphere _, out SimpleCuboid cub);

            var corners = new HPS.Point[8];

            cub.Generate_Cuboid_Points(corners);

            return corners.Select(pt => pt.GetNVector()).ToList();
        }

        /// <summary>
        /// Defaults are dot markers of size 1 pixel, static performance mode, no clipping planes,
        /// and empty queues and shell list.
        /// </summary>
        public HOOPSGraphicsPointCloud(HOOPSGraphicsProvider graphicsProvider) : base(graphicsProvider)
        {
            this.PointMarker = CloudPointMarkerType.Dot;
            this.PointSize = 1.0;
            this.PointSizeUnits = CloudPointSizeUnits.Pixels;
            this.PerfMode = CloudPerformanceMode.Static;

            this.ClippingPlanes = new List<GARSALIA.Geometry.Plane>();
            _points = new List<NPoint>();
            _colors = new List<System.Drawing.Color>();
            _keys = new List<ShellKey>();

            this.PointMarker = CloudPointMarkerType.Dot;
        }

        public override string GetSegmentGroupTags()
        {
            // The tags hold only the serial number, not the base tags, so clouds with different
            // serial numbers never share tags.
            return "Point Cloud " + this.SerialNum.ToString();
        }

        /// <summary>
        /// update segment visibility, attributes etc
        /// </summary>
        protected override void UpdateSegmentAttributes()
        {
            // Without a segment there is nothing to style; PushToScene assigns SegKey before
            // calling this.
            if (this.SegKey == null) { return; }

            this.SegKey.CheckHPSObject();

            SegmentKey seg = this.SegKey;

            // Visibility, marker, material and cutting attributes are unset first, so settings
            // from an earlier call, such as a removed clipping plane or partial transparency, do
            // not linger.
            seg.GetVisibilityControl()
                .UnsetEverything();

            seg.GetMarkerAttributeControl()
                .UnsetEverything();

            seg.GetMaterialMappingControl()
                .UnsetEverything();

            seg.GetCuttingSectionAttributeControl()
                .UnsetEverything();

            // Deleting the segment's existing cutting sections stops repeated calls from stacking
            // copies of the same clipping planes.
            seg.Flush(Search.Type.CuttingSection, Search.Space.SegmentOnly);

            // Base attributes are applied first, so the vertex visibility, marker and colors set
            // below are applied after them.
            base.UpdateSegmentAttributes();

            seg.GetVisibilityControl()
                .SetVertices(true);

            Marker.SizeUnits hpsPointUnits;

            // Every size unit other than Pixels is treated as a world-space size.
            switch (this.PointSizeUnits)
            {
                case CloudPointSizeUnits.Pixels:
                    hpsPointUnits = Marker.SizeUnits.Pixels;
                    break;
                default: //metric
                    hpsPointUnits = Marker.SizeUnits.WorldSpace;
                    break;
            }

            double ptSize = this.PointSize;

            string pointGlyphName;

            // An unrecognised marker type falls back to the dot glyph.
            switch (this.PointMarker)
            {
                case CloudPointMarkerType.Dot:
                default:
                    pointGlyphName = PointCloudGlyphNameDot;
                    break;
                case CloudPointMarkerType.BigDot:
                    pointGlyphName = PointCloudGlyphNameBigDot;
                    break;
                case CloudPointMarkerType.Plus:
                    pointGlyphName = PointCloudGlyphNamePlus;
                    break;
                case CloudPointMarkerType.Box:
                    pointGlyphName = PointCloudGlyphNameBox;
                    break;
            }

            seg.GetMarkerAttributeControl().SetSize((float)ptSize, hpsPointUnits).SetSymbol(pointGlyphName);

            var color = this.DisplayColor.GetHPSColorRGBA();

            seg.GetMaterialMappingControl().SetVertexColor(color);

            // Partial transparency adds vertex alpha and a z-sort transparency algorithm with
            // depth writing; an opaque color sets only the vertex color above.
            if (color.alpha < 1f)
            {
                seg.GetMaterialMappingControl().SetVertexAlpha(color.alpha);

                seg.GetTransparencyControl().SetAlgorithm(Transparency.Algorithm.ZSortFastest).SetDepthWriting(true);

                seg.GetMaterialMappingControl().SetVertexColor(color).SetEdgeColor(color).SetLineColor(color);
            }

            // Cutting sections inserted below use the local cutting level.
            seg.GetCuttingSectionAttributeControl().SetCuttingLevel(CuttingSection.CuttingLevel.Local);

            // Each clipping plane becomes its own cutting section. The plane's axis is reversed
            // before it is used as the HPS normal.
            if (this.ClippingPlanes != null)
            {
                foreach (var pln in this.ClippingPlanes)
                {
                    var pt = pln.GetOrigin().GetHPSPoint();
                    var norm = pln.GetAxis();
                    norm.Reverse();
                    var vec = norm.GetHPSVector();

                    var hpsPln = new HPS.Plane[1] { new HPS.Plane(pt, vec) };

                    var cuttingKit = new CuttingSectionKit();
                    cuttingKit.SetPlanes(hpsPln);

                    seg.InsertCuttingSection(cuttingKit);
                }
            }

            //------------------------------------------------------------
            //enable EDL - eye dome lighting
            //------------------------------------------------------------
            seg.GetVisualEffectsControl().SetEyeDomeLightingEnabled(true);

            //------------------------------------------------------------
            //performance
            //------------------------------------------------------------
            switch (this.PerfMode)
            {
                // Dynamic mode uses geometry-level display lists; Static and any other value use
                // segment-level display lists.
                case CloudPerformanceMode.Dynamic:
                    seg.GetPerformanceControl().SetDisplayLists(Performance.DisplayLists.Geometry);
                    break;

                case CloudPerformanceMode.Static:
                default:
                    seg.GetPerformanceControl().SetDisplayLists(Performance.DisplayLists.Segment);
                    break;
            }
        }

        protected override void PushToScene()
        {
            // The segment and its attributes are refreshed on every push, even when no points are
            // queued; in that case queued colors keep waiting.
            _graphicsProvider.SegMgr.GetSegment(this, out var seg);
            this.SegKey = seg;
            this.UpdateSegmentAttributes();

            if (_points.Count() == 0) { return; }

            // InnerRemove leaves _keys null, so the list is recreated here.
            if (_keys == null)
            {
                _keys = new List<ShellKey>();
            }

            ulong ptIdx = 0;

            ulong ptCntLeft = (ulong)_points.Count();

            // Points go into the first shell holding fewer than 50,000; when none has room, an
            // empty shell is inserted and registered in LivePoints under its instance ID. Example:
            // 120,000 queued points with no shells fill three shells with 50,000, 50,000 and
            // 20,000; a later push of 40,000 puts 30,000 into the third and 10,000 into a new
            // fourth.
            while (ptCntLeft > 0)
            {
                ShellKey sk = null;

                foreach (var kv in _keys)
                {
                    var sk1 = kv.CheckHPSObject();
                    if (sk1.GetPointCount() < 50000)
                    {
                        sk = sk1;
                        break;
                    }
                }

                if (sk == null)
                {
                    HPS.Point[] pta = new HPS.Point[0];
                    int[] ia = new int[0];
                    sk = SegKey.InsertShell(pta, ia).CheckHPSObject();

                    var key = sk.GetInstanceIDSafe();
                    if (key != IntPtr.Zero)
                    {
                        _keys.Add(sk);

                        // LivePoints is provider-wide state, so it is changed only under its lock,
                        // here and in InnerRemove.
                        lock (_graphicsProvider.LivePoints)
                        {
                            _graphicsProvider.LivePoints.Add(key, this);
                        }
                    }
                }

                if (sk == null) { break; }

                ulong spaceLeft = 50000 - sk.GetPointCount();

                ulong ptCntThisChunk = System.Math.Min(ptCntLeft, spaceLeft);

                HPS.Point[] ptaThisChunk = new HPS.Point[ptCntThisChunk];

                for (ulong ptThisChunk = 0; ptThisChunk < ptCntThisChunk; ptThisChunk++)
                {
                    ptaThisChunk[ptThisChunk] = _points[(int)ptIdx++].GetHPSPoint();
                }

                // Inserting at the shell's current count appends, so global indices of earlier
                // points stay the same.
                sk.EditPointsByInsertion(sk.GetPointCount(), ptaThisChunk);

                ptCntLeft -= ptCntThisChunk;
            }

            // Colors given before shells existed are applied now that the points are in place.
            if ((_colors?.Count ?? 0) > 0)
            {
                this.SetPointColors(_colors);
            }

            // Emptying the queue stops the next push from inserting the same points again.
            _points.Clear();
        }

        /// <summary>
        /// With cleanup, each existing shell is unregistered from LivePoints and deleted. In either
        /// case _keys is cleared and set to null, so the cloud tracks no shells until the next
        /// push.
        /// </summary>
        internal override void InnerRemove(bool doCleanup)
        {
            //cleanup HPS stuff
            if (this._keys != null)
            {
                if (doCleanup)
                {
                    foreach (ShellKey sk in this._keys)
                    {
                        if (sk != null && sk.Type() != HPS.Type.None)
                        {
                            lock (_graphicsProvider.LivePoints)
                            {
                                var key = sk.GetInstanceIDSafe();
                                if (key == IntPtr.Zero) { continue; }
                                _graphicsProvider.LivePoints.Remove(key);
                            }

                            sk.CheckHPSObject().DeleteSafe();
                            sk?.Dispose();
                        }
                    }
                }

                this._keys.Clear();
                this._keys = null;
            }

            base.InnerRemove(doCleanup);
        }
    }
}
