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
    public unsafe partial class MFSquareSlot
    {
        /// <summary>
        /// Throws NotSupportedException on every call.
        /// </summary>
        public virtual void InitNull()
        {
            throw new NotSupportedException("IMFSquareSlot.InitNull is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before any argument is read. The defaults for point elimination, the output
        /// clouds, _iForce and the progress callback play no part, and the clouds passed in are not
        /// filled.
        /// </summary>
        public virtual int InitBest(IMGCloud iCloud, MMF_CreateMethod_SquareSlot iMethod, UInt32 iNbPointElim = 0, IMGCloud oWorstPoints = null, IMGCloud oBestPoints = null, UInt32 _iForce = 0, ProgressDelegate _iProgressBar = null)
        {
            throw new NotSupportedException("IMFSquareSlot.InitBest is not wrapped in this build.");
        }

        /// <summary>
        /// Hands only its member name to Module1.KernelCall, so this method does not move or rotate
        /// the slot.
        /// </summary>
        public virtual void Transform(IMMatrix3x4 MatToMult)
        {
            Module1.KernelCall("IMFSquareSlot.Transform");
        }

        /// <summary>
        /// Drops every argument and forwards only the name, so this class keeps neither the length
        /// nor the width given here.
        /// </summary>
        public virtual void Init(MGPointT<double> iCenter, MGVectorT<double> iNormalDir, MGVectorT<double> iXDir, double iLength, double iWidth)
        {
            Module1.KernelCall("IMFSquareSlot.Init");
        }

        public virtual double GetLength()
        {
            Module1.KernelCall("IMFSquareSlot.GetLength");
            // Returns default, 0.0, after the call. For example, Init with length 30 and width 8
            // still gives 0.0 here and from GetWidth.
            return default;
        }

        /// <summary>
        /// Throws, so no length can be set after Init.
        /// </summary>
        public virtual void SetLength(double iLength)
        {
            throw new NotSupportedException("IMFSquareSlot.SetLength is not wrapped in this build.");
        }

        public virtual double GetWidth()
        {
            Module1.KernelCall("IMFSquareSlot.GetWidth");
            // Same as GetLength: 0.0 comes back whatever Module1.KernelCall does.
            return default;
        }

        /// <summary>
        /// Throws on every call, so the width stays out of reach after Init as well.
        /// </summary>
        public virtual void SetWidth(double iWidth)
        {
            throw new NotSupportedException("IMFSquareSlot.SetWidth is not wrapped in this build.");
        }

        /// <summary>
        /// Throws without deriving a perimeter from the length and width.
        /// </summary>
        public virtual double GetPerimeter()
        {
            throw new NotSupportedException("IMFSquareSlot.GetPerimeter is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before the optional projection and normal arguments are read.
        /// </summary>
        public virtual float PointDistance(MGPointT<double> iPoint, bool iCalcIn3D = true, Nullable<MGPointT<double>> ProjPoint = null, Nullable<MGVectorT<double>> localNormal = null)
        {
            throw new NotSupportedException("IMFSquareSlot.PointDistance is not wrapped in this build.");
        }

        /// <summary>
        /// Both ref points keep their incoming values, because the throw comes before any
        /// assignment.
        /// </summary>
        public virtual int GetBoundingBox(ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint)
        {
            throw new NotSupportedException("IMFSquareSlot.GetBoundingBox is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before oHighestPnt is written.
        /// </summary>
        public virtual short GetHighestPoint(MGVectorT<double> iDirection, ref MGPointT<double> oHighestPnt)
        {
            throw new NotSupportedException("IMFSquareSlot.GetHighestPoint is not wrapped in this build.");
        }

        /// <summary>
        /// Throws for every DiscValue, and DiscretizeDeviation below does the same for every
        /// NbPoint, zero included.
        /// </summary>
        public virtual UInt32 DiscretizeNumber(float DiscValue)
        {
            throw new NotSupportedException("IMFSquareSlot.DiscretizeNumber is not wrapped in this build.");
        }

        public virtual float DiscretizeDeviation(UInt32 NbPoint)
        {
            throw new NotSupportedException("IMFSquareSlot.DiscretizeDeviation is not wrapped in this build.");
        }

        /// <summary>
        /// This float overload receives int variables as well as floats. An int constant such as 12
        /// prefers the UInt32 overload below. Both throw.
        /// </summary>
        public virtual short Discretize(float DiscValue, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMFSquareSlot.Discretize is not wrapped in this build.");
        }

        public virtual void Discretize(UInt32 NbPoint, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMFSquareSlot.Discretize is not wrapped in this build.");
        }

        /// <summary>
        /// Throws, as do GetSecondDimension, IsPlanar and GetClosestVertex below.
        /// </summary>
        public virtual double GetMainDimension()
        {
            throw new NotSupportedException("IMFSquareSlot.GetMainDimension is not wrapped in this build.");
        }

        public virtual double GetSecondDimension()
        {
            throw new NotSupportedException("IMFSquareSlot.GetSecondDimension is not wrapped in this build.");
        }

        public virtual bool IsPlanar()
        {
            throw new NotSupportedException("IMFSquareSlot.IsPlanar is not wrapped in this build.");
        }

        public virtual MGPointT<double> GetClosestVertex(MGPointT<double> iPoint)
        {
            throw new NotSupportedException("IMFSquareSlot.GetClosestVertex is not wrapped in this build.");
        }
    }
}
