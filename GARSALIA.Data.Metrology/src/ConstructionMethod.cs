/*
 * Declares two enums: one names characteristics that can carry a dimension, the other names the
 * ways a geometry construction can be built. Both use implicit values, so None and Unknown are
 * zero and therefore the default value of each enum.
 */
using System.Xml.Serialization;

using GARSALIA.Core;
using GARSALIA.Geometry;
 
namespace GARSALIA.Data.Metrology
{
    public enum DimensionableCharacteristicID
    {
        None,
        LeaderLine,
        Width,
        Length,
        Diameter,
        SpanAngle,
        IncludedAngle,
        MinorAxis,
        MajorAxis,
        DetailStringA, ImportID
    }

    /// <summary>
    /// Each member's number is its position in the list, so inserting a member anywhere but the end
    /// changes the number of every member after it.
    /// </summary>
    public enum ConstructionMethod
    {
        Unknown,
        Auto,
        FitToPoints,
        FitToCloud,
        SinglePointCircle,
        ExtractFromCloud,
        CylinderPlaneIntersection,
        ConePlaneIntersection,
        PlanePlaneIntersection,
        LineProjectedToPlane,
        MutualPerpendicular,
        BetweenPointAndLine,
        BetweenPointAndIPlanar,
        FromObjectAxis,
        LineLineBisector,
        ParallelThroughPoint,
        PlanePlaneBisector,
        PointAndDirection,
        OffsetPlane,
        FromObject,
        SinglePoint,
        LinePlaneIntersection,
        ThreePlaneIntersection,
        PointProjectedToLine,
        LineLineMutualPerpMidpoint,
        ObjectMidPoint,
        PlanarLineLineIntersection,
        CopyPoints,
        ProjectPoints,
        ConeCylinderIntersection,
        MeasuredSinglePoint, Nominal, AlgoCircle, Target, FitToExtractedEdgePoints, FitToCloudVertices, FitWithDeviationPoints, SinglePointWithAxis, MultiplePointWithAxis, ProjectedLineAlongProbingVector, Geometric_BestFitPlaneBetweenIntersectingPlanes, Geometric_BestFitPlaneFromPoints_Box_Cylinder_Ellipse__ExtractedPlaneOffsetFromCone
    }
}
