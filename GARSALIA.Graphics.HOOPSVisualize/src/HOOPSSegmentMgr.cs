/*
 * Caches HOOPS segment keys in three groups. Ordinary segments are subsegments of the provider's
 * model key, keyed by an entity's tag string or by an override. Style segments are separate root
 * segments, keyed by a caller ID. The hidden segment is a single root segment created on first
 * use. Each group has its own lock: the `_segments` dictionary, the `_styleSegments` dictionary,
 * and the manager instance for the hidden segment. DeleteSegment matches cache entries by instance
 * ID rather than by reference, so every entry for the same database segment is dropped before the
 * segment is deleted. GetSinglePointShell uses GetSegment and then reuses or inserts a shell in
 * that segment.
 */
using HPS;
using GARSALIA.Graphics;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    class HOOPSSegmentMgr
    {
        static private ILogIt logger = LogItFactory.Instance.GetLogger(nameof(HOOPSSegmentMgr));

        private readonly HOOPSGraphicsProvider _graphicsProvider;
        /// <summary>
        /// Tag string mapped to its subsegment; callers lock the dictionary object itself while
        /// reading or changing it.
        /// </summary>
        private readonly Dictionary<string, SegmentKey> _segments;

        /// <summary>
        /// Null until the first GetHiddenSegment call; after that it is read and set under
        /// lock(this).
        /// </summary>
        private SegmentKey _hiddenSegment = null;

        /// <summary>
        /// Adds the ordinary and style segment counts, plus one if the hidden segment exists; for
        /// example, 3 tagged, 2 style and a hidden segment give 6.
        /// </summary>
        public int SegmentCount { get => (_segments?.Count ?? 0) + (_hiddenSegment != null ? 1 : 0) + (_styleSegments?.Count ?? 0); }
        private readonly Dictionary<string, SegmentKey> _styleSegments;
        public HOOPSSegmentMgr(HOOPSGraphicsProvider graphicsProvider)
        {
            _graphicsProvider = graphicsProvider;
            _segments = new Dictionary<String, SegmentKey>();
            _styleSegments = new Dictionary<string, SegmentKey>();
        }

        /// <summary>
        /// Ordinary segments are only removed from the map, while the hidden and style root
        /// segments are deleted and disposed; each lock is taken and released in turn, never
        /// nested.
        /// </summary>
        public void Clear()
        {
            lock (_segments)
            {
                _segments.Clear();
            }
            lock (this)
            {
                if (_hiddenSegment != null) { _hiddenSegment.CheckHPSObject().DeleteSafe(); _hiddenSegment?.Dispose(); _hiddenSegment = null; }
            }
            lock (_styleSegments)
            {
                foreach (SegmentKey segment in _styleSegments.Values)
                { segment.CheckHPSObject().DeleteSafe(); segment?.Dispose(); }
                _styleSegments.Clear();
            }
        }

        /// <summary>
        /// Logs geometry, subsegment and include counts found anywhere below each ordinary segment
        /// and the hidden segment; style segments are not listed.
        /// </summary>
        public void Dump()
        {
            lock (_segments)
            {
                List<SegmentKey> allSegments = new();
                allSegments.AddRange(_segments.Values);
                if (_hiddenSegment != null) { allSegments.Add(_hiddenSegment.CheckHPSObject()); }

                logger.Debug("<GFX> seg mgr, Dump");
                foreach (SegmentKey segKey in allSegments)
                {
                    segKey.CheckHPSObject().Find(Search.Type.Geometry, Search.Space.Lower, out SearchResults items);
                    ulong cnt = items.GetCount();
                    segKey.Find(Search.Type.Segment, Search.Space.Lower, out SearchResults structureItems);
                    ulong structure = structureItems.GetCount();
                    segKey.Find(Search.Type.Include, Search.Space.Lower, out SearchResults includeItems);
                    ulong include = includeItems.GetCount();
                    logger.Debug("<GFX> seg mgr, Dump, " + segKey.Name() + ", geom=" + cnt.ToString() + ", child=" + structure.ToString() + ", include=" + include.ToString() + ", segID=" + segKey.GetInstanceIDSafe().ToString());
                }
            }
        }

        public void DeleteSegment(SegmentKey seg)
        {
            IntPtr segID = seg.CheckHPSObject().GetInstanceIDSafe();
            // A zero instance ID returns early, leaving the caches and the segment untouched.
            if (segID == IntPtr.Zero) { return; }
            lock (_segments)
            {
                // Matching keys are collected first because removing from a Dictionary while
                // enumerating it throws InvalidOperationException.
                List<string> removeIDs = new List<string>();
                foreach (KeyValuePair<string, SegmentKey> kvp in _segments)
                {
                    if (kvp.Value.CheckHPSObject().GetInstanceIDSafe() == segID)
                    { removeIDs.Add(kvp.Key); }
                }
                foreach (string removeID in removeIDs)
                { _segments.Remove(removeID); }

                if (_hiddenSegment != null)
                {
                    if (seg.GetInstanceIDSafe() == _hiddenSegment.CheckHPSObject().GetInstanceIDSafe())
                    { _hiddenSegment = null; }
                }
            }
            // Deletion and disposal run after the lock is released.
            seg.DeleteSafe();
            seg?.Dispose();
        }

        /// <summary>
        /// Deletes the segment as DeleteSegment does once nothing (geometry, subsegment or include)
        /// is left in it; a null or deleted segment is left alone.
        /// </summary>
        public void DeleteSegmentIfEmpty(SegmentKey seg)
        {
            if (seg == null || seg.Type() == HPS.Type.None) { return; }
            // SegmentOnly searches just this segment's own contents, unlike the Lower searches
            // used by Dump.
            if (seg.Find(Search.Type.Everything, Search.Space.SegmentOnly, out SearchResults contents) == 0)
            { DeleteSegment(seg); }
        }

        /// <summary>
        /// The name is set only when the segment is created; later calls return the same key.
        /// </summary>
        public void GetHiddenSegment(out SegmentKey seg)
        {
            lock (this)
            {
                if (_hiddenSegment == null)
                {
                    _hiddenSegment = Database.CreateRootSegment().CheckHPSObject();
                    _hiddenSegment.SetName("SM: <hidden items>");
                }
            }
            seg = _hiddenSegment;
        }

        public void GetSegment(HOOPSGraphicsEntity g, out SegmentKey seg)
        { GetSegment(g, null, out seg); }
        /// <summary>
        /// A non-null override replaces the entity's tags, even if it is empty. A new segment is
        /// created, cached and passed to InitNewSegment while the lock is held, so a concurrent
        /// caller with the same tags waits until initialization finishes.
        /// </summary>
        public void GetSegment(HOOPSGraphicsEntity g, string segTagsOverride, out SegmentKey seg)
        {
            seg = null;
            string segTags = g.GetSegmentGroupTags();
            if (segTagsOverride != null) { segTags = segTagsOverride; }
            lock (_segments)
            {
                if (!_segments.TryGetValue(segTags, out seg))
                {
                    // The tag string gets an "SM: " prefix, so tags "walls" give the subsegment
                    // "SM: walls".
                    seg = _graphicsProvider.ModelKey.Subsegment("SM: " + segTags).CheckHPSObject();
                    _segments.Add(segTags, seg);
                    g.InitNewSegment(seg);
                }
                else
                {
                    seg.CheckHPSObject();
                }
            }
        }

        /// <summary>
        /// Style segments are root segments outside the model key and get no entity initialization.
        /// </summary>
        public void GetStyleSegment(string segID, out SegmentKey seg)
        {
            seg = null;
            lock (_styleSegments)
            {
                if (!_styleSegments.TryGetValue(segID, out seg))
                {
                    seg = Database.CreateRootSegment().CheckHPSObject();
                    _styleSegments.Add(segID, seg);
                }
                else
                {
                    seg.CheckHPSObject();
                }
            }
        }


        /// <summary>
        /// Takes the first shell below the tag segment that has fewer than 5000 points; the loop
        /// stops as soon as one is found. If no shell qualifies, an empty shell with no points or
        /// faces is inserted. The search and insert are done while locking the segment key object.
        /// </summary>
        public void GetSinglePointShell(HOOPSGraphicsEntity g, string? segTagsOverride, out SegmentKey seg, out ShellKey shell)
        {
            seg = null;
            shell = null;
            GetSegment(g, segTagsOverride, out seg);

            lock (seg)
            {
                seg.Find(Search.Type.Shell, Search.Space.Lower, out SearchResults shellRes);
                SearchResultsIterator shellIter = shellRes.GetIterator();
                while (shellIter.IsValid() && shell == null)
                {
                    ShellKey testShell = new ShellKey(shellIter.GetItem()).CheckHPSObject();
                    if (testShell.GetPointCount() < 5000)
                    { shell = testShell; }
                    shellIter.Next();
                }

                // if we couldn't find a "single-point shells" then make a new one
                if (shell == null)
                {
                    Point[] pts = new Point[0];
                    int[] faces = new int[0];
                    shell = seg.InsertShell(pts, faces).CheckHPSObject();
                }
            }

        }

    }
}
