using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using GARSALIA.Optimization;

namespace GARSALIA.Fitting
{
  /// <summary>
  /// This class takes a collection of FitPoints and a projection surface and a solveable and uses a solver to minimize the distance
  /// from offset objective scanned measurements to the projection surface.
  /// Optionally allows for solving for scale etc.
  /// </summary>
  public class FitPointsToObjects : ISolveable
  {
    private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(FitPointsToObjects));
    private readonly IProjectionTarget projection;

    // work vars
    private double internalScale;
    /// <summary>Scaling transformation in instrument frame; the fit.</summary>
    public NScalingTransform FitTrans { get; set; } = new NScalingTransform();

    /// <summary>Position of transform only - scale removed. Set in GetXFromObject</summary>
    private NVector internalPos = new NVector();
    /// <summary>Rotation of transform only - scale removed. Set in GetXFromObject</summary>
    private NAngleVector internalRot = new NAngleVector();

    /// <summary>
    /// The solver works on this object through ISolveable; the points are held by reference, so
    /// each evaluation writes pointTransformed, error and the probe offset fields back into the
    /// caller's list.
    /// </summary>
    public FitPointsToObjects(IList<ObjFitPoint> pts, IProjectionTarget projection)
    {
      this.projection = projection;
      Points = pts;
      VaryScale = false;
      PerturbLength = PerturbAngle = 0.001;
      PerturbScale = 0.0001;
    }

    public IList<ObjFitPoint> Points { get; set; }
    public bool VaryScale { get; set; }
    public double PerturbLength { get; set; }
    public double PerturbAngle { get; set; }
    public double PerturbScale { get; set; }
    public bool UsePointAndNormalInsteadOfProjection { get; set; }
    /// <summary>
    /// Returns the solver's success flag; on failure FitTrans holds whatever the solver last set
    /// through SetObjectFromX.
    /// </summary>
    public bool RunFit(CancellationTokenSource cancelTokenIn = null)
    {
      var ss = new SystemSolver(this);
      return ss.Solve(cancelTokenIn);
    }

    /// <summary>
    /// Statistics come from each point's stored error, so they reflect the last EvaluateSystem call
    /// and are unweighted even when a point's weight is not 1.
    /// </summary>
    public FitResults GetStatistics()
    {
      double[] residuals = GetResiduals();
      var results = new FitResults()
      {
        Rms = residuals.RMS(),
        Max = residuals.MaxAbs(),
        Avg = residuals.AvgAbs(),
        Count = residuals.Length,
      };
      return results;
    }

    private double[] GetResiduals()
    {
      return Points.Select(objFitPoint => objFitPoint.error).ToArray();
    }

    // ----------- ISolveable required interface stuff
    public void EvaluateSystem(double[] rhsResult, bool finalEvaluation = false, CancellationTokenSource cancelToken = null)
    {
      // transform all the points. They are in the nominal surface object coordinate system.
      // pointTransformed is in the measurement frame.
      var transformed = new List<NVector>();
      // Points are mapped into the measurement frame with the current trial transform before
      // projection, because the projection target works in that frame.
      foreach (var fPt in Points)
      {
        // Use the current proposed alignment transform
        FitTrans.Multiply(fPt.point, fPt.pointTransformed);
        // A copy is passed to the projection so it cannot alter the vector held by the fit point.
        transformed.Add(fPt.pointTransformed.MakeCopy());
        cancelToken?.Token.ThrowIfCancellationRequested();
      }

      // now find the distance from each fitpoint to the surface
      List<PointAndNormal> projResults;

      // allow for projection to be skipped if we already have the nominal pt and normal, but this case does not do well for complex surfaces
      if (UsePointAndNormalInsteadOfProjection)
      {
        projResults = ProjectPointsUsingPointAndNormal(Points);
      }
      else // normal case
      {
        // The projection result list must be index-aligned with Points; the loop below reads
        // projResults[p] for each point.
        projResults = projection.ProjectPoints(transformed, cancelToken).ToList();
      }

      cancelToken?.Token.ThrowIfCancellationRequested();

      // now project the points using the nearest point on the surface
      for (int p = 0; p < Points.Count; p++)
      {
        var fPt = Points[p];
        var result = projResults[p]; // ref incar pt and norms. They are in the incar coord system at this point.
        // A failed projection gives a zero residual, so that point pulls the fit neither way, and
        // its stored error keeps its previous value.
        if (result == null)
        {
          // the above method can return null if it fails
          rhsResult[p] = 0;
          continue;
        }

        fPt.probeOffsetInput = new ProbeOffsetCompensationInput()
        {
          probeCenter = fPt.pointTransformed, // in the coordinate system to compare to the yardstick
          probeOffset = fPt.offset,

          projectionResults = result
        };

        // distance from the fit points to the projected points
        fPt.probeOffsetResult = ProbeOffsetHelper.CompensateForProbe(fPt.probeOffsetInput);

        // save results in the fit point
        fPt.error = fPt.probeOffsetResult.signedDistance;

        // Weighting scales the residual seen by the solver only; fPt.error keeps the raw signed
        // distance. For example, an error of 0.02 with weight 3 gives a residual of 0.06.
        if (fPt.weight == 1)
          rhsResult[p] = fPt.error;
        else
          rhsResult[p] = fPt.error * fPt.weight;

        cancelToken?.Token.ThrowIfCancellationRequested();
      }
    }

