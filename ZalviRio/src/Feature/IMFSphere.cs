/*
 * Declares the sphere feature contract. A sphere is set up from a center and a radius, and the
 * radius can be read or changed. It also exposes its surface and the shared distance, bounding
 * box, highest-point, discretization and closest-vertex queries.
 */
using System;

using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.PolyLine;
using ZalviRio.Mesh;
using ZalviRio.Point;

namespace ZalviRio.Feature
{
    public interface IMFSphere : IMGFeature
    {
        void InitNull();
        void Transform(IMMatrix3x4 MatToMult);
        /// <summary>
        /// No direction is passed, so this setup depends only on a point and a radius, unlike the
        /// cylinder and slot Init members.
        /// </summary>
        void Init(MGPointT<double> iCenter, double iRadius);
        double GetRadius();
        void SetRadius(double iRadius);
        double GetSurface();
        float PointDistance(MGPointT<double> iPoint, bool iCalcIn3D = true, Nullable<MGPointT<double>> ProjPoint = null,
                Nullable<MGVectorT<double>> localNormal = null);
        int GetBoundingBox(ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint);
        short GetHighestPoint(MGVectorT<double> iDirection, ref MGPointT<double> oHighestPnt);
        UInt32 DiscretizeNumber(float DiscValue);
        float DiscretizeDeviation(UInt32 NbPoint);
        short Discretize(float DiscValue, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly);
        void Discretize(UInt32 NbPoint, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly);
        MGPointT<double> GetClosestVertex(MGPointT<double> iPoint);
    }

}
