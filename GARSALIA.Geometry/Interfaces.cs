using System.Collections.Generic;
using System.Threading;
using GARSALIA.Core;

namespace GARSALIA.Geometry
{
    /// <summary>Something measured points can be projected onto (a shape, a CAD model, a mesh).</summary>
    public interface IProjectionTarget
    {
        /// <summary>One result per input point, in order; an entry is null where no projection exists.</summary>
        IList<PointAndNormal> ProjectPoints(IList<NVector> measuredPts, CancellationTokenSource cancelToken = null);

        /// <summary>The projection of one point; null where there is none.</summary>
        PointAndNormal ProjectPoint(NVector measuredPt);
    }

    public static class ProjectionTargetExtensions
    {
        /// <summary>ProjectPoints done one point at a time through ProjectPoint.</summary>
        public static IList<PointAndNormal> ProjectPointsUsingSingle(this IProjectionTarget target, IList<NVector> measuredPts,
                                                                     CancellationTokenSource cancelToken = null)
        {
            var result = new List<PointAndNormal>(measuredPts?.Count ?? 0);
            if (measuredPts == null) return result;
            foreach (var pt in measuredPts)
            {
                cancelToken?.Token.ThrowIfCancellationRequested();
                result.Add(pt == null ? null : target.ProjectPoint(pt));
            }
            return result;
        }

        /// <summary>ProjectPoint done through ProjectPoints with a one-point list.</summary>
        public static PointAndNormal ProjectPointUsingMultiple(this IProjectionTarget target, NVector measuredPt)
        {
            var result = target.ProjectPoints(new List<NVector> { measuredPt });
            return result != null && result.Count > 0 ? result[0] : null;
        }
    }

    /// <summary>A shape with a main direction (axis or normal).</summary>
    public interface IDirection
    {
        NUnitVector GetDirection();
        void ReverseDirection();
    }

    /// <summary>A shape that reduces to one characteristic point (centre, origin).</summary>
    public interface IPointReducible
    {
        NVector GetReduciblePoint();
    }

    public interface IRadius
    {
        double Radius { get; set; }
    }

    public interface ILength
    {
        double Length { get; set; }
    }

    /// <summary>A shape lying in, or defining, a plane.</summary>
    public interface IPlanar
    {
        Plane GetPlane();

        /// <summary>Turns the plane normal around (the X axis is kept).</summary>
        void ReverseNormalDirection();
    }

    /// <summary>A shape with an axis that can be given as a ray (start, direction, length).</summary>
    public interface IRay
    {
        Ray GetRay();
    }

    /// <summary>
    /// Point projection done by an outside geometry library (units of the caller given by the profile).
    /// </summary>
    public interface IGeometryMathProvider
    {
        bool ProjectPointToEllipse(Ellipse ellipse, NVector ptIn, UnitsProfile unitsProfile, out NVector projPt, out NUnitVector projNormal);
        bool ProjectPointToSlot(Slot slot, NVector ptIn, UnitsProfile unitsProfile, out NVector projPt, out NUnitVector projNormal);
        bool ProjectPointToCone(Cone cone, NVector ptIn, UnitsProfile unitsProfile, out NVector projPt, out NUnitVector projNormal);
        bool ProjectPointToTorus(Torus torus, NVector ptIn, UnitsProfile unitsProfile, out NVector projPt, out NUnitVector projNormal);
    }
}
