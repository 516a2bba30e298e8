/*
 * Declares the surface-point feature contract. A surface point is set from a center, a normal
 * direction and a length, and has length accessors plus the shared bounding box, discretization,
 * closest-vertex and distance queries. Unlike the other IMF interfaces here, it does not redeclare
 * GetHighestPoint.
 */
using System;

using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.PolyLine;
using ZalviRio.Mesh;
using ZalviRio.Point;

namespace ZalviRio.Feature
{
    public interface IMFSurfacePoint : IMGFeature
    {
        void InitNull();
        void Transform(IMMatrix3x4 MatToMult);
        void Init(MGPointT<double> iCenter, MGVectorT<double> iNormalDir, double iLength);
        double GetLength();
        void SetLength(double iLength);
        int GetBoundingBox(ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint);
        UInt32 DiscretizeNumber(float DiscValue);
        float DiscretizeDeviation(UInt32 NbPoint);
        short Discretize(float DiscValue, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly);
        void Discretize(UInt32 NbPoint, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly);
        double GetMainDimension();
        bool IsPlanar();
        /// <summary>
        /// The parameter is named Point2Set, but the signature matches IMGFeature.GetClosestVertex,
        /// so one method serves both.
        /// </summary>
        MGPointT<double> GetClosestVertex(MGPointT<double> Point2Set);
        float PointDistance(MGPointT<double> iPoint, bool iCalcIn3D = true, Nullable<MGPointT<double>> ProjPoint = null, Nullable<MGVectorT<double>> localNormal = null);
    }
}
