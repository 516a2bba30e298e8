using System.Collections.Generic;

using GARSALIA.Logging;
using GARSALIA.Geometry;
using GARSALIA.Core;


namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// Represents a circle loop in 3D space. Not a surface region.
    /// </summary>
    internal class HOOPSGraphicsCircle : HOOPSGraphicsWireGeometry, IGraphicsCircle
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSGraphicsCircle");

        /// <summary>
        /// The radius for the circle.
        /// </summary>
        public double Radius { get; set; }

        /// <summary>
        /// Projection is delegated to a geometry Circle built from the current frame and radius, so
        /// it always reflects current values.
        /// </summary>
        public override PointAndNormal ProjectPoint(NVector pt)
        {
            Circle refCircle = new Circle();
            refCircle.Frame = new NTransform(this.Frame);
            refCircle.Radius = Radius;
            return refCircle.ProjectPoint(pt);
        }

        /// <summary>
        /// Samples numPts points from angle 0 in steps of 360/numPts, with no duplicate closing
        /// point. Example: 10 points are 36 degrees apart. zOffset shifts them along the frame z
        /// axis. numPts of 0 gives an empty list.
        /// </summary>
        public static List<NVector> GetPointsOnCircle(Circle actCircle, int numPts, double zOffset = 0.0)
        {
            List<NVector> pts = new List<NVector>();
            double theta = 0;
            double dangle = 360.0 / numPts;
            for (int i = 0; i < numPts; i++)
            {
                NVectorCylindric ptLocal = new NVectorCylindric();
                ptLocal.r = actCircle.Radius;
                ptLocal.theta = theta;
                ptLocal.z = zOffset;

                NVector pt_cart = actCircle.Frame * ptLocal.GetCartesian();
                pts.Add(pt_cart);

                theta = theta + dangle;
            }

            return pts;
        }

        public override List<NVector> GetEntityVertices()
        {
            List<NVector> baseVertices = base.GetEntityVertices();

            Circle newRect = new Circle();
            newRect.Frame = this.Frame;
            newRect.Radius = this.Radius;

            List<NVector> pt_list = HOOPSGraphicsCircle.GetPointsOnCircle(newRect, 10);
            baseVertices.AddRange(pt_list);

            return baseVertices;
        }

        public override bool IsGeometryValid(out string msg)
        {
            if (!base.IsGeometryValid(out msg))
            {
                return false;
            }

            // Radii at or below 1e-14, including zero and negatives, are rejected before the
            // geometry check.
            if (Radius <= 1e-14)
            {
                msg = string.Format("invalid radius {0}", Radius);
                return false;
            }

            // check geom base object validation
            var refCircle = new Circle();
            refCircle.Frame = new NTransform(this.Frame);
            refCircle.Radius = Radius;
            if (!refCircle.ValidateGeometry())
            {
                msg = "failed geom base validation";
                return false;
            }

            return true;
        }

        public HOOPSGraphicsCircle(HOOPSGraphicsProvider graphicsProvider) : base(graphicsProvider)
        {
        }


        // one direct creation in a segment. suitable for any number of infinite changes afterwards.
        protected override void PushToScene()
        {
            // validate current HPS handle	
            this.ValidateGeomKey();



            // basic comprehensive validation
            string msg;
            if (!this.IsGeometryValid(out msg))
            {
                logger.Warn("geom validation failed: " + msg);
                this.InnerRemove(true);
                return;
            }

            HPS.CircleKey key = this.GeomKey as HPS.CircleKey;

            #region push to HOOPS (regular creation)
            // circle geometry prep
            NVector centerPt = this.Frame.GetTranslation();
            // The frame z axis is the circle's plane normal; the x and y axes do not affect the
            // drawn circle.
            NUnitVector circleN = this.Frame.GetZAxis();

            // Get HPS world-space points
            HPS.Point hpsCenter = centerPt.GetHPSPoint();
            HPS.Vector hpsNormal = circleN.GetHPSVector();

            if (key == null)
            {
                HPS.SegmentKey seg;
                this._graphicsProvider.SegMgr.GetSegment(this, out seg);
                key = seg.InsertCircle(hpsCenter, (float)Radius, hpsNormal);
                // make the current key live!
                this.GeomKey = key;

                // check if handle exists, add to live keys
                if (this.ValidateGeomKey())
                {
                    this.AddLiveKey(key);
                }
                return;
            }
            #endregion

            #region push as an in-place update (and avoids constant Create/Destroy ops)
            // regular vs streaming mode. in regular, you create a new sphere everytime, and store a key reference to it. in streaming, you continuously edit a spherekit
            // and reset it back on the object, so that hoops updates it for you automatically. there is zero difference in performance, but streaming is more convenient.
            HPS.CircleKit circleKit;
            // In-place update keeps the same key; centre, normal and radius are all rewritten each
            // push.
            key.Show(out circleKit);

            // update affected elements
            circleKit.SetCenter(hpsCenter);
            circleKit.SetNormal(hpsNormal);
            circleKit.SetRadius((float)Radius);


            // update key!
            key.Set(circleKit);
            this.ValidateGeomKey();
            #endregion  		
        }

    }
}
