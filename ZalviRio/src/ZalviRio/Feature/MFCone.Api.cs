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
    public unsafe partial class MFCone
    {
        /// <summary>
        /// Every call throws NotSupportedException, so this partial offers no way to reset the
        /// cone.
        /// </summary>
        public virtual void InitNull()
        {
            throw new NotSupportedException("IMFCone.InitNull is not wrapped in this build.");
        }

        /// <summary>
        /// Passes only the member name to Module1.KernelCall. MatToMult is never read here, so the
        /// matrix reaches no code in this class.
        /// </summary>
        public virtual void Transform(IMMatrix3x4 MatToMult)
        {
            Module1.KernelCall("IMFCone.Transform");
        }

        /// <summary>
        /// Throws before it checks any argument. Through this partial, a cone can be set up only
        /// with Init, which takes a top radius instead of an angle.
        /// </summary>
        public virtual void InitWithAngle( MGPointT<double> iBaseCenter, MGVectorT<double> iNormalDir, double iBaseRadius, double iAngle, double iLength)
        {
            throw new NotSupportedException("IMFCone.InitWithAngle is not wrapped in this build.");
        }

        /// <summary>
        /// Of the five arguments, none is forwarded. KernelCall gets the same fixed name string
        /// whatever base centre, direction, radii or length are given.
        /// </summary>
        public virtual void Init( MGPointT<double> iBaseCenter, MGVectorT<double> iNormalDir, double iBaseRadius, double iSRadius, double iLength)
        {
            Module1.KernelCall("IMFCone.Init");
        }

        /// <summary>
        /// The base-radius and top-radius getters and setters all throw. The bool results of
        /// SetBaseRadius and SetTopRadius are never produced, so no caller can branch on them.
        /// </summary>
        public virtual double GetBaseRadius()
        {
            throw new NotSupportedException("IMFCone.GetBaseRadius is not wrapped in this build.");
        }

        public virtual bool SetBaseRadius(double iRadius)
        {
            throw new NotSupportedException("IMFCone.SetBaseRadius is not wrapped in this build.");
        }

        public virtual double GetTopRadius()
        {
            throw new NotSupportedException("IMFCone.GetTopRadius is not wrapped in this build.");
        }

        public virtual bool SetTopRadius(double iRadius)
        {
            throw new NotSupportedException("IMFCone.SetTopRadius is not wrapped in this build.");
        }

        /// <summary>
        /// Reads no cone data. Its only step before returning is a KernelCall with its own name,
        /// and that call's result is ignored.
        /// </summary>
        public virtual double GetLength()
        {
            Module1.KernelCall("IMFCone.GetLength");
            // default(double) is 0.0. So after Init(base, dir, 2.0, 1.0, 10.0), GetLength still
            // returns 0.0 once KernelCall returns.
            return default;
        }

        /// <summary>
        /// Takes no arguments and changes no field shown here. It forwards only the member name to
        /// KernelCall.
        /// </summary>
        public virtual void Reverse()
        {
            Module1.KernelCall("IMFCone.Reverse");
        }

        /// <summary>
        /// Throws, so the bool that would report whether the length was accepted is never returned.
        /// </summary>
        public virtual bool SetLength(double iLength)
        {
            throw new NotSupportedException("IMFCone.SetLength is not wrapped in this build.");
        }

        /// <summary>
        /// IsAngleNeg, GetAngle and GetAngleDegree all throw. Neither the radian nor the degree
        /// form of the angle is available here.
        /// </summary>
        public virtual bool IsAngleNeg()
        {
            throw new NotSupportedException("IMFCone.IsAngleNeg is not wrapped in this build.");
        }

        public virtual double GetAngle()
        {
            throw new NotSupportedException("IMFCone.GetAngle is not wrapped in this build.");
        }

        public virtual double GetAngleDegree()
        {
            throw new NotSupportedException("IMFCone.GetAngleDegree is not wrapped in this build.");
        }

        /// <summary>
        /// Throws, so no surface value is derived from the radii and length given to Init.
        /// </summary>
        public virtual double GetSurface()
        {
            throw new NotSupportedException("IMFCone.GetSurface is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before it writes _oProjectedPt1 or _oProjectedPt2, so both ref points keep the
        /// caller's values and no intersection count comes back.
        /// </summary>
        public virtual int IntLine3DCone( ref MGPointT<double> _oProjectedPt1, ref MGPointT<double> _oProjectedPt2, MGPointT<double> _iPointToProject, MGVectorT<double> _iVectorDirection)
        {
            throw new NotSupportedException("IMFCone.IntLine3DCone is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before it assigns the ref corner points, which keep their incoming values.
        /// </summary>
        public virtual int GetBoundingBox( ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint)
        {
            throw new NotSupportedException("IMFCone.GetBoundingBox is not wrapped in this build.");
        }

        public virtual short GetHighestPoint( MGVectorT<double> iDirection, ref MGPointT<double> oHighestPnt)
        {
            throw new NotSupportedException("IMFCone.GetHighestPoint is not wrapped in this build.");
        }

        public virtual uint DiscretizeNumber(float DiscValue)
        {
            throw new NotSupportedException("IMFCone.DiscretizeNumber is not wrapped in this build.");
        }

        public virtual float DiscretizeDeviation(uint NbPoint)
        {
            throw new NotSupportedException("IMFCone.DiscretizeDeviation is not wrapped in this build.");
        }

        /// <summary>
        /// Both Discretize overloads throw before they write to DiscretCurve or DiscretPoly,
        /// whether the step is set by a deviation or by a point count.
        /// </summary>
        public virtual short Discretize( float DiscValue, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMFCone.Discretize is not wrapped in this build.");
        }

        public virtual void Discretize( uint NbPoint, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMFCone.Discretize is not wrapped in this build.");
        }

        public virtual double GetMainDimension()
        {
            throw new NotSupportedException("IMFCone.GetMainDimension is not wrapped in this build.");
        }

        /// <summary>
        /// GetBaseCenter and GetTopCenter both throw, so the cone's two end points can't be read
        /// back after Init.
        /// </summary>
        public virtual MGPointT<double> GetBaseCenter()
        {
            throw new NotSupportedException("IMFCone.GetBaseCenter is not wrapped in this build.");
        }

        public virtual MGPointT<double> GetTopCenter()
        {
            throw new NotSupportedException("IMFCone.GetTopCenter is not wrapped in this build.");
        }

        /// <summary>
        /// GetBaseCircle, GetTopCircle and GetCircle all throw. No IMFCircle is created for any
        /// IsoValue.
        /// </summary>
        public virtual IMFCircle GetBaseCircle()
        {
            throw new NotSupportedException("IMFCone.GetBaseCircle is not wrapped in this build.");
        }

        public virtual IMFCircle GetTopCircle()
        {
            throw new NotSupportedException("IMFCone.GetTopCircle is not wrapped in this build.");
        }

        public virtual IMFCircle GetCircle(double IsoValue)
        {
            throw new NotSupportedException("IMFCone.GetCircle is not wrapped in this build.");
        }

        public virtual MGPointT<double> GetClosestVertex(MGPointT<double> iPoint)
        {
            throw new NotSupportedException("IMFCone.GetClosestVertex is not wrapped in this build.");
        }

        /// <summary>
        /// PointDistance, PointDistanceDir and SqPointDistance all throw, whatever projection
        /// direction is supplied, including the null default of SqPointDistance.
        /// </summary>
        public virtual float PointDistance( MGPointT<double> iPoint, bool iCalcIn3D = true, MGPointT<double>? ProjPoint = null, MGVectorT<double>? localNormal = null)
        {
            throw new NotSupportedException("IMFCone.PointDistance is not wrapped in this build.");
        }

        public virtual double PointDistanceDir( MGPointT<double> iPoint, MGVectorT<double> iProjDir)
        {
            throw new NotSupportedException("IMFCone.PointDistanceDir is not wrapped in this build.");
        }

        public virtual double SqPointDistance( MGPointT<double> iPoint, MGVectorT<double>? iProjDir = null)
        {
            throw new NotSupportedException("IMFCone.SqPointDistance is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before it adds to oFeatureTable, so the caller's list is left unchanged.
        /// </summary>
        public virtual void GetBorders( IList<IMGMultiLine> oFeatureTable)
        {
            throw new NotSupportedException("IMFCone.GetBorders is not wrapped in this build.");
        }
    }
}
