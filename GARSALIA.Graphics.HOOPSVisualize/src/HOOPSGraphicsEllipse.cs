using System;
using System.Collections.Generic;
using GARSALIA.Logging;
using GARSALIA.Geometry;
using GARSALIA.Core;


namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// Represents a ellipse loop in 3D space. Not a surface region.
    /// </summary>
    internal class HOOPSGraphicsEllipse : HOOPSGraphicsWireGeometry, IGraphicsEllipse
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSGraphicsEllipse");

        /// <summary>
        /// The MajorAxis for the ellipse.
        /// </summary>
        public double MajorAxis { get; set; }

        /// <summary>
        /// The MinorAxis for the ellipse.
        /// </summary>
        public double MinorAxis { get; set; }

        public override PointAndNormal ProjectPoint(NVector pt)
        {
            Ellipse refEllipse = new Ellipse();
            refEllipse.Frame = new NTransform(this.Frame);
            refEllipse.MajorAxis = this.MajorAxis;
            refEllipse.MinorAxis = this.MinorAxis;
            return refEllipse.ProjectPoint(pt);
        }

        /// <summary>
        /// Sampling starts at -180 degrees, so the first point is at -MajorAxis on the x axis. 10
        /// points are spaced 36 degrees apart in parameter angle, not evenly by arc length.
        /// </summary>
        public static List<NVector> GetPointsOnEllipse(Ellipse actEll, int numPts)
        {
            List<NVector> pts = new List<NVector>();
            double theta = -180.0;
            double dangle = 360.0 / numPts;
            for (int i = 0; i < numPts; i++)
            {
                var angRad = Math.PI / 180.0 * theta; //converting degree to radians

                // MajorAxis and MinorAxis are used directly as semi-axis lengths along the frame x
                // and y.
                double x_in_ell = actEll.MajorAxis * Math.Cos(angRad);
                double y_in_ell = actEll.MinorAxis * Math.Sin(angRad);
                NVector pt_in_ell = new NVector(x_in_ell, y_in_ell, 0);

                NVector pt_cart = actEll.Frame * pt_in_ell;
                pts.Add(pt_cart);

                theta = theta + dangle;
            }

            return pts;
        }

        public override List<NVector> GetEntityVertices()
        {
            List<NVector> baseVertices = base.GetEntityVertices();

            Ellipse newRect = new Ellipse();
            newRect.Frame = this.Frame;
            newRect.MajorAxis = this.MajorAxis;
            newRect.MinorAxis = this.MinorAxis;

            List<NVector> pt_list = GetPointsOnEllipse(newRect, 10);
            baseVertices.AddRange(pt_list);

            return baseVertices;
        }

        public override bool IsGeometryValid(out string msg)
        {
            if (!base.IsGeometryValid(out msg))
            {
                return false;
            }

            // Each semi-axis must be positive. Their relative size is not checked here, only by
            // the geometry Ellipse.
            if (MajorAxis <= 1e-14)
            {
                msg = string.Format("invalid major axis {0}", MajorAxis);
                return false;
            }
            if (MinorAxis <= 1e-14)
            {
                msg = string.Format("invalid minor axis {0}", MinorAxis);
                return false;
            }

            // check geom base object validation
            var refEllipse = new Ellipse();
            refEllipse.Frame = new NTransform(this.Frame);
            refEllipse.MajorAxis = MajorAxis;
            refEllipse.MinorAxis = MinorAxis;
            if (!refEllipse.ValidateGeometry())
            {
                msg = "failed geom base validation";
                return false;
            }

            return true;
        }

        public HOOPSGraphicsEllipse(HOOPSGraphicsProvider graphicsProvider) : base(graphicsProvider)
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

            HPS.EllipseKey key = this.GeomKey as HPS.EllipseKey;

            #region push to HOOPS (regular creation)
            // ellipse geometry prep
            NVector centerPt = this.Frame.GetTranslation();

            // HOOPS takes the major and minor axes as end points, not vectors, so each scaled
            // frame axis is added to the centre.
            NVector xaxis = new NVector(this.Frame.GetXAxis());
            xaxis.Scale(this.MajorAxis);
            NVector majorAxis = centerPt + xaxis;


            NVector yaxis = new NVector(this.Frame.GetYAxis());
            yaxis.Scale(this.MinorAxis);
            NVector minorAxis = centerPt + yaxis;


            // Get HPS world-space points
            HPS.Point hpsCenter = centerPt.GetHPSPoint();
            HPS.Point hpsMajor = majorAxis.GetHPSPoint();
            HPS.Point hpsMinor = minorAxis.GetHPSPoint();

            if (key == null)
            {
                HPS.SegmentKey seg;
                this._graphicsProvider.SegMgr.GetSegment(this, out seg);
                key = seg.InsertEllipse(hpsCenter, hpsMajor, hpsMinor);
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
            HPS.EllipseKit ellipseKit;
            // Centre and both axis points are rewritten each time, so frame rotation changes also
            // reach the existing key.
            key.Show(out ellipseKit);

            // update affected elements
            ellipseKit.SetCenter(hpsCenter);
            ellipseKit.SetMajor(hpsMajor);
            ellipseKit.SetMinor(hpsMinor);


            // update key!
            key.Set(ellipseKit);
            this.ValidateGeomKey();
            #endregion  		
        }

    }
}
