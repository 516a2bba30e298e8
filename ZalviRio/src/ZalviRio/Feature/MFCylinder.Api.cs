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
    public unsafe partial class MFCylinder
    {
        /// <summary>
        /// Every call throws NotSupportedException, so this partial gives no way to reset the
        /// cylinder.
        /// </summary>
        public virtual void InitNull()
        {
            throw new NotSupportedException("IMFCylinder.InitNull is not wrapped in this build.");
        }

        /// <summary>
        /// Forwards only the member name to Module1.KernelCall. MatToMult is not read, so the
        /// matrix values reach no code in this class.
        /// </summary>
        public virtual void Transform(IMMatrix3x4 MatToMult)
        {
            Module1.KernelCall("IMFCylinder.Transform");
        }

        /// <summary>
        /// None of iCenter, iNormalDir, iRadius or iLength is passed on. KernelCall sees the same
        /// fixed string for every cylinder.
        /// </summary>
        public virtual void Init(MGPointT<double> iCenter, MGVectorT<double> iNormalDir, double iRadius, double iLength)
        {
            Module1.KernelCall("IMFCylinder.Init");
        }

        /// <summary>
        /// Reads no cylinder data. It calls KernelCall with its own name and discards whatever that
        /// call yields.
        /// </summary>
        public virtual double GetRadius()
        {
            Module1.KernelCall("IMFCylinder.GetRadius");
            // default(double) is 0.0. So Init(c, n, 3.0, 8.0) followed by GetRadius() yields 0.0
            // once KernelCall returns.
            return default;
        }

        /// <summary>
        /// SetRadius and GetDiameter both throw, so a caller can't change the radius after Init or
        /// read a diameter from this class.
        /// </summary>
        public virtual void SetRadius(double iRadius)
        {
            throw new NotSupportedException("IMFCylinder.SetRadius is not wrapped in this build.");
        }

        public virtual double GetDiameter()
        {
            throw new NotSupportedException("IMFCylinder.GetDiameter is not wrapped in this build.");
        }

        /// <summary>
        /// Like GetRadius, it takes its result from no state. The KernelCall result is ignored.
        /// </summary>
        public virtual double GetLength()
        {
            Module1.KernelCall("IMFCylinder.GetLength");
            // default(double) is 0.0, so the length reported here is 0.0 whatever iLength Init
            // received.
            return default;
        }

        /// <summary>
        /// Throws before iLength is used, so the cylinder's extent can't be changed here.
        /// </summary>
        public virtual void SetLength(double iLength)
        {
            throw new NotSupportedException("IMFCylinder.SetLength is not wrapped in this build.");
        }

        /// <summary>
        /// Throws, so no surface value is derived from the radius and length.
        /// </summary>
        public virtual double GetSurface()
        {
            throw new NotSupportedException("IMFCylinder.GetSurface is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before it assigns either ref output point. Both keep the caller's values, and no
        /// intersection count is returned.
        /// </summary>
        public virtual int IntLine3DCylinder(ref MGPointT<double> _oProjectedPt1, ref MGPointT<double> _oProjectedPt2, MGPointT<double> _iPointToProject, MGVectorT<double> _iVectorDirection)
        {
            throw new NotSupportedException("IMFCylinder.IntLine3DCylinder is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before TheLowerPoint and TheUpperPoint are written, so they keep their incoming
        /// values.
        /// </summary>
        public virtual int GetBoundingBox(ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint)
        {
            throw new NotSupportedException("IMFCylinder.GetBoundingBox is not wrapped in this build.");
        }

        public virtual short GetHighestPoint(MGVectorT<double> iDirection, ref MGPointT<double> oHighestPnt)
        {
            throw new NotSupportedException("IMFCylinder.GetHighestPoint is not wrapped in this build.");
        }

        /// <summary>
        /// DiscretizeNumber and DiscretizeDeviation both throw, so neither a point count nor a
        /// deviation can be obtained from this cylinder.
        /// </summary>
        public virtual UInt32 DiscretizeNumber(float DiscValue)
        {
            throw new NotSupportedException("IMFCylinder.DiscretizeNumber is not wrapped in this build.");
        }

        public virtual float DiscretizeDeviation(UInt32 NbPoint)
        {
            throw new NotSupportedException("IMFCylinder.DiscretizeDeviation is not wrapped in this build.");
        }

        /// <summary>
        /// Both Discretize overloads throw before they write to DiscretCurve or DiscretPoly.
        /// Containers the caller passes in stay as they were.
        /// </summary>
        public virtual short Discretize(float DiscValue, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMFCylinder.Discretize is not wrapped in this build.");
        }

        public virtual void Discretize(UInt32 NbPoint, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMFCylinder.Discretize is not wrapped in this build.");
        }

        public virtual double GetMainDimension()
        {
            throw new NotSupportedException("IMFCylinder.GetMainDimension is not wrapped in this build.");
        }

        /// <summary>
        /// GetBaseCenter, GetTopCenter and GetGravityCenter all throw, so none of the cylinder's
        /// reference points can be read back.
        /// </summary>
        public virtual MGPointT<double> GetBaseCenter()
        {
            throw new NotSupportedException("IMFCylinder.GetBaseCenter is not wrapped in this build.");
        }

        public virtual MGPointT<double> GetTopCenter()
        {
            throw new NotSupportedException("IMFCylinder.GetTopCenter is not wrapped in this build.");
        }

        public virtual MGPointT<double> GetGravityCenter()
        {
            throw new NotSupportedException("IMFCylinder.GetGravityCenter is not wrapped in this build.");
        }

        /// <summary>
        /// GetBaseCircle and GetTopCircle both throw, so no IMFCircle is built from the cylinder's
        /// ends.
        /// </summary>
        public virtual IMFCircle GetBaseCircle()
        {
            throw new NotSupportedException("IMFCylinder.GetBaseCircle is not wrapped in this build.");
        }

        public virtual IMFCircle GetTopCircle()
        {
            throw new NotSupportedException("IMFCylinder.GetTopCircle is not wrapped in this build.");
        }

        public virtual MGPointT<double> GetClosestVertex(MGPointT<double> iPoint)
        {
            throw new NotSupportedException("IMFCylinder.GetClosestVertex is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before iPoint, ProjPoint or localNormal is examined, whether or not iCalcIn3D is
        /// set.
        /// </summary>
        public virtual float PointDistance(MGPointT<double> iPoint, bool iCalcIn3D = true, Nullable<MGPointT<double>> ProjPoint = null, Nullable<MGVectorT<double>> localNormal = null)
        {
            throw new NotSupportedException("IMFCylinder.PointDistance is not wrapped in this build.");
        }

        /// <summary>
        /// Takes no arguments and changes no field shown here. Only the member name goes to
        /// KernelCall.
        /// </summary>
        public virtual void Reverse()
        {
            Module1.KernelCall("IMFCylinder.Reverse");
        }

        /// <summary>
        /// Throws before it adds anything to oFeatureTable, so the caller's list is left unchanged.
        /// </summary>
        public virtual void GetBorders(System.Collections.Generic.IList<IMGMultiLine> oFeatureTable)
        {
            throw new NotSupportedException("IMFCylinder.GetBorders is not wrapped in this build.");
        }
    }
}
