/*
 * Declares the contract for a cylinder feature built on IMGFeature. The feature is set up through
 * InitNull, or through Init with a center, an axis direction, a radius and a length. It offers
 * size accessors, geometric queries that report through ref parameters, discretization into a
 * multiline and a polyhedron, and its base and top circles as IMFCircle objects. Several members
 * repeat IMGFeature signatures, so one implicit method in an implementing class satisfies both
 * interfaces.
 */
using System;
using System.Collections.Generic;

using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.PolyLine;
using ZalviRio.Mesh;
using ZalviRio.Point;

namespace ZalviRio.Feature
{
    public interface IMFCylinder : IMGFeature
    {
        void InitNull();
        void Transform(IMMatrix3x4 MatToMult);
        void Init(MGPointT<double> iCenter, MGVectorT<double> iNormalDir, double iRadius,
                double iLength);
        double GetRadius();
        void SetRadius(double iRadius);
        double GetDiameter();
        double GetLength();
        void SetLength(double iLength);
        double GetSurface();
        /// <summary>
        /// The two projected points come back through ref, and the int return is the only status
        /// the caller gets.
        /// </summary>
        int IntLine3DCylinder(ref MGPointT<double> _oProjectedPt1, ref MGPointT<double> _oProjectedPt2,
            MGPointT<double> _iPointToProject, MGVectorT<double> _iVectorDirection);
        int GetBoundingBox(ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint);
        short GetHighestPoint(MGVectorT<double> iDirection, ref MGPointT<double> oHighestPnt);
        UInt32 DiscretizeNumber(float DiscValue);
        float DiscretizeDeviation(UInt32 NbPoint);
        short Discretize(float DiscValue, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly);
        void Discretize(UInt32 NbPoint, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly);
        double GetMainDimension();
        MGPointT<double> GetBaseCenter();
        MGPointT<double> GetTopCenter();
        MGPointT<double> GetGravityCenter();
        IMFCircle GetBaseCircle();
        IMFCircle GetTopCircle();
        MGPointT<double> GetClosestVertex(MGPointT<double> iPoint);
        /// <summary>
        /// ProjPoint and localNormal are optional Nullable structs passed by value and default to
        /// null, so they carry data only into the call.
        /// </summary>
        float PointDistance(MGPointT<double> iPoint, bool iCalcIn3D = true, Nullable<MGPointT<double>> ProjPoint = null,
             Nullable<MGVectorT<double>> localNormal = null);
        void Reverse();
        void GetBorders(System.Collections.Generic.IList<IMGMultiLine> oFeatureTable);
    }
}
