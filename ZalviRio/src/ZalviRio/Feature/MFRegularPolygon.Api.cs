// Members of the interface this class implements that the wrapper source lacks (lost from the
// decompiled wrapper). Members the jobs use go to the kernel stand-in (which computes nothing and
// returns empty results); the others are not wrapped in this build.
using System;
using System.Collections.Generic;
using ZalviRio;
using ZalviRio.Cloud;
using ZalviRio.Feature;
using ZalviRio.Feature.VWMM;
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.Mesh;
using ZalviRio.Point;
using ZalviRio.PolyLine;
using ZalviRio.Scanner;
using ZalviRio.Security;

namespace ZalviRio.Feature
{
    public unsafe partial class MFRegularPolygon
    {
        /// <summary>
        /// Throws NotSupportedException on every call, so the polygon is never reset through this
        /// member and any job that reaches it stops with that exception.
        /// </summary>
        public virtual void InitNull()
        {
            throw new NotSupportedException("IMFRegularPolygon.InitNull is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before any argument is read. The defaults (no eliminated points, null output
        /// clouds, zero _iForce, no progress callback) therefore play no part, and any clouds
        /// passed in are left untouched.
        /// </summary>
        public virtual int InitBest(IMGCloud iCloud, MMF_CreateMethod_RegularPolygon iMethod, UInt32 iNbPointElim = 0, IMGCloud oWorstPoints = null, IMGCloud oBestPoints = null, UInt32 _iForce = 0, ProgressDelegate _iProgressBar = null)
        {
            throw new NotSupportedException("IMFRegularPolygon.InitBest is not wrapped in this build.");
        }

        /// <summary>
        /// Passes only its member name to Module1.KernelCall. MatToMult is not forwarded, so
        /// nothing about the matrix leaves this method.
        /// </summary>
        public virtual void Transform(IMMatrix3x4 MatToMult)
        {
            Module1.KernelCall("IMFRegularPolygon.Transform");
        }

        /// <summary>
        /// Follows the same pattern as Transform. The centre, both directions, the side count and
        /// the inner diameter are all dropped, and only the member name goes to Module1.KernelCall,
        /// so this method sets no polygon state.
        /// </summary>
        public virtual void Init(MGPointT<double> iCenter, MGVectorT<double> iNormalDir, MGVectorT<double> iXDir, UInt64 iNumberOfSides, double iInnerDiameter)
        {
            Module1.KernelCall("IMFRegularPolygon.Init");
        }

        /// <summary>
        /// Always throws, and so does SetNumberOfSides below. The side count given to Init can be
        /// neither read back nor changed through this class.
        /// </summary>
        public virtual UInt64 GetNumberOfSides()
        {
            throw new NotSupportedException("IMFRegularPolygon.GetNumberOfSides is not wrapped in this build.");
        }

        public virtual void SetNumberOfSides(UInt64 iNumberOfSides)
        {
            throw new NotSupportedException("IMFRegularPolygon.SetNumberOfSides is not wrapped in this build.");
        }

        /// <summary>
        /// Throws unconditionally, like SetInnerDiameter below, so the diameter given to Init
        /// cannot be read or replaced here.
        /// </summary>
        public virtual double GetInnerDiameter()
        {
            throw new NotSupportedException("IMFRegularPolygon.GetInnerDiameter is not wrapped in this build.");
        }

        public virtual void SetInnerDiameter(double iInnerDiameter)
        {
            throw new NotSupportedException("IMFRegularPolygon.SetInnerDiameter is not wrapped in this build.");
        }

        /// <summary>
        /// Throws without computing anything; no perimeter is derived from the side count or the
        /// diameter.
        /// </summary>
        public virtual double GetPerimeter()
        {
            throw new NotSupportedException("IMFRegularPolygon.GetPerimeter is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before the optional ProjPoint and localNormal are looked at, so passing them or
        /// leaving them null makes no difference.
        /// </summary>
        public virtual float PointDistance(MGPointT<double> iPoint, bool iCalcIn3D = true, Nullable<MGPointT<double>> ProjPoint = null, Nullable<MGVectorT<double>> localNormal = null)
        {
            throw new NotSupportedException("IMFRegularPolygon.PointDistance is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before either ref argument is written, so the caller's two points keep whatever
        /// values they had.
        /// </summary>
        public virtual int GetBoundingBox(ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint)
        {
            throw new NotSupportedException("IMFRegularPolygon.GetBoundingBox is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before oHighestPnt is assigned, leaving the caller's point unchanged.
        /// </summary>
        public virtual short GetHighestPoint(MGVectorT<double> iDirection, ref MGPointT<double> oHighestPnt)
        {
            throw new NotSupportedException("IMFRegularPolygon.GetHighestPoint is not wrapped in this build.");
        }

        /// <summary>
        /// Throws for any DiscValue, including zero or negative values, and DiscretizeDeviation
        /// below does the same for any NbPoint.
        /// </summary>
        public virtual UInt32 DiscretizeNumber(float DiscValue)
        {
            throw new NotSupportedException("IMFRegularPolygon.DiscretizeNumber is not wrapped in this build.");
        }

        public virtual float DiscretizeDeviation(UInt32 NbPoint)
        {
            throw new NotSupportedException("IMFRegularPolygon.DiscretizeDeviation is not wrapped in this build.");
        }

        /// <summary>
        /// This float overload receives 0.5f and also any int variable, which has no implicit
        /// conversion to UInt32. A non-negative int constant such as 10 converts better to UInt32
        /// and picks the overload below. Both overloads throw, so only the exception message
        /// differs.
        /// </summary>
        public virtual short Discretize(float DiscValue, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMFRegularPolygon.Discretize is not wrapped in this build.");
        }

        /// <summary>
        /// Throws without touching DiscretCurve or DiscretPoly, so the caller's containers stay as
        /// they were.
        /// </summary>
        public virtual void Discretize(UInt32 NbPoint, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMFRegularPolygon.Discretize is not wrapped in this build.");
        }

        /// <summary>
        /// Always throws, as do IsPlanar and GetClosestVertex below; none of the three reads any
        /// polygon state.
        /// </summary>
        public virtual double GetMainDimension()
        {
            throw new NotSupportedException("IMFRegularPolygon.GetMainDimension is not wrapped in this build.");
        }

        public virtual bool IsPlanar()
        {
            throw new NotSupportedException("IMFRegularPolygon.IsPlanar is not wrapped in this build.");
        }

        public virtual MGPointT<double> GetClosestVertex(MGPointT<double> iPoint)
        {
            throw new NotSupportedException("IMFRegularPolygon.GetClosestVertex is not wrapped in this build.");
        }
    }
}
