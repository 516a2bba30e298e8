/*
 * Builds a torus as a HOOPS shell of quads, rebuilt from scratch on every push. PushToScene first
 * runs IsGeometryValid, and on failure logs a warning and calls InnerRemove instead of drawing. It
 * then walks NumMajorSlices bands around the torus axis. Each band joins the minor circle at one
 * major angle to the next, and GetMinorCircleFrame places both circles. Vertices, vertex normals
 * and the face list grow in step. Each band reuses the ring indices left by the previous band, so
 * neighbouring bands share their common vertices.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using GARSALIA.CAD;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// Represents a torus as a shell mesh.
    /// </summary>
    class HOOPSGraphicsTorus : HOOPSGraphicsSurfaceGeometry, IGraphicsTorus
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSGraphicsTorus");

        /// <summary>
        /// The major radius for the torus model.
        /// </summary>
        public double MajorRadius { get; set; }

        /// <summary>
        /// The minor radius for the torus model.
        /// </summary>
        public double MinorRadius { get; set; }

        /// <summary>
        /// Num major slices used for the mesh.
        /// </summary>
        public int NumMajorSlices { get; set; }

        /// <summary>
        /// Num minor slices used for the mesh.
        /// </summary>
        public int NumMinorSlices { get; set; }

        public override bool IsGeometryValid(out string msg)
        {
            if (!base.IsGeometryValid(out msg))
            {
                return false;
            }

            if (MajorRadius <= 1e-14)
            {
                msg = string.Format("invalid major radius {0}", MajorRadius);
                return false;
            }

            if (MinorRadius <= 1e-14)
            {
                msg = string.Format("invalid minor radius {0}", MinorRadius);
                return false;
            }

            // check geom base object validation
            var refTorus = new Torus();
            // The check also runs against a Torus built on a copy of Frame with the same radii, so
            // that geometry class's own rules gate drawing too.
            refTorus.Frame = new NTransform(this.Frame);
            refTorus.MajorRadius = MajorRadius;
            refTorus.MinorRadius = MinorRadius;
            if (!refTorus.ValidateGeometry())
            {
                msg = "failed geom base validation";
                return false;
            }

            return true;
        }

        public HOOPSGraphicsTorus(HOOPSGraphicsProvider graphicsProvider) : base(graphicsProvider)
        {
            // With 36 slices each way the steps are 10 degrees, giving 1296 quad faces and (36 +
            // 1) × 36 = 1332 vertices, as traced below.
            NumMajorSlices = 36;
            NumMinorSlices = 36;
        }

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

            HPS.ShellKey key = this.GeomKey as HPS.ShellKey;

            #region push to HOOPS (regular creation)
            // The existing shell is removed and its key cleared, so the shell below is always a
            // new insertion.
            if (key != null)
            {
                // easiest to just remove all children and re-create + the shell key.
                this.InnerRemove(true);
                key = null;
                this.GeomKey = null;
            }

            HPS.SegmentKey segkey;
            this._graphicsProvider.SegMgr.GetSegment(this, out segkey);
            List<HPS.Point> vertices = new List<HPS.Point>();
            List<HPS.Vector> vertex_normals = new List<HPS.Vector>();
            List<int> facelist = new List<int>();

            // top_verts holds the vertex indices of the previous band's end ring in minor-angle
            // order; the next band's faces start from it.
            List<int> bottom_verts = new List<int>();
            List<int> top_verts = new List<int>();

            double curAngleMajor = 0.0;
            var stepAngleMajor = 360.0 / NumMajorSlices;
            for (int idxMaj = 0; idxMaj < NumMajorSlices; idxMaj++)
            {
                double rawStartMajorAngle = curAngleMajor;
                double rawEndMajorAngle = rawStartMajorAngle + stepAngleMajor;

                #region correct for last index exceeding 360 deg close
                // The last band ends at 0 rather than 360 degrees, so its end ring lands at
                // exactly the first band's start angle. Those points are still added as new
                // vertices.
                if (idxMaj == NumMajorSlices - 1)
                {
                    rawEndMajorAngle = 0;
                }
                #endregion

                var startTrf = this.GetMinorCircleFrame(rawStartMajorAngle);
                var endTrf = this.GetMinorCircleFrame(rawEndMajorAngle);

                // startIdx is the first vertex of this band; the first band's closing face wraps
                // back to startIdx and startIdx + 1.
                var startIdx = vertices.Count;

                double curAngleMin = 0.0;
                var stepAngleMin = 360.0 / NumMinorSlices;
                // numVerts counts the minor steps done, so top_verts[numVerts] and
                // top_verts[numVerts + 1] are the previous ring's vertices at this step's start
                // and end minor angles.
                var numVerts = 0;
                List<int> new_top_verts = new List<int>();
                for (int idxMin = 0; idxMin < NumMinorSlices; idxMin++)
                {
                    double rawStartMinorAngle = curAngleMin;
                    double rawEndMinorAngle = rawStartMinorAngle + stepAngleMin;

                    #region correct for last index exceeding 360 deg close
                    if (idxMin == NumMinorSlices - 1)
                    {
                        rawEndMinorAngle = 0;
                    }
                    #endregion

                    #region start/end positions
                    var start_outer_pt_local = new NVectorCylindric(MinorRadius, rawStartMinorAngle, 0).GetCartesian();
                    var end_outer_pt_local = new NVectorCylindric(MinorRadius, rawEndMinorAngle, 0).GetCartesian();

                    var start_outer_pt = startTrf * start_outer_pt_local;
                    var end_outer_pt = startTrf * end_outer_pt_local;

                    var start_outer_pt_local2 = new NVectorCylindric(MinorRadius, rawStartMinorAngle, 0).GetCartesian();
                    var end_outer_pt_local2 = new NVectorCylindric(MinorRadius, rawEndMinorAngle, 0).GetCartesian();

                    var start_outer_pt2 = endTrf * start_outer_pt_local2;
                    var end_outer_pt2 = endTrf * end_outer_pt_local2;

                    // Normals run from the minor circle's centre to the vertex and are not
                    // normalised, so each has length MinorRadius.
                    NVector start_vn = start_outer_pt - startTrf.GetTranslation();
                    NVector end_vn = end_outer_pt - startTrf.GetTranslation();
                    NVector start_vn2 = start_outer_pt2 - endTrf.GetTranslation();
                    NVector end_vn2 = end_outer_pt2 - endTrf.GetTranslation();
                    #endregion

                    var nextVertIdx = vertices.Count;
                    // The first band has no earlier ring, so it adds vertices on both circles.
                    // Later bands add only their end ring and take the start side from top_verts.
                    if (idxMaj == 0)
                    {
                        if (idxMin == 0)
                        {
                            // Vertices 0 to 3 are start circle and end circle at minor 0, then
                            // start circle and end circle at the next minor angle; the face visits
                            // them as 0, 2, 3, 1.
                            vertices.Add(start_outer_pt.GetHPSPoint());
                            vertices.Add(start_outer_pt2.GetHPSPoint());
                            vertices.Add(end_outer_pt.GetHPSPoint());
                            vertices.Add(end_outer_pt2.GetHPSPoint());
                            vertex_normals.Add(start_vn.GetHPSVector());
                            vertex_normals.Add(start_vn2.GetHPSVector());
                            vertex_normals.Add(end_vn.GetHPSVector());
                            vertex_normals.Add(end_vn2.GetHPSVector());
                            facelist.Add(4);//add face, for its four vertices
                            facelist.Add(nextVertIdx);
                            facelist.Add(nextVertIdx + 2);
                            facelist.Add(nextVertIdx + 3);
                            facelist.Add(nextVertIdx + 1);

                            bottom_verts.Add(nextVertIdx);
                            bottom_verts.Add(nextVertIdx + 2);
                            top_verts.Add(nextVertIdx + 1);
                            top_verts.Add(nextVertIdx + 3);
                        }
                        else if (idxMin == NumMinorSlices - 1)
                        {
                            // The last minor step adds no vertex. Its end angle wraps to 0, so the
                            // face closes onto the step-0 pair at startIdx and startIdx + 1.
                            facelist.Add(4);//add face, for its four vertices
                            facelist.Add(nextVertIdx - 2);
                            facelist.Add(startIdx);
                            facelist.Add(startIdx + 1);
                            facelist.Add(nextVertIdx - 1);
                        }
                        else
                        {
                            // Each middle step adds one vertex per circle and links the previous
                            // pair at nextVertIdx - 2 and - 1 to the new pair. The first band thus
                            // holds 4 + 2 × (N - 2) = 2N vertices, 72 for N = 36.
                            vertices.Add(end_outer_pt.GetHPSPoint());
                            vertices.Add(end_outer_pt2.GetHPSPoint());
                            vertex_normals.Add(end_vn.GetHPSVector());
                            vertex_normals.Add(end_vn2.GetHPSVector());
                            facelist.Add(4);//add face, for its four vertices
                            facelist.Add(nextVertIdx - 2);
                            facelist.Add(nextVertIdx);
                            facelist.Add(nextVertIdx + 1);
                            facelist.Add(nextVertIdx - 1);

                            bottom_verts.Add(nextVertIdx);
                            top_verts.Add(nextVertIdx + 1);
                        }
                    }
                    else
                    {
                        if (idxMin == 0)
                        {
                            // Later bands add two vertices at minor step 0 and one per middle
                            // step, N in all, recorded in new_top_verts in minor-angle order.
                            vertices.Add(start_outer_pt2.GetHPSPoint());
                            vertices.Add(end_outer_pt2.GetHPSPoint());
                            vertex_normals.Add(start_vn2.GetHPSVector());
                            vertex_normals.Add(end_vn2.GetHPSVector());
                            facelist.Add(4);//add face, for its four vertices
                            facelist.Add(top_verts[numVerts]);
                            facelist.Add(top_verts[numVerts + 1]);
                            facelist.Add(nextVertIdx + 1);
                            facelist.Add(nextVertIdx);
                            new_top_verts.Add(nextVertIdx);
                            new_top_verts.Add(nextVertIdx + 1);
                        }
                        else if (idxMin == NumMinorSlices - 1)
                        {
                            facelist.Add(4);//add face, for its four vertices
                            // The closing face ends at top_verts[0] and new_top_verts[0], the
                            // minor-angle-0 vertices of the previous and current rings.
                            facelist.Add(top_verts[numVerts]);
                            facelist.Add(top_verts[0]);
                            facelist.Add(new_top_verts[0]);
                            facelist.Add(nextVertIdx - 1);
                        }
                        else
                        {
                            vertices.Add(end_outer_pt2.GetHPSPoint());
                            vertex_normals.Add(end_vn2.GetHPSVector());
                            facelist.Add(4);//add face, for its four vertices
                            facelist.Add(top_verts[numVerts]);
                            facelist.Add(top_verts[numVerts + 1]);
                            facelist.Add(nextVertIdx);
                            facelist.Add(nextVertIdx - 1);
                            new_top_verts.Add(nextVertIdx);
                        }
                    }

                    numVerts = numVerts + 1;
                    curAngleMin = curAngleMin + stepAngleMin;
                }

                // The first band already wrote its end ring into top_verts, so only later bands
                // replace it.
                if (idxMaj > 0)
                {
                    top_verts = new_top_verts;
                }


                curAngleMajor = curAngleMajor + stepAngleMajor;
            }

            // Each face is a count followed by indices, so the face list holds 5 × NumMajorSlices
            // × NumMinorSlices entries, 6480 with the defaults.
            key = segkey.InsertShell(vertices.ToArray(), facelist.ToArray());
            // make the current key live!
            this.GeomKey = key;

            // check if handle exists, add to live keys
            if (this.ValidateGeomKey())
            {
                this.AddLiveKey(key);

                #region assign vertex normals
                // vertex_normals was filled in the same order as vertices, one entry each, so
                // assigning from index 0 pairs every normal with its vertex.
                key.SetVertexNormalsByRange(0, vertex_normals.ToArray());
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Frame of the minor circle at a major angle: origin on the circle of radius MajorRadius,
        /// axes from the inward direction, the torus Z axis and their cross product along the major
        /// circle's tangent. Minor circle points are taken in it with z = 0.
        /// </summary>
        private NTransform GetMinorCircleFrame(double majorAngle)
        {
            var torusCenter = this.Frame.GetTranslation();
            var torusCircleCenter = Frame * new NVectorCylindric(MajorRadius, majorAngle, 0).GetCartesian();

            NUnitVector xAxis = new NUnitVector(torusCenter - torusCircleCenter);
            var zAxis = this.Frame.GetZAxis();
            NUnitVector yAxis = new NUnitVector();
            yAxis.Cross(zAxis, xAxis);

            NTransform trf_out = new NTransform();
            trf_out.SetTranslation(torusCircleCenter);
            trf_out.SetAxes(zAxis, xAxis, yAxis);
            return trf_out;
        }
    }
}
