/*
 * Draws an open polyline through Points, each point mapped by Frame into world coordinates and
 * inserted as one HPS line into this entity's segment. Validation needs at least two points, and
 * the farthest pair of points, measured in local coordinates, must be more than 1e-14 apart. On
 * failure it logs a warning and removes the scene geometry. Each push deletes the previous line
 * key before inserting a new one.
 */
using HPS;
using GARSALIA.Core;
using GARSALIA.Logging;
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// Graphics polyline entity
    /// </summary>
    internal class HOOPSGraphicsPolyLine : HOOPSGraphicsWireGeometry, IGraphicsPolyLine
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSGraphicsPolyLine");

        /// <summary>
        /// List of Points that create the polyline
        /// </summary>
        public IList<NVector> Points { get; set; }

        /// <summary>
        /// Get entity specific vertices
        /// </summary>
        /// <returns></returns>
        public override List<NVector> GetEntityVertices()
        {
            var vertices = base.GetEntityVertices();

            // A null or empty Points list adds no vertices.
            if (Points?.Any() == true)
                vertices.AddRange(Points.Select(pt => Frame * pt));

            return vertices;
        }

        public override bool IsGeometryValid(out string msg)
        {
            if (!base.IsGeometryValid(out msg))
                return false;

            if (!Points.HasElements())
            {
                msg = $"no points";
                return false;
            }

            if (Points.Count < 2)
            {
                msg = $"insufficient # points";
                return false;
            }

            // Rejects point sets with no spread: if every point is identical, the farthest pair is
            // 0 apart and the "insufficient point spread" message is returned.
            if (!NVectorListExtensions.FindFarthestPoints(Points, 2, out List<NVector> farthestPair))
            {
                msg = $"farthest points check failed";
                return false;
            }

            if (!farthestPair.HasElements())
            {
                msg = $"farthest points check result is empty";
                return false;
            }

            if (farthestPair.Count < 2)
            {
                msg = $"insufficient farthest points result";
                return false;
            }

            if ((farthestPair[1] - farthestPair[0]).Length() <= 1e-14)
            {
                msg = $"insufficient point spread";
                return false;
            }

            return true;
        }

        public HOOPSGraphicsPolyLine(HOOPSGraphicsProvider graphicsProvider)
            : base(graphicsProvider)
        {
        }

        protected override void PushToScene()
        {
            ValidateGeomKey();

            if (!IsGeometryValid(out string msg))
            {
                logger.Warn($"geom validation failed: {msg}");
                InnerRemove(true);
                return;
            }

            // Any line from an earlier push is removed before the new one is inserted.
            var geom = GeomKey as LineKey;

            if (geom != null)
            {
                InnerRemove(true);
                geom = null;
                GeomKey = null;
            }

            // An empty Points list returns here after the old line has been removed, leaving no
            // geometry.
            if (!Points?.Any() == true)
                return;


            _graphicsProvider.SegMgr.GetSegment(this, out SegmentKey seg);

            // Points are stored in local coordinates and are only mapped through Frame here.
            var pts = Points.Select(pt => (Frame * pt).GetHPSPoint()).ToArray();
            geom = seg.InsertLine(pts);
   
            GeomKey = geom;

            // The line is added to the live keys only when its key validates.
            if(ValidateGeomKey())
                AddLiveKey(geom);
        }
    }
}