    /// <summary>
    /// The order must match GetXFromObject: three lengths, three angles, then scale only when
    /// VaryScale is set.
    /// </summary>
    public void GetPerturbationValues(double[] dx)
    {
      int idx = 0;
      dx[idx++] = PerturbLength;
      dx[idx++] = PerturbLength;
      dx[idx++] = PerturbLength;

      dx[idx++] = PerturbAngle;
      dx[idx++] = PerturbAngle;
      dx[idx++] = PerturbAngle;
      if (VaryScale)
        dx[idx++] = PerturbScale;
    }

    public void GetSystemSize(out int variablesX, out int equationsRHS)
    {
      // Six variables without scale and seven with it; each point gives one equation.
      variablesX = VaryScale ? 7 : 6; // 3 pos, 3 angle + 1 scale
      equationsRHS = Points.Count;
    }

    /// <summary>
    /// This must run before SetObjectFromX, which starts from internalScale and the stored position
    /// and rotation. Without VaryScale, the scale found here is held fixed for the whole solve.
    /// </summary>
    public void GetXFromObject(double[] x)
    {
      // we assume this is called once before the call to EvaluateSystem
      // see internalPos and internalRot

      // remove scale. The results depend on the problem being solved.
      // if we are not allowing scale, it is always 1.0. If we are allowing scale then it will be solved as a variable.
      var t = new NScalingTransform(FitTrans);
      // Scale is taken out first so that translation and rotation are read from an unscaled
      // transform.
      internalScale = t.RemoveScale();
      internalPos = t.GetTranslation();
      internalRot = t.GetRotation();

      int idx = 0;
      x[idx++] = internalPos.x;
      x[idx++] = internalPos.y;
      x[idx++] = internalPos.z;
      x[idx++] = internalRot.rX;
      x[idx++] = internalRot.rY;
      x[idx++] = internalRot.rZ;
      if (VaryScale)
        x[idx++] = internalScale;
    }

    /// <summary>During solution, restores the transform based on the input values</summary>
    /// <param name="x"></param>
    public void SetObjectFromX(double[] x)
    {
      // start with the original position and rot and add as appropriate
      // Start with the scale from the initial guess, could be a user defined guess. 
      var pos = new NVector(internalPos);
      var rot = new NAngleVector(internalRot);
      double scale = internalScale;

      // use a read index and update the variables
      int rdIdx = 0;
      // The read order mirrors GetXFromObject, so x[0..2] is position, x[3..5] is rotation and
      // x[6] is scale.
      pos.x = x[rdIdx++];
      pos.y = x[rdIdx++];
      pos.z = x[rdIdx++];
      rot.rX = x[rdIdx++];
      rot.rY = x[rdIdx++];
      rot.rZ = x[rdIdx++];
      if (VaryScale)
        scale = x[rdIdx++];

      // Scale is inserted after translation and rotation are set, which rebuilds the scaled
      // transform from the unscaled parts.
      FitTrans.SetTranslation(pos);
      FitTrans.SetRotation(rot);
      FitTrans.InsertScale(scale);
    }

    // this fast projection algorithm is maybe only good for computed points. 
    private List<PointAndNormal> ProjectPointsUsingPointAndNormal(IList<ObjFitPoint> pts)
    {
      var results = new List<PointAndNormal>();
      foreach (var pt in pts)
      {
        // most of our points don't have normals
        if (pt.nominalPtAndNormal?.point == null || pt.nominalPtAndNormal?.normal == null)
        {
          results.Add(null);
          continue;
        }

        var plane = new Plane();
        // The tangent plane at the nominal point stands in for the surface, so this is only exact
        // where the surface is locally flat.
        plane.Frame.SetOriginAndZAxis(pt.nominalPtAndNormal.point, pt.nominalPtAndNormal.normal);

        // place point along surface normal at zero
        results.Add(plane.ProjectPoint(pt.pointTransformed));
      }

      return results;
    }
  }
}
