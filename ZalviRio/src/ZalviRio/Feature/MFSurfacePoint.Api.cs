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
    public unsafe partial class MFSurfacePoint
    {
        /// <summary>
        /// Throws on every call, so this member cannot be used to reset the point.
        /// </summary>
        public virtual void InitNull()
        {
            throw new NotSupportedException("IMFSurfacePoint.InitNull is not wrapped in this build.");
        }

        /// <summary>
        /// Only the member name reaches Module1.KernelCall; the matrix is not forwarded.
        /// </summary>
        public virtual void Transform(IMMatrix3x4 MatToMult)
        {
            Module1.KernelCall("IMFSurfacePoint.Transform");
        }

        /// <summary>
        /// Centre, normal and length are all discarded, and only the name is forwarded, so this
        /// method keeps no state.
        /// </summary>
        public virtual void Init(MGPointT<double> iCenter, MGVectorT<double> iNormalDir, double iLength)
        {
            Module1.KernelCall("IMFSurfacePoint.Init");
        }

        /// <summary>
        /// Unlike SetLength, this getter returns instead of throwing, so a job that reads it keeps
        /// running.
        /// </summary>
        public virtual double GetLength()
        {
            Module1.KernelCall("IMFSurfacePoint.GetLength");
            // Returns default, 0.0, whatever length was given to Init. For example, Init with
            // length 5 reads back as 0.0.
            return default;
        }

        /// <summary>
        /// Throws, so the length cannot be changed after Init.
        /// </summary>
        public virtual void SetLength(double iLength)
        {
            throw new NotSupportedException("IMFSurfacePoint.SetLength is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before either ref point is assigned, so the caller's values survive.
        /// </summary>
        public virtual int GetBoundingBox(ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint)
        {
            throw new NotSupportedException("IMFSurfacePoint.GetBoundingBox is not wrapped in this build.");
        }

        /// <summary>
        /// Throws for any DiscValue, zero included, and DiscretizeDeviation below does the same for
        /// any NbPoint.
        /// </summary>
        public virtual UInt32 DiscretizeNumber(float DiscValue)
        {
            throw new NotSupportedException("IMFSurfacePoint.DiscretizeNumber is not wrapped in this build.");
        }

        public virtual float DiscretizeDeviation(UInt32 NbPoint)
        {
            throw new NotSupportedException("IMFSurfacePoint.DiscretizeDeviation is not wrapped in this build.");
        }

        /// <summary>
        /// This is the float overload. A non-negative int constant picks the UInt32 overload below
        /// instead, and both throw.
        /// </summary>
        public virtual short Discretize(float DiscValue, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMFSurfacePoint.Discretize is not wrapped in this build.");
        }

        public virtual void Discretize(UInt32 NbPoint, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMFSurfacePoint.Discretize is not wrapped in this build.");
        }

        /// <summary>
        /// Throws, as does IsPlanar below; neither reads any state.
        /// </summary>
        public virtual double GetMainDimension()
        {
            throw new NotSupportedException("IMFSurfacePoint.GetMainDimension is not wrapped in this build.");
        }

        public virtual bool IsPlanar()
        {
            throw new NotSupportedException("IMFSurfacePoint.IsPlanar is not wrapped in this build.");
        }

        /// <summary>
        /// Throws without reading Point2Set.
        /// </summary>
        public virtual MGPointT<double> GetClosestVertex(MGPointT<double> Point2Set)
        {
            throw new NotSupportedException("IMFSurfacePoint.GetClosestVertex is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before the optional projection point and normal are inspected, so passing them
        /// changes nothing.
        /// </summary>
        public virtual float PointDistance(MGPointT<double> iPoint, bool iCalcIn3D = true, Nullable<MGPointT<double>> ProjPoint = null, Nullable<MGVectorT<double>> localNormal = null)
        {
            throw new NotSupportedException("IMFSurfacePoint.PointDistance is not wrapped in this build.");
        }
    }
}
