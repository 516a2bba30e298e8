using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
  /// <summary>
  /// Angular dimension made from three points (vertex last), or from two rays, planes or directed
  /// points.
  /// </summary>
  [Serializable]
  public class DimensionBehaviorAngle : DimensionBehavior
  {
    private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("DimensionBehaviorAngle");

    public override string DescriptiveName { get { return Strings.Angular_Dimension; } }

    public DimensionBehaviorAngleSettings TypedSettings { get { return Settings as DimensionBehaviorAngleSettings; } }

    public DimensionBehaviorAngle() : base()
    {
      Settings = new DimensionBehaviorAngleSettings();
    }

    public override MetrologyBuildingToy MakeToy()
    {
      return new AngularDimensionToy();
    }

    /// <summary>
    /// Every behavior implements BuildIt.  Each behavior will develop its own compliment of actuaries, nominal, and whatnot upon being called.
    /// 
    /// For all workable combinations of inputs, a "distance" behavior will prepare the results necessary to make a DISTANCE measurement.
    /// If one of the input items does not have an appropriate connection for performing a specified measurement (a plane for a
    /// two-plane perpendicularity) the behavior will generate INVALID results for actual, but will attempt to generate a nominal.
    /// 
    /// For instance, in this case, the inputs may be a plane and a point.  When the input items are selected, the behavior outline may
    /// have been specified as a two plane perpendicularity, but will still allow the user to select.
    /// 
    /// In this example, the construction's nominal will be created as a dimension of a point perpendicularity, and the construction's
    /// actual will be marked invalid.
    /// </summary>
    public override bool BuildIt(InputBucket data, Construction construction, List<SpawnedChange> spawnedChanges)
    {
      // A false result leaves the previous actual unchanged.
      Toy result = BuildNominalAndActualDimension(data, construction);
      if (result == null)
      {
        return false;
      }

      var aDim = result as AngularDimensionToy;
      // The existing actual object is updated in place, only its arc and name are copied, and the
      // returned toy is discarded.
      var constructionActual = construction.GetActualPhysicalToyOrAdd() as AngularDimensionToy;
      if (constructionActual != null && aDim != null)
      {
        constructionActual.ArcGeom = aDim.ArcGeom;
        constructionActual.Name = construction.Name + " " + Strings.Ang;
      }

      return true;
    }

    protected override PhysicalToy MakeDimension(List<Toy> inputToys)
    {
      AngularDimensionToy dim = null;
      var measInputs = inputToys.GetSpecificToys<IPointReducible>();

      // The input order matters: the third point is the vertex, the second gives the X axis and
      // the first gives the plane.
      if (measInputs.Count == 3)
      {
        NVector vertex = measInputs[2].GetReduciblePoint();
        NVector ray1 = measInputs[1].GetReduciblePoint();
        NVector ray2 = measInputs[0].GetReduciblePoint();
        NVector ray11 = ray1 - vertex;
        NVector ray22 = ray2 - vertex;
        double angle = ray11.AngleBetween(ray22);
        // Example: rays of length 4 and 6 give an average of 5 and a radius of 2.5.
        double radius = (ray11.Length() + ray22.Length()) / 2 / 2; //Average length of the two rays, times 1/2 for radius
        dim = new AngularDimensionToy { ArcGeom = { SpanDeg = angle, Radius = radius } };
        dim.ArcGeom.Frame.SetOrigPtXAxisPtXYPlanePt(vertex, ray1, ray2);
      }
      else if (inputToys.Count == 2)
      {
        dim = AngleDimensionToytoToy(inputToys[0], inputToys[1]) as AngularDimensionToy;
      }

      // The flip is applied to whichever path produced the dimension. If no dimension was made,
      // nothing happens.
      if (TypedSettings?.UseOppositeAngle ?? false)
      {
        dim?.ArcGeom.ReverseAngle();
      }
      return dim;
    }



    private static PhysicalToy AngleDimensionToytoToy(Toy refToy, Toy toToy)
    {
      PhysicalToy angleDim = null;
      if (refToy == null || toToy == null) { return angleDim; }

      var rayRef = refToy as IRay;
      var planeRef = refToy as IPlanar;

      var rayTo = toToy as IRay;
      var planeTo = toToy as IPlanar;

      IDirection direction = toToy as IDirection;
      // A toy with both a direction and a point is treated as an axis. This takes priority over
      // its IRay or IPlanar view.
      if (direction is IPointReducible point)
      {
        var toCylinder = new Cylinder();
        toCylinder.Set(point.GetReduciblePoint(), direction.GetDirection());
        rayTo = toCylinder;
      }

      var axisRef = refToy as IDirection;
      if (axisRef is IPointReducible pt)
      {
        var refCylinder = new Cylinder();
        refCylinder.Set(pt.GetReduciblePoint(), axisRef.GetDirection());
        rayRef = refCylinder;
      }

      // The branch order decides mixed cases: ray to ray comes first, and plane to ray swaps its
      // arguments so the ray is passed first.
      if (rayRef != null && rayTo != null)
      {
        angleDim = AngleDimensionRayToRay(rayRef, rayTo);
      }
      else if (rayRef != null && planeTo != null)
      {
        angleDim = AngleDimensionRayToPlane(rayRef, planeTo);
      }
      else if (planeRef != null && rayTo != null)
      {
        angleDim = AngleDimensionRayToPlane(rayTo, planeRef);
      }
      else if (planeRef != null && planeTo != null)
      {
        angleDim = AngleDimensionPlaneToPlane(planeRef, planeTo);
      }

      return angleDim;
    }

    private static PhysicalToy AngleDimensionRayToRay(IRay refRay, IRay toRay)
    {
      if (refRay == null || toRay == null) { return null; }

      refRay.GetRay().GetEndPoints(out NVector rPt1, out NVector rPt2);

      var rayRefDir = rPt2 - rPt1;
      var rayToDir = new NVector(toRay.GetRay().normal);
      // The target ray keeps its own length but is moved so it starts at the origin of the
      // reference ray.
      rayToDir.Scale(toRay.GetRay()?.Length ?? 1);

      NVector toPt1 = rPt1 + rayToDir; //Make ray2 out of ray1's origin
      var rayToDir2 = toPt1 - rPt1;

      var angle = rayRefDir.AngleBetween(rayToDir2);
      // Unlike the three-point case, this radius is the full average length and is not halved.
      var radius = (rayRefDir.Length() + rayToDir2.Length()) / 2;

      AngularDimensionToy dim = new AngularDimensionToy { ArcGeom = { SpanDeg = angle, Radius = radius } };
      dim.ArcGeom.Frame.SetOrigPtXAxisPtXYPlanePt(rPt1, toPt1, rPt2);
      return dim;
    }

    private static PhysicalToy AngleDimensionRayToPlane(IRay rayIn, IPlanar planeIn)
    {
      if (rayIn == null || planeIn == null) { return null; }

      var rayLine = new Line(rayIn.GetRay());
      var rayMidPt = rayLine.GetMidPoint();
      var boundedPlane1 = planeIn.GetPlane();

      // The factory status strings are ignored; if either factory returns no pierce point or
      // line, no dimension is made.
      PointFactory.MakePoint(rayLine, boundedPlane1, out NVector linePiercesPlanePt, out string _);
      LineFactory.MakeLine(rayLine, boundedPlane1, out Line linesOnPlane, out string _);
      if (linePiercesPlanePt == null || linesOnPlane == null)
      {
        return null;
      }
      var linesOnPlaneMidPt = linesOnPlane.GetMidPoint();

      var toRay1 = rayMidPt - linePiercesPlanePt;
      var toRay2 = linesOnPlaneMidPt - linePiercesPlanePt;

      var angle = toRay1.AngleBetween(toRay2);
      var radius = (toRay1.Length() + toRay2.Length()) / 2;


      AngularDimensionToy dim = new AngularDimensionToy { ArcGeom = { SpanDeg = angle, Radius = radius } };
      dim.ArcGeom.Frame.SetOrigPtXAxisPtXYPlanePt(linePiercesPlanePt, rayMidPt, linesOnPlaneMidPt);
      return dim;
    }

    private static PhysicalToy AngleDimensionPlaneToPlane(IPlanar refPlane, IPlanar toPlane)
    {
      if (refPlane == null || toPlane == null) { return null; }

      var plane1 = refPlane.GetPlane();
      var plane2 = toPlane.GetPlane();

      // This placeholder with a zero angle and unit radius is returned when the planes give no
      // intersection line or slice plane.
      AngularDimensionToy dim = new AngularDimensionToy { ArcGeom = { SpanDeg = 0, Radius = 1 } };
      dim.ArcGeom.Frame = plane1.Frame.MakeCopy();

      // FIND SLICE LINE
      LineFactory.MakeLine(plane1, plane2, out Line sliceLine, out string _);
      if (sliceLine == null)
      {
        return dim; //Need general parallel planes angular dimension
      }
      var slicePt = sliceLine.GetMidPoint();

      //FIND SLICE PLANE
      PlaneFactory.MakePlane(sliceLine, sliceLine.GetMidPoint(), out BoundedPlane slicePlane, out string _);
      if (slicePlane == null)
      {
        return dim;
      }

      // MAKE TO VECTORS FOR COMPUTING ANGLES AND RADIUS
      LineFactory.MakeLine(plane1, slicePlane, out Line lineOnRef, out string _);
      LineFactory.MakeLine(plane2, slicePlane, out Line lineOnTo, out string _);

      var toRay1 = lineOnRef.GetMidPoint() - slicePt;
      var toRay2 = lineOnTo.GetMidPoint() - slicePt;

      var angle = toRay1.AngleBetween(toRay2);
      var radius = (toRay1.Length() + toRay2.Length()) / 2;

      AngularDimensionToy dim2 = new AngularDimensionToy { ArcGeom = { SpanDeg = angle, Radius = radius } };
      dim2.ArcGeom.Frame.SetOrigPtXAxisPtXYPlanePt(sliceLine.GetMidPoint(), lineOnRef.GetMidPoint(), lineOnTo.GetMidPoint());

      logger.Trace($"Plane to Plane angle {angle}, radius {radius}");

      return dim2;
    }
    /// <summary>
    /// This behavior generates the actual and nominal angle, and the projected angles in the given frame.
    /// </summary>
    public override CriteriaSet GetCriteriaSetInFrame(NTransform frameOfRef)
    {
      // The parent is not serialized and may be null, in which case there are no criteria.
      if (parentConstruction == null) { return null; }
      var currentActualPP = parentConstruction.GetActualPhysicalToy() as AngularDimensionToy;
      // Invalid toys are treated as absent, so their values come out as null criteria instead of
      // stale numbers.
      if (currentActualPP != null && !currentActualPP.Valid) { currentActualPP = null; }
      var currentNominalPP2 = parentConstruction.GetComputedNominal() as AngularDimensionToy;
      if (currentNominalPP2 != null && !currentNominalPP2.Valid) { currentNominalPP2 = null; }

      CriteriaSet critList = new CriteriaSet();
      CriteriaAngle aEl = new CriteriaAngle
      {
        Name = Strings.Angle,
        Tag = Criteria.Type.AngleBetween,
        Actual = currentActualPP?.ArcGeom.SpanDeg,
        Nominal = currentNominalPP2?.ArcGeom.SpanDeg
      };
      aEl.ComputeDelta();
      critList.Items.Add(aEl);

      NProjectedAngles currentNominalPA = null;
      NProjectedAngles currentActualPA = null;
      if (currentActualPP != null)
      {
        // The copy is flipped, not the actual itself, so the stored actual keeps its own
        // direction.
        AngularDimensionToy AD = new AngularDimensionToy {ArcGeom = currentActualPP.ArcGeom.MakeCopy()};
        if (currentNominalPP2 != null)
        {
          var caxis = AD.GetDirection();
          var naxis = currentNominalPP2.GetDirection();
          var dotProd = caxis.Dot(naxis);
          // A negative dot product means the axes are opposite. Flipping the copy makes the
          // projected angles comparable with the nominal ones.
          if (dotProd < 0)
          {
            AD.ArcGeom.ReverseArcDirection();
          }
        }
        logger.Debug("ACTUAL: ");
        currentActualPA = AD.GetProjectedAngles(frameOfRef, false);
      }
      logger.Debug("NOMINAL:");
      if (currentNominalPP2 != null)
      {
        currentNominalPA = currentNominalPP2.GetProjectedAngles(frameOfRef, false);
      }
      CriteriaAngle ret = new CriteriaAngle
      {
        Name = Strings.Rx_from_Y,
        Tag = Criteria.Type.RxFromY,
        Actual = currentActualPA?.rX,
        Nominal = currentNominalPA?.rX
      };
      ret.ComputeDelta();

      CriteriaAngle ret2 = new CriteriaAngle
      {
        Name = Strings.Ry_from_Z,
        Tag = Criteria.Type.RyFromZ,
        Actual = currentActualPA?.rY,
        Nominal = currentNominalPA?.rY
      };
      ret2.ComputeDelta();

      CriteriaAngle ret3 = new CriteriaAngle
      {
        Name = Strings.Rz_from_X,
        Tag = Criteria.Type.RzFromX,
        Actual = currentActualPA?.rZ,
        Nominal = currentNominalPA?.rZ
      };
      ret3.ComputeDelta();

      critList.Items.Add(ret);
      critList.Items.Add(ret2);
      critList.Items.Add(ret3);
      return critList;
    }

    public override ToleranceSet GenerateDefaultToleranceSet(double lengthTolerance, double angleTolerance, double featureFitTolerance)
    {
      var critList = new ToleranceSet();
      // A zero or negative angle tolerance gives null, and the caller then substitutes an empty
      // set.
      if (angleTolerance > 0)
      {
        critList.SetOrAdd(new ToleranceItem(Criteria.Type.AngleBetween, angleTolerance));
        critList.SetOrAdd(new ToleranceItem(Criteria.Type.RxFromY, angleTolerance));
        critList.SetOrAdd(new ToleranceItem(Criteria.Type.RyFromZ, angleTolerance));
        critList.SetOrAdd(new ToleranceItem(Criteria.Type.RzFromX, angleTolerance));
      }

      if (critList.Any())
      {
        return critList;
      }

      return null;
    }

    public override void PostDeserialize()
    {
      base.PostDeserialize();
      // An older stream may hold base settings, which fail the typed cast and are replaced with
      // defaults, losing the saved values.
      if (TypedSettings == null)
      {
        // null TypedSettings can be created from old DSCollections loading into a newer Assembly.
        Settings = new DimensionBehaviorAngleSettings();
      }
    }
  }


  [Serializable]
  public class DimensionBehaviorAngleSettings : ConstructionBehaviorSettings
  {
    public bool UseOppositeAngle;

    public DimensionBehaviorAngleSettings()
    {
      SetDefaults();
    }

    public DimensionBehaviorAngleSettings(DimensionBehaviorAngleSettings source)
    {
      Set(source);
    }

    /// <summary>
    /// Standard Settings MEMBER fuctions... using operator = won't always work
    /// </summary>
    /// <param name="source"></param>
    public void Set(DimensionBehaviorAngleSettings source)
    {
      base.Set(source);
      UseOppositeAngle = source.UseOppositeAngle;
    }


    /// <summary>
    /// Set the settings to default values. This is the same as Construct but can be called after instances have existed.
    /// It can be overridden by derived classes to reman compatible in case version B introduces memebrs A does not know about
    /// at serialization.
    /// </summary>
    [System.Runtime.Serialization.OnDeserializing]
    new protected void SetDefaults(System.Runtime.Serialization.StreamingContext c = default(System.Runtime.Serialization.StreamingContext))
    {
      base.SetDefaults(c);
      UseOppositeAngle = false;
    }
  }
}
