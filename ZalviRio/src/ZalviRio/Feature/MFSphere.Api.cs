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
    public unsafe partial class MFSphere
    {
        /// <summary>
        /// Throws on every call, so a sphere cannot be reset through this member.
        /// </summary>
        public virtual void InitNull()
        {
            throw new NotSupportedException("IMFSphere.InitNull is not wrapped in this build.");
        }

        /// <summary>
        /// Forwards only its member name to Module1.KernelCall; the matrix is dropped.
        /// </summary>
        public virtual void Transform(IMMatrix3x4 MatToMult)
        {
            Module1.KernelCall("IMFSphere.Transform");
        }

        /// <summary>
        /// The centre and the radius are both discarded, and only the name goes to
        /// Module1.KernelCall, so nothing given here can be read back.
        /// </summary>
        public virtual void Init(MGPointT<double> iCenter, double iRadius)
        {
            Module1.KernelCall("IMFSphere.Init");
        }

        public virtual double GetRadius()
        {
            Module1.KernelCall("IMFSphere.GetRadius");
            // Yields 0.0 regardless of the radius passed to Init, because nothing from
            // Module1.KernelCall feeds the return value. For example, Init with radius 12.5 still
            // gives 0.0.
            return default;
        }

        /// <summary>
        /// Throws, so Init is the only member that accepts a radius, and Init keeps none.
        /// </summary>
        public virtual void SetRadius(double iRadius)
        {
            throw new NotSupportedException("IMFSphere.SetRadius is not wrapped in this build.");
        }

        /// <summary>
        /// Throws without computing an area from the radius.
        /// </summary>
        public virtual double GetSurface()
        {
            throw new NotSupportedException("IMFSphere.GetSurface is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before any of the optional arguments is read.
        /// </summary>
        public virtual float PointDistance(MGPointT<double> iPoint, bool iCalcIn3D = true, Nullable<MGPointT<double>> ProjPoint = null, Nullable<MGVectorT<double>> localNormal = null)
        {
            throw new NotSupportedException("IMFSphere.PointDistance is not wrapped in this build.");
        }

        /// <summary>
        /// The caller's lower and upper points are left as they were, since the exception comes
        /// before either ref argument is assigned.
        /// </summary>
        public virtual int GetBoundingBox(ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint)
        {
            throw new NotSupportedException("IMFSphere.GetBoundingBox is not wrapped in this build.");
        }

        public virtual short GetHighestPoint(MGVectorT<double> iDirection, ref MGPointT<double> oHighestPnt)
        {
            throw new NotSupportedException("IMFSphere.GetHighestPoint is not wrapped in this build.");
        }

        /// <summary>
        /// Throws for any DiscValue, and DiscretizeDeviation below does the same for any NbPoint.
        /// </summary>
        public virtual UInt32 DiscretizeNumber(float DiscValue)
        {
            throw new NotSupportedException("IMFSphere.DiscretizeNumber is not wrapped in this build.");
        }

        public virtual float DiscretizeDeviation(UInt32 NbPoint)
        {
            throw new NotSupportedException("IMFSphere.DiscretizeDeviation is not wrapped in this build.");
        }

        /// <summary>
        /// Chosen for float arguments and int variables. A non-negative int constant goes to the
        /// UInt32 overload below, which also throws.
        /// </summary>
        public virtual short Discretize(float DiscValue, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMFSphere.Discretize is not wrapped in this build.");
        }

        public virtual void Discretize(UInt32 NbPoint, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMFSphere.Discretize is not wrapped in this build.");
        }

        /// <summary>
        /// Throws without reading iPoint, so no point on the sphere is returned.
        /// </summary>
        public virtual MGPointT<double> GetClosestVertex(MGPointT<double> iPoint)
        {
            throw new NotSupportedException("IMFSphere.GetClosestVertex is not wrapped in this build.");
        }
    }
}
