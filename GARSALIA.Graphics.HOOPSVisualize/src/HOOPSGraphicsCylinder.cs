/*
 * Shows a capped cylinder through the HPS cylinder primitive. Its axis runs from Frame's origin
 * along Frame's Z axis for Length, with one Radius. PushToScene inserts the primitive the first
 * time and after that edits the same key in place. GetEntityVertices supplies sample points on the
 * two end circles.
 */
using HPS;
using GARSALIA.Core;
using GARSALIA.Geometry;
using System.Collections.Generic;
using LG = GARSALIA.Logging;

namespace GARSALIA.Graphics.HOOPSVisualize
{
  internal class HOOPSGraphicsCylinder : HOOPSGraphicsSurfaceGeometry, IGraphicsCylinder
  {
    static private readonly LG.ILogIt logger =
      LG.LogItFactory.Instance.GetLogger("HOOPSGraphicsCylinder");

    #region IGraphicsCylinder

    public double Length { get; set; }
    public double Radius { get; set; }

    #endregion

    /// <summary>
    /// Adds ten samples per end circle, built from the current Frame, Length and Radius, to the
    /// base vertices.
    /// </summary>
    public override List<NVector> GetEntityVertices()
    {
      List<NVector> entityPts = base.GetEntityVertices();

      GARSALIA.Geometry.Cylinder actCyl = new GARSALIA.Geometry.Cylinder();
      actCyl.Frame = Frame;
      actCyl.Length = Length;
      actCyl.Radius = Radius;
      List<NVector> actCylIms = GetPointsOnCylinder(actCyl, 10);
      entityPts.AddRange(actCylIms);

      return entityPts;
    }

    /// <summary>
    /// Samples both end circles of actCyl using one circle on a copy of its frame, passing 0 for
    /// the first end and Length for the second as the sampler's third argument. The first end's
    /// points come first in the list.
    /// </summary>
    public static List<NVector> GetPointsOnCylinder(GARSALIA.Geometry.Cylinder actCyl, int numMeasOnEachEnd)
    {
      List<NVector> ptsOnCyl = new List<NVector>();

      Circle actCirc = new Circle();
      actCirc.Frame = new NTransform(actCyl.Frame);
      actCirc.Radius = actCyl.Radius;

      List<NVector> pts = HOOPSGraphicsCircle.GetPointsOnCircle(actCirc, numMeasOnEachEnd, 0.0);
      ptsOnCyl.AddRange(pts);

      pts = HOOPSGraphicsCircle.GetPointsOnCircle(actCirc, numMeasOnEachEnd, actCyl.Length);
      ptsOnCyl.AddRange(pts);

      return ptsOnCyl;
    }

    public override bool IsGeometryValid(out string msg)
    {
      if (!base.IsGeometryValid(out msg))
        return false;

      // Length and Radius must both be above 1e-14 before the Cylinder geometry check runs on a
      // copy of Frame.
      if (Length <= 1e-14)
      {
        msg = $"invalid length {Length}";
        return false;
      }

      if (Radius <= 1e-14)
      {
        msg = $"invalid radius {Radius}";
        return false;
      }

      GARSALIA.Geometry.Cylinder geom = new GARSALIA.Geometry.Cylinder
      {
        Frame = new NTransform(Frame),
        Length = Length,
        Radius = Radius
      };
      if (geom.ValidateGeometry() == false)
      {
        msg = "failed geom base validation";
        return false;
      }

      return true;
    }



    public HOOPSGraphicsCylinder(HOOPSGraphicsProvider graphicsProvider)
      : base(graphicsProvider)
    { }

    protected override void PushToScene()
    {
      ValidateGeomKey();
      if (!IsGeometryValid(out string msg))
      {
        logger.Warn("geom validation failed: " + msg);
        InnerRemove(true);  // push will cause re-add
        return;
      }

      // The start point is Frame's translation and the end point lies Length along Frame's Z axis.
      // For example, origin (0,0,0), Z axis (0,0,1) and Length 5 give an end of (0,0,5).
      CylinderKey cylinder = GeomKey as CylinderKey;
      NVector startPt = Frame.GetTranslation();
      NVector zVec = new NVector(Frame.GetZAxis());
      zVec.Scale(Length);

      NVector endPt = startPt + zVec;
      // With no key yet, a new cylinder is inserted with both ends capped, and the radius is
      // narrowed to float.
      if (cylinder == null)
      {
        _graphicsProvider.SegMgr.GetSegment(this, out SegmentKey seg);
        cylinder = seg.InsertCylinder(startPt.GetHPSPoint(), endPt.GetHPSPoint(),
                             (float)Radius, HPS.Cylinder.Capping.Both);
        GeomKey = cylinder;
        if (ValidateGeomKey())
        {
          AddLiveKey(cylinder);
        }
      }
      else
      {
        // With an existing key, its kit is read, its points, radius and caps are overwritten, and
        // it is written back under the same key.
        HPS.Point[] points = new HPS.Point[] { startPt.GetHPSPoint(), endPt.GetHPSPoint() };
        float[] radii = new float[] { (float)Radius };
        cylinder.Show(out CylinderKit cylKit);
        cylKit.SetPoints(points);
        cylKit.SetRadii(radii);
        cylKit.SetCaps(HPS.Cylinder.Capping.Both);
        cylinder.Set(cylKit);
        ValidateGeomKey();
      }
    }
  }
}
