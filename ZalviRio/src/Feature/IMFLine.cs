/*
 * Declares the line-feature contract on top of IMGFeature. Four Init overloads take a center plus
 * a direction, a center plus a direction and a length, two end points, or an IMGMultiLine. The
 * remaining members are end-point and length accessors, bounding box, highest point,
 * discretization and distance queries.
 */
using System;

using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.PolyLine;
using ZalviRio.Mesh;
using ZalviRio.Point;

namespace ZalviRio.Feature
{
    public interface IMFLine : IMGFeature
    {
        void InitNull();
        void Transform(IMMatrix3x4 MatToMult);
        void Init(MGPointT<double> iCenter, MGVectorT<double> iNormalDir);
        void Init(MGPointT<double> iCenter, MGVectorT<double> iNormalDir, double iLength);
        /// <summary>
        /// Overload resolution tells this overload from the center-and-direction overload by
        /// argument type, because MGPointT and MGVectorT are distinct types.
        /// </summary>
        void Init(MGPointT<double> iPoint1, MGPointT<double> iPoint2);
        void Init(IMGMultiLine iMultiLine);
        MGPointT<double> GetFirstPoint();
        MGPointT<double> GetLastPoint();
        double GetLength();
        void SetLength(double iLength);
        double GetPerimeter();
        int GetBoundingBox(ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint);
        short GetHighestPoint(MGVectorT<double> iDirection, ref MGPointT<double> oHighestPnt);
        UInt32 DiscretizeNumber(float DiscValue);
        float DiscretizeDeviation(UInt32 NbPoint);
        short Discretize(float DiscValue, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly);
        void Discretize(UInt32 NbPoint, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly);
        double GetMainDimension();
        MGPointT<double> GetClosestVertex(MGPointT<double> iPoint);
        float PointDistance(MGPointT<double> iPoint, bool iCalcIn3D = true, Nullable<MGPointT<double>> ProjPoint = null,
             Nullable<MGVectorT<double>> localNormal = null);
    }
}
