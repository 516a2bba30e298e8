/*
 * Declares the regular-polygon feature contract. The polygon is either fitted from a point cloud
 * through InitBest or set directly from a center, a normal, an X direction, a side count and an
 * inner diameter. It can then be queried for diameters, perimeter, distances, bounds and
 * discretized shapes.
 */
using System;

using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.PolyLine;
using ZalviRio.Mesh;
using ZalviRio.Cloud;
using ZalviRio.Point;

namespace ZalviRio.Feature
{
    public interface IMFRegularPolygon : IMGFeature
    {
        void InitNull();
        /// <summary>
        /// Only iCloud and iMethod are required. iNbPointElim and _iForce default to 0, and the
        /// worst and best clouds and the progress callback default to null.
        /// </summary>
        int InitBest(IMGCloud iCloud, MMF_CreateMethod_RegularPolygon iMethod, UInt32 iNbPointElim = 0,
          IMGCloud oWorstPoints = null, IMGCloud oBestPoints = null, UInt32 _iForce = 0,
                    ProgressDelegate _iProgressBar = null);
        void Transform(IMMatrix3x4 MatToMult);
        /// <summary>
        /// The side count is UInt64, so a negative count cannot be passed.
        /// </summary>
        void Init(MGPointT<double> iCenter, MGVectorT<double> iNormalDir, MGVectorT<double> iXDir,
                UInt64 iNumberOfSides, double iInnerDiameter);
        UInt64 GetNumberOfSides();
        void SetNumberOfSides(UInt64 iNumberOfSides);
        double GetInnerDiameter();
        double GetOuterDiameter();
        void SetInnerDiameter(double iInnerDiameter);
        double GetPerimeter();
        float PointDistance(MGPointT<double> iPoint, bool iCalcIn3D = true, Nullable<MGPointT<double>> ProjPoint = null,
                Nullable<MGVectorT<double>> localNormal = null);
        int GetBoundingBox(ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint);
        short GetHighestPoint(MGVectorT<double> iDirection, ref MGPointT<double> oHighestPnt);
        UInt32 DiscretizeNumber(float DiscValue);
        float DiscretizeDeviation(UInt32 NbPoint);
        short Discretize(float DiscValue, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly);
        void Discretize(UInt32 NbPoint, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly);
        double GetMainDimension();
        bool IsPlanar();
        MGPointT<double> GetClosestVertex(MGPointT<double> iPoint);
    }
}
