/*
 * Declares the round-slot feature contract. The slot is fitted from a cloud with InitBest or set
 * from a center, a normal, an X direction, a length and a width. It exposes its dimensions, its
 * two end centers, its end circles as IMFCircle objects, its perimeter and circumference, and the
 * shared bounding, distance and discretization queries.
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
    public interface IMFRoundSlot : IMGFeature
    {
        void InitNull();
        /// <summary>
        /// Unlike InitBest on the regular polygon and square slot, this one takes no elimination
        /// count, force value or progress callback, only the optional worst and best clouds.
        /// </summary>
        int InitBest(IMGCloud iCloud, MMF_CreateMethod_RoundSlot iMethod, IMGCloud WorstPoints = null,
          IMGCloud BestPoints = null);
        void Transform(IMMatrix3x4 MatToMult);
        void Init(MGPointT<double> iCenter, MGVectorT<double> iNormalDir, MGVectorT<double> iXDir,
        double iLength, double iWidth);
        double GetLength();
        void SetLength(double iLength);
        double GetWidth();
        void SetWidth(double iWidth);
        float PointDistance(MGPointT<double> iPoint, bool iCalcIn3D = true, Nullable<MGPointT<double>> ProjPoint = null,
                Nullable<MGVectorT<double>> localNormal = null);
        int GetBoundingBox(ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint);
        short GetHighestPoint(MGVectorT<double> iDirection, ref MGPointT<double> oHighestPnt);
        UInt32 DiscretizeNumber(float DiscValue);
        float DiscretizeDeviation(UInt32 NbPoint);
        short Discretize(float DiscValue, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly);
        void Discretize(UInt32 NbPoint, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly);
        double GetMainDimension();
        double GetSecondDimension();
        MGPointT<double> GetCenterA();
        MGPointT<double> GetCenterB();
        IMFCircle GetCircleA();
        IMFCircle GetCircleB();
        double GetCircumference();
        double GetPerimeter();
        bool IsPlanar();
        MGPointT<double> GetClosestVertex(MGPointT<double> iPoint);
    }
}
