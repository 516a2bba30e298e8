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
    public unsafe partial class MFLine
    {
        /// <summary>
        /// Every call throws NotSupportedException, so this partial can't reset the line.
        /// </summary>
        public virtual void InitNull()
        {
            throw new NotSupportedException("IMFLine.InitNull is not wrapped in this build.");
        }

        /// <summary>
        /// Forwards only the member name to Module1.KernelCall. MatToMult is never read here.
        /// </summary>
        public virtual void Transform(IMMatrix3x4 MatToMult)
        {
            Module1.KernelCall("IMFLine.Transform");
        }

        /// <summary>
        /// The compiler picks among the three Init overloads by argument types: a point and a
        /// vector select this one, and two points select the point-to-point form. Every overload
        /// sends the same "IMFLine.Init" string, so KernelCall can't tell which one ran.
        /// </summary>
        public virtual void Init(MGPointT<double> iCenter, MGVectorT<double> iNormalDir)
        {
            Module1.KernelCall("IMFLine.Init");
        }

        /// <summary>
        /// Adds iLength to the point-and-direction form. As with the other overloads, none of the
        /// arguments reaches KernelCall.
        /// </summary>
        public virtual void Init(MGPointT<double> iCenter, MGVectorT<double> iNormalDir, double iLength)
        {
            Module1.KernelCall("IMFLine.Init");
        }

        /// <summary>
        /// Neither end point is forwarded, so Init(p, p) with equal points takes the same path as
        /// any other pair.
        /// </summary>
        public virtual void Init(MGPointT<double> iPoint1, MGPointT<double> iPoint2)
        {
            Module1.KernelCall("IMFLine.Init");
        }

        /// <summary>
        /// GetFirstPoint and GetLastPoint both throw, so the end points given to Init can't be read
        /// back.
        /// </summary>
        public virtual MGPointT<double> GetFirstPoint()
        {
            throw new NotSupportedException("IMFLine.GetFirstPoint is not wrapped in this build.");
        }

        public virtual MGPointT<double> GetLastPoint()
        {
            throw new NotSupportedException("IMFLine.GetLastPoint is not wrapped in this build.");
        }

        /// <summary>
        /// Reads no line data. It calls KernelCall with its own name and ignores that call's
        /// result.
        /// </summary>
        public virtual double GetLength()
        {
            Module1.KernelCall("IMFLine.GetLength");
            // default(double) is 0.0. So Init(p1, p2) with points 4.0 apart still gives
            // GetLength() == 0.0 once KernelCall returns.
            return default;
        }

        /// <summary>
        /// SetLength and GetPerimeter both throw, so neither the extent nor the perimeter can be
        /// handled through this class.
        /// </summary>
        public virtual void SetLength(double iLength)
        {
            throw new NotSupportedException("IMFLine.SetLength is not wrapped in this build.");
        }

        public virtual double GetPerimeter()
        {
            throw new NotSupportedException("IMFLine.GetPerimeter is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before it writes TheLowerPoint or TheUpperPoint, which keep the caller's values.
        /// </summary>
        public virtual int GetBoundingBox(ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint)
        {
            throw new NotSupportedException("IMFLine.GetBoundingBox is not wrapped in this build.");
        }

        public virtual short GetHighestPoint(MGVectorT<double> iDirection, ref MGPointT<double> oHighestPnt)
        {
            throw new NotSupportedException("IMFLine.GetHighestPoint is not wrapped in this build.");
        }

        /// <summary>
        /// DiscretizeNumber, DiscretizeDeviation and both Discretize overloads throw before they
        /// produce a count, a deviation or any output in DiscretCurve or DiscretPoly.
        /// </summary>
        public virtual UInt32 DiscretizeNumber(float DiscValue)
        {
            throw new NotSupportedException("IMFLine.DiscretizeNumber is not wrapped in this build.");
        }

        public virtual float DiscretizeDeviation(UInt32 NbPoint)
        {
            throw new NotSupportedException("IMFLine.DiscretizeDeviation is not wrapped in this build.");
        }

        public virtual short Discretize(float DiscValue, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMFLine.Discretize is not wrapped in this build.");
        }

        public virtual void Discretize(UInt32 NbPoint, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMFLine.Discretize is not wrapped in this build.");
        }

        public virtual double GetMainDimension()
        {
            throw new NotSupportedException("IMFLine.GetMainDimension is not wrapped in this build.");
        }

        public virtual MGPointT<double> GetClosestVertex(MGPointT<double> iPoint)
        {
            throw new NotSupportedException("IMFLine.GetClosestVertex is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before iPoint, ProjPoint or localNormal is used, whatever iCalcIn3D holds.
        /// </summary>
        public virtual float PointDistance(MGPointT<double> iPoint, bool iCalcIn3D = true, Nullable<MGPointT<double>> ProjPoint = null, Nullable<MGVectorT<double>> localNormal = null)
        {
            throw new NotSupportedException("IMFLine.PointDistance is not wrapped in this build.");
        }
    }
}
