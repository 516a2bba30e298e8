/*
 * Shows a chain of cylinder segments as one HPS cylinder primitive, with one radius and an
 * optional color per entry in Points, all placed through Frame. PushToScene inserts the primitive
 * once and then edits the same key. EnableLighting feeds both the segment tags and the light
 * visibility set on a new segment.
 */
using HPS;
using GARSALIA.Core;
using GARSALIA.Geometry;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using LG = GARSALIA.Logging;

namespace GARSALIA.Graphics.HOOPSVisualize
{
  internal class HOOPSGraphicsPolyCylinder : HOOPSGraphicsSurfaceGeometry, IGraphicsPolyCylinder
  {
    static private readonly LG.ILogIt logger =
      LG.LogItFactory.Instance.GetLogger("HOOPSGraphicsPolyCylinder");

    #region IGraphicsPolyCylinder

    public IList<NVector> Points { get; set; }
    public IList<double> Radii { get; set; }
    /// <summary>
    /// Colors should be the same size as Points.
    /// </summary>
    public IList<Color> Colors { get; set; }
    public bool EnableLighting { get; set; }

    #endregion

    /// <summary>
    /// Adds ten samples on a circle for each point, using the shared Frame itself rather than a
    /// copy and that point's radius. Only each point's z value reaches the sampler. Radii must be
    /// at least as long as Points, or the indexing throws.
    /// </summary>
    public override List<NVector> GetEntityVertices()
    {
      List<NVector> entityPts = base.GetEntityVertices();

      for (int ii = 0; ii < Points.Count; ii++)
      {
        NVector loc = Points[ii];
        double radius = Radii[ii];
        Circle actCirc = new Circle();
        actCirc.Frame = Frame;
        actCirc.Radius = radius;
        List<NVector> actCylIms = HOOPSGraphicsCircle.GetPointsOnCircle(actCirc, 10, loc.z);
        entityPts.AddRange(actCylIms);
      }

      return entityPts;
    }

    /// <summary>
    /// Requires at least two points and exactly one radius per point. The first two points returned
    /// by FindFarthestPoints must be more than 1e-5 apart, so a set of points that all coincide is
    /// rejected.
    /// </summary>
    public override bool IsGeometryValid(out string msg)
    {
      if (!base.IsGeometryValid(out msg))
        return false;

      if (!Points.HasElements())
      {
        msg = "no points";
        return false;
      }

      if (Points.Count < 2)
      {
        msg = "insufficient # points";
        return false;
      }

      if (!Radii.HasElements())
      {
        msg = "no radius values";
        return false;
      }

      if (Radii.Count != Points.Count)
      {
        msg = $"radius count {Radii.Count} does not match point count {Points.Count}";
        return false;
      }

      if (!Points.FindFarthestPoints(2, out var farthestPoints))
      {
        msg = "farthest points check failed";
        return false;
      }

      if (!farthestPoints.HasElements())
      {
        msg = "farthest points check result is empty";
        return false;
      }

      if (farthestPoints.Count < 2)
      {
        msg = "insufficient farthest points result";
        return false;
      }

      var dist = (farthestPoints[1] - farthestPoints[0]).Length();
      if (dist <= 1e-5)
      {
        msg = "insufficient point spread";
        return false;
      }

      return true;
    }

    public HOOPSGraphicsPolyCylinder(HOOPSGraphicsProvider graphicsProvider)
      : base(graphicsProvider)
    {
      Points = new List<NVector>();
      Radii = new List<double>();
      Colors = new List<Color>();
      EnableLighting = true;
    }

    /// <summary>
    /// Appends ", No Lighting" for unlit instances so their tag string differs from that of lit
    /// ones.
    /// </summary>
    public override string GetSegmentGroupTags()
    {
      string tags = base.GetSegmentGroupTags();
      if (EnableLighting != true)
        tags += ", No Lighting";

      return tags;
    }

    public override void InitNewSegment(SegmentKey seg)
    {
      base.InitNewSegment(seg);
      // Switches light visibility on or off for the segment to match EnableLighting when the
      // segment is first set up.
      seg.GetVisibilityControl().SetLights(EnableLighting);
    }

    protected override void PushToScene()
    {
      ValidateGeomKey();
      if (!IsGeometryValid(out string msg))
      {
        logger.Warn("geom validation failed: " + msg);
        InnerRemove(true);  // push will cause re-add
        return;
      }

      // Points go through Frame into world coordinates here; segIndices runs 0..n-1 so that colors
      // map one to one onto vertices.
      HPS.Point[] points = new HPS.Point[Points.Count];
      float[] radii = new float[Radii.Count];
      ulong[] segIndices = new ulong[Points.Count];

      RGBColor[] colors =
        Colors.Select(c => c.GetHPSColorRGB()).ToArray();
      for (int ii = 0; ii < Points.Count; ii++)
      {
        points[ii] = (Frame * Points[ii]).GetHPSPoint();
        radii[ii] = (float)Radii[ii];
        segIndices[ii] = (ulong)ii;
      }

      CylinderKey cylinder = GeomKey as CylinderKey;
      if (cylinder == null)
      {
        _graphicsProvider.SegMgr.GetSegment(this, out SegmentKey seg);
        cylinder = seg.InsertCylinder(points, radii);
        // Colors are applied only when there is exactly one per point; otherwise they are skipped
        // without any message.
        if (colors.Length == points.Length)
        {
          cylinder.SetVertexRGBColorsByList(segIndices, colors, HPS.Cylinder.Component.Faces);
        }
        GeomKey = cylinder;
        if (ValidateGeomKey())
        {
          AddLiveKey(cylinder);
        }
      }
      else
      {
        // With an existing key, its kit is edited in place with the new points, the radii and, if
        // the counts match, the colors, and is then written back.
        cylinder.Show(out CylinderKit cylKit);
        cylKit.SetPoints(points);
        cylKit.SetRadii(radii);
        if (colors.Length == points.Length)
        {
          cylKit.SetVertexRGBColorsByList(segIndices, colors, HPS.Cylinder.Component.Faces);
        }
        cylinder.Set(cylKit);
        ValidateGeomKey();
      }
    }
  }
}
