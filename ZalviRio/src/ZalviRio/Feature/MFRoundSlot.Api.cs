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
    public unsafe partial class MFRoundSlot
    {
        /// <summary>
        /// Throws NotSupportedException on every call, so the slot cannot be reset through this
        /// member.
        /// </summary>
        public virtual void InitNull()
        {
            throw new NotSupportedException("IMFRoundSlot.InitNull is not wrapped in this build.");
        }

        /// <summary>
        /// Only the member name reaches Module1.KernelCall. MatToMult is not passed on, so this
        /// method does not change the slot's geometry.
        /// </summary>
        public virtual void Transform(IMMatrix3x4 MatToMult)
        {
            Module1.KernelCall("IMFRoundSlot.Transform");
        }

        /// <summary>
        /// Centre, normal, X direction, length and width are all discarded, and only the member
        /// name is forwarded. A later GetLength or GetWidth therefore cannot reflect these values.
        /// </summary>
        public virtual void Init(MGPointT<double> iCenter, MGVectorT<double> iNormalDir, MGVectorT<double> iXDir, double iLength, double iWidth)
        {
            Module1.KernelCall("IMFRoundSlot.Init");
        }

        /// <summary>
        /// Unlike SetLength, this getter does not throw, so a job that calls it keeps running.
        /// </summary>
        public virtual double GetLength()
        {
            Module1.KernelCall("IMFRoundSlot.GetLength");
            // Returns default, 0.0, whatever Module1.KernelCall does, because nothing from that
            // call feeds the result. For example, Init with length 40 still reads back as 0.0
            // here.
            return default;
        }

        /// <summary>
        /// Always throws, so Init is the only member that takes a length, and Init stores none.
        /// </summary>
        public virtual void SetLength(double iLength)
        {
            throw new NotSupportedException("IMFRoundSlot.SetLength is not wrapped in this build.");
        }

        /// <summary>
        /// Has the same shape as GetLength: it passes the name to Module1.KernelCall and then
        /// yields 0.0.
        /// </summary>
        public virtual double GetWidth()
        {
            Module1.KernelCall("IMFRoundSlot.GetWidth");
            return default;
        }

        /// <summary>
        /// Throws on every call; this class never stores a width.
        /// </summary>
        public virtual void SetWidth(double iWidth)
        {
            throw new NotSupportedException("IMFRoundSlot.SetWidth is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before the optional projection point and local normal are inspected.
        /// </summary>
        public virtual float PointDistance(MGPointT<double> iPoint, bool iCalcIn3D = true, Nullable<MGPointT<double>> ProjPoint = null, Nullable<MGVectorT<double>> localNormal = null)
        {
            throw new NotSupportedException("IMFRoundSlot.PointDistance is not wrapped in this build.");
        }

        /// <summary>
        /// Neither ref point is written before the exception, so the caller keeps its prior values.
        /// </summary>
        public virtual int GetBoundingBox(ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint)
        {
            throw new NotSupportedException("IMFRoundSlot.GetBoundingBox is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before oHighestPnt is assigned.
        /// </summary>
        public virtual short GetHighestPoint(MGVectorT<double> iDirection, ref MGPointT<double> oHighestPnt)
        {
            throw new NotSupportedException("IMFRoundSlot.GetHighestPoint is not wrapped in this build.");
        }

        /// <summary>
        /// Throws for every DiscValue, zero included, and DiscretizeDeviation below does the same
        /// for every NbPoint.
        /// </summary>
        public virtual UInt32 DiscretizeNumber(float DiscValue)
        {
            throw new NotSupportedException("IMFRoundSlot.DiscretizeNumber is not wrapped in this build.");
        }

        public virtual float DiscretizeDeviation(UInt32 NbPoint)
        {
            throw new NotSupportedException("IMFRoundSlot.DiscretizeDeviation is not wrapped in this build.");
        }

        /// <summary>
        /// This float overload receives arguments like 0.2f or an int variable. A non-negative int
        /// constant such as 16 prefers the UInt32 overload below. Either path throws.
        /// </summary>
        public virtual short Discretize(float DiscValue, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMFRoundSlot.Discretize is not wrapped in this build.");
        }

        public virtual void Discretize(UInt32 NbPoint, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMFRoundSlot.Discretize is not wrapped in this build.");
        }

        /// <summary>
        /// Throws; neither the main nor the second dimension is derived from the length and width
        /// here.
        /// </summary>
        public virtual double GetMainDimension()
        {
            throw new NotSupportedException("IMFRoundSlot.GetMainDimension is not wrapped in this build.");
        }

        public virtual double GetSecondDimension()
        {
            throw new NotSupportedException("IMFRoundSlot.GetSecondDimension is not wrapped in this build.");
        }

        /// <summary>
        /// Both GetCenterA and GetCenterB throw, so neither returns a point.
        /// </summary>
        public virtual MGPointT<double> GetCenterA()
        {
            throw new NotSupportedException("IMFRoundSlot.GetCenterA is not wrapped in this build.");
        }

        public virtual MGPointT<double> GetCenterB()
        {
            throw new NotSupportedException("IMFRoundSlot.GetCenterB is not wrapped in this build.");
        }

        /// <summary>
        /// Both GetCircleA and GetCircleB throw before any IMFCircle is produced, so no circle
        /// object is ever returned.
        /// </summary>
        public virtual IMFCircle GetCircleA()
        {
            throw new NotSupportedException("IMFRoundSlot.GetCircleA is not wrapped in this build.");
        }

        public virtual IMFCircle GetCircleB()
        {
            throw new NotSupportedException("IMFRoundSlot.GetCircleB is not wrapped in this build.");
        }

        /// <summary>
        /// Throws, as do GetPerimeter, IsPlanar and GetClosestVertex below; none of them reads slot
        /// state.
        /// </summary>
        public virtual double GetCircumference()
        {
            throw new NotSupportedException("IMFRoundSlot.GetCircumference is not wrapped in this build.");
        }

        public virtual double GetPerimeter()
        {
            throw new NotSupportedException("IMFRoundSlot.GetPerimeter is not wrapped in this build.");
        }

        public virtual bool IsPlanar()
        {
            throw new NotSupportedException("IMFRoundSlot.IsPlanar is not wrapped in this build.");
        }

        public virtual MGPointT<double> GetClosestVertex(MGPointT<double> iPoint)
        {
            throw new NotSupportedException("IMFRoundSlot.GetClosestVertex is not wrapped in this build.");
        }
    }
}
