/*
 * Draws a plane as one filled polygon in the object's segment, rebuilt from scratch on every push.
 * PushToScene first checks validity and deletes any earlier polygon. It then takes the corners
 * either from at least three BoundingPoints or, failing that, from a square centred on the frame
 * origin. In both cases the corners are mapped through Frame before insertion, and the new key is
 * registered as live only when it validates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HPS;
using GARSALIA.Core;
using GARSALIA.CAD;
using GARSALIA.Graphics;
using GARSALIA.Logging;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// graphical representation of a plane
    /// A plane is drawn either from its bounding points or as a square of the given size
    /// </summary>
    internal class HOOPSGraphicsPlane : HOOPSGraphicsWireGeometry, IGraphicsPlane
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSGraphicsPlane");

        public List<NVector> BoundingPoints { get; set; }

        public double Size { get; set; }

        /// <summary>
        /// Adds no checks of its own; the result is exactly the base wire-geometry validation, and
        /// msg is whatever the base set.
        /// </summary>
        public override bool IsGeometryValid(out string msg)
        {
            if (!base.IsGeometryValid(out msg)) { return false; }

            return true;
        }

        public HOOPSGraphicsPlane(HOOPSGraphicsProvider graphicsProvider) : base(graphicsProvider)
        {
            this.BoundingPoints = new List<NVector>();
        }

        /// <summary>
        /// get segment group tags
        /// </summary>
        public override string GetSegmentGroupTags()
        {
            // The plane's tags are the base tags with ",Planes" appended.
            return base.GetSegmentGroupTags() + ",Planes";
        }

        protected override void PushToScene()
        {
            this.ValidateGeomKey();

            // An invalid plane has its old geometry removed rather than left on screen, and no
            // polygon is inserted.
            if (!this.IsGeometryValid(out var msg)) { logger.Warn("geom validation failed: " + msg); this.InnerRemove(true); return; }

            // A previous push leaves a PolygonKey in GeomKey; it is deleted and cleared below, so
            // each push ends with exactly one fresh polygon.
            PolygonKey pk = this.GeomKey as PolygonKey;

            //will force rebuild
            if (pk != null) { this.InnerRemove(true); pk = null; this.GeomKey = null; }

            _graphicsProvider.SegMgr.GetSegment(this, out var seg);

            Point[] pta = null;

            // Fewer than three points cannot form a polygon, so a null list or a shorter one falls
            // through to the default square.
            if (this.BoundingPoints != null && this.BoundingPoints.Count() >= 3)
            {
                pta = new Point[this.BoundingPoints.Count()];

                for (int i = 0; i < this.BoundingPoints.Count(); i++)
                {
                    // BoundingPoints are in the plane's local space; Frame maps each one into the
                    // scene before conversion.
                    NVector p = this.Frame * this.BoundingPoints[i];
                    pta[i] = p.GetHPSPoint();
                }
            }
            else
            {
                // The half-width defaults to 3 when Size is zero or negative. The unit corners at
                // ±1 are scaled by it, so Size 3 gives a square from (-3,-3) to (3,3) in the
                // frame's XY plane, 6 units per side.
                double sizePl = 3.0;
                if(this.Size > 0.0) { sizePl = this.Size; }

                NVector[] ptPlanarShape = new NVector[]
                {
                    new NVector(-1.0, -1.0, 0.0),
                    new NVector(1.0, -1.0, 0.0),
                    new NVector(1.0, 1.0, 0.0),
                    new NVector(-1.0, 1.0, 0.0)
                };

                pta = new Point[4];

                for (int i = 0; i < 4; i++)
                {
                    ptPlanarShape[i].Scale(sizePl);

                    NVector ptTransf = this.Frame * ptPlanarShape[i];
                    pta[i] = ptTransf.GetHPSPoint();
                }
            }

            pk = seg.InsertPolygon(pta);

            this.GeomKey = pk;

            // Only a key that validates is tracked as live.
            if (this.ValidateGeomKey())
            {
                this.AddLiveKey(pk);
            }
        }
    }
}
