/*
 * Declares the square-slot feature contract, parallel to the round slot. The slot is fitted from a
 * cloud through InitBest or set directly from a center, a normal, an X direction, a length and a
 * width. It then offers length and width accessors, perimeter, main and second dimensions, and the
 * shared geometric queries.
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
    public interface IMFSquareSlot : IMGFeature
    {
        void InitNull();
        /// <summary>
        /// Takes the same optional arguments as the regular-polygon InitBest: an elimination count
        /// defaulting to 0, worst and best clouds, a force value and a progress callback. Only the
        /// cloud and the method are required.
        /// </summary>
        int InitBest(IMGCloud iCloud, MMF_CreateMethod_SquareSlot iMethod, UInt32 iNbPointElim = 0,
          IMGCloud oWorstPoints = null, IMGCloud oBestPoints = null, UInt32 _iForce = 0,
                    ProgressDelegate _iProgressBar = null);
        void Transform(IMMatrix3x4 MatToMult);
        void Init(MGPointT<double> iCenter, MGVectorT<double> iNormalDir, MGVectorT<double> iXDir,
        double iLength, double iWidth);
        double GetLength();
        void SetLength(double iLength);
        double GetWidth();
        void SetWidth(double iWidth);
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
        double GetSecondDimension();
        bool IsPlanar();
        MGPointT<double> GetClosestVertex(MGPointT<double> iPoint);
    }
}
