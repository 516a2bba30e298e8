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
    public unsafe partial class MFCircle
    {
        /// <summary>
        /// Every call throws NotSupportedException, so nothing in this partial resets the circle.
        /// </summary>
        public virtual void InitNull()
        {
            throw new NotSupportedException("IMFCircle.InitNull is not wrapped in this build.");
        }

        /// <summary>
        /// Only the member name reaches Module1.KernelCall. MatToMult is never read here, so any
        /// effect of a transform rests on what KernelCall does with that name.
        /// </summary>
        public virtual void Transform(IMMatrix3x4 MatToMult)
        {
            Module1.KernelCall("IMFCircle.Transform");
        }

        /// <summary>
        /// None of iCenter, iNormalDir or iRadius is passed on. Module1.KernelCall receives only
        /// the string that names this member.
        /// </summary>
        public virtual void Init( MGPointT<double> iCenter, MGVectorT<double> iNormalDir, double iRadius)
        {
            Module1.KernelCall("IMFCircle.Init");
        }

        public virtual double GetPerimeter()
        {
            throw new NotSupportedException("IMFCircle.GetPerimeter is not wrapped in this build.");
        }

        /// <summary>
        /// Gets its result without reading any circle data. It calls Module1.KernelCall with its
        /// own name and ignores anything that call produces.
        /// </summary>
        public virtual double GetRadius()
        {
            Module1.KernelCall("IMFCircle.GetRadius");
            // default(double) is 0.0. So once KernelCall returns, Init(center, normal, 5.0)
            // followed by GetRadius() still yields 0.0.
            return default;
        }

        public virtual double GetSweepAngle()
        {
            throw new NotSupportedException("IMFCircle.GetSweepAngle is not wrapped in this build.");
        }

        public virtual void SetSweepAngle(double _iSweepAngle)
        {
            throw new NotSupportedException("IMFCircle.SetSweepAngle is not wrapped in this build.");
        }

        /// <summary>
        /// The 0.5f default applies only at call sites that leave out the argument. The method
        /// throws NotSupportedException for any value.
        /// </summary>
        public virtual MGPointT<double> GetPointAt(float iLinearDist = 0.5f)
        {
            throw new NotSupportedException("IMFCircle.GetPointAt is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before iPoint, ProjPoint or localNormal is looked at, whatever iCalcIn3D says.
        /// </summary>
        public virtual float PointDistance( MGPointT<double> iPoint, bool iCalcIn3D = true, MGPointT<double>? ProjPoint = null, MGVectorT<double>? localNormal = null)
        {
            throw new NotSupportedException("IMFCircle.PointDistance is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before it assigns TheLowerPoint or TheUpperPoint, so the ref arguments keep the
        /// values the caller put in.
        /// </summary>
        public virtual int GetBoundingBox( ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint)
        {
            throw new NotSupportedException("IMFCircle.GetBoundingBox is not wrapped in this build.");
        }

        public virtual short GetHighestPoint( MGVectorT<double> iDirection, ref MGPointT<double> oHighestPnt)
        {
            throw new NotSupportedException("IMFCircle.GetHighestPoint is not wrapped in this build.");
        }

        /// <summary>
        /// DiscretizeNumber and DiscretizeDeviation both throw, so a point count and a deviation
        /// can't be derived from each other through this class.
        /// </summary>
        public virtual uint DiscretizeNumber(float DiscValue)
        {
            throw new NotSupportedException("IMFCircle.DiscretizeNumber is not wrapped in this build.");
        }

        public virtual float DiscretizeDeviation(uint NbPoint)
        {
            throw new NotSupportedException("IMFCircle.DiscretizeDeviation is not wrapped in this build.");
        }

        /// <summary>
        /// Both Discretize overloads throw before they write to DiscretCurve or DiscretPoly: this
        /// one, driven by a deviation and returning short, and the void one driven by a point
        /// count. Containers passed in are left as they were.
        /// </summary>
        public virtual short Discretize( float DiscValue, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMFCircle.Discretize is not wrapped in this build.");
        }

        public virtual void Discretize( uint NbPoint, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMFCircle.Discretize is not wrapped in this build.");
        }

        public virtual double GetMainDimension()
        {
            throw new NotSupportedException("IMFCircle.GetMainDimension is not wrapped in this build.");
        }

        public virtual bool IsPlanar()
        {
            throw new NotSupportedException("IMFCircle.IsPlanar is not wrapped in this build.");
        }

        public virtual MGPointT<double> GetClosestVertex(MGPointT<double> iPoint)
        {
            throw new NotSupportedException("IMFCircle.GetClosestVertex is not wrapped in this build.");
        }
    }
}
