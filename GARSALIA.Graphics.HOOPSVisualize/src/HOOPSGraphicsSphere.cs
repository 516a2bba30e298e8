using System.Collections.Generic;

using GARSALIA.Logging;
using GARSALIA.Geometry;
using GARSALIA.Core;


namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// Represents a sphere in 3D space.
    /// </summary>
    class HOOPSGraphicsSphere : HOOPSGraphicsSurfaceGeometry, IGraphicsSphere
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSGraphicsSphere");

        /// <summary>
        /// The radius for the sphere model.
        /// </summary>
        public double Radius { get; set; }

        /// <summary>
        /// Samples numPtsEachDir by numPtsEachDir points: azimuth steps 360/n from 0, elevation
        /// steps 180/n from -90, so the +90 pole is never reached. With n = 10 that is 100 points,
        /// 36 degrees apart in azimuth and 18 in elevation. A zero count divides by zero and yields
        /// an empty list.
        /// </summary>
        public static List<NVector> GetPointsOnSphere(GARSALIA.Geometry.Sphere actSphere, int numPtsEachDir)
        {
            List<NVector> pts = new List<NVector>();

            double theta = 0;
            double dangletheta = 360.0 / numPtsEachDir;

            for (int i = 0; i < numPtsEachDir; i++)
            {
                double phi = -90;
                double dangle = 180.0 / numPtsEachDir;

                for (int j = 0; j < numPtsEachDir; j++)
                {
                    NVectorSpheric pt = new NVectorSpheric();
                    pt.r = actSphere.Radius;
                    // The spheric fields are crossed on purpose here: the elevation sweep goes
                    // into theta and the azimuth into phi.
                    pt.theta = phi;
                    pt.phi = theta;
                    NVector pt_cart_local = pt.GetCartesian();

                    // Local points are built about the origin; the frame places them at the sphere
                    // centre and orientation.
                    NVector pt_cart = actSphere.Frame * pt_cart_local;
                    pts.Add(pt_cart);

                    phi = phi + dangle;
                }

                theta = theta + dangletheta;
            }

            return pts;
        }

        public override List<NVector> GetEntityVertices()
        {
            List<NVector> baseVertices = base.GetEntityVertices();

            // A plain geometry sphere is built so the shared sampler can be reused for the vertex
            // list used by callers such as bounds.
            Sphere newSphere = new Sphere();
            newSphere.Frame = Frame;
            newSphere.Radius = Radius;

            List<NVector> pt_list = GetPointsOnSphere(newSphere, 10);
            baseVertices.AddRange(pt_list);

            return baseVertices;
        }

        public override bool IsGeometryValid(out string msg)
        {
            if (!base.IsGeometryValid(out msg))
            {
                return false;
            }

            // Radii at or below 1e-14 are rejected, which also covers zero and negative values.
            if (Radius <= 1e-14)
            {
                msg = string.Format("invalid radius {0}", Radius);
                return false;
            }

            // check geom base object validation
            var refCircle = new Cylinder();
            refCircle.Frame = new NTransform(this.Frame);
            refCircle.Radius = Radius;
            if (!refCircle.ValidateGeometry())
            {
                msg = "failed geom base validation";
                return false;
            }

            return true;
        }

        public HOOPSGraphicsSphere(HOOPSGraphicsProvider graphicsProvider) : base(graphicsProvider)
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

            // Null when nothing has been inserted yet or the stored key is not a sphere; either
            // way a fresh sphere is inserted.
            HPS.SphereKey key = this.GeomKey as HPS.SphereKey;

            #region push to HOOPS (regular creation)
            // Only the frame translation reaches HOOPS; a sphere has no orientation, so the frame
            // rotation is ignored.
            HPS.Point hpsCenter = ExtensionMethods.GetHPSPoint(this.Frame.GetTranslation());

            if (key == null)
            {
                HPS.SegmentKey seg;
                this._graphicsProvider.SegMgr.GetSegment(this, out seg);
                key = seg.InsertSphere(hpsCenter, (float)Radius);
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
            HPS.SphereKit sphKit;
            // Reading the kit from the live key and writing it back keeps the same key, so
            // live-key tracking needs no update.
            key.Show(out sphKit);

            // update affected elements
            sphKit.SetCenter(hpsCenter);
            sphKit.SetRadius((float)this.Radius);

            // update key!
            key.Set(sphKit);
            this.ValidateGeomKey();
            #endregion  		
        }

    }
}
