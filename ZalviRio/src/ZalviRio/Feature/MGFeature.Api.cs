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
    public unsafe partial class MGFeature
    {
        /// <summary>
        /// Throws, so translation is not available here. Only Transform below reaches
        /// Module1.KernelCall, and it passes no matrix.
        /// </summary>
        public virtual void Translate(MGVectorT<double> VectorToAdd)
        {
            throw new NotSupportedException("IMGFeature.Translate is not wrapped in this build.");
        }

        /// <summary>
        /// Forwards only its name; MatToMult never leaves this method.
        /// </summary>
        public virtual void Transform(IMMatrix3x4 MatToMult)
        {
            Module1.KernelCall("IMGFeature.Transform");
        }

        public virtual MGPointT<double> GetCenter()
        {
            Module1.KernelCall("IMGFeature.GetCenter");
            // Returns default MGPointT<double> whatever KernelCall does. MGPointT is a struct,
            // since this class wraps it in Nullable, so the result is a point with every field
            // zero.
            return default;
        }

        /// <summary>
        /// Throws, so the centre reported by GetCenter cannot be changed here.
        /// </summary>
        public virtual void SetCenter(MGPointT<double> iCenter)
        {
            throw new NotSupportedException("IMGFeature.SetCenter is not wrapped in this build.");
        }

        /// <summary>
        /// Throws on every call.
        /// </summary>
        public virtual void InitNull()
        {
            throw new NotSupportedException("IMGFeature.InitNull is not wrapped in this build.");
        }

        /// <summary>
        /// This is the UInt32 overload: a non-negative int constant such as 20 comes here. A float
        /// like 0.5f, or an int variable, resolves to the float overload below. Both throw.
        /// </summary>
        public virtual void Discretize(uint NbPoint, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMGFeature.Discretize is not wrapped in this build.");
        }

        public virtual short Discretize(float DiscValue, IMGMultiLine DiscretCurve, IMGPolyhedron DiscretPoly)
        {
            throw new NotSupportedException("IMGFeature.Discretize is not wrapped in this build.");
        }

        /// <summary>
        /// Throws for every DiscValue, and DiscretizeDeviation below does the same for every
        /// NbPoint.
        /// </summary>
        public virtual uint DiscretizeNumber(float DiscValue)
        {
            throw new NotSupportedException("IMGFeature.DiscretizeNumber is not wrapped in this build.");
        }

        public virtual float DiscretizeDeviation(uint NbPoint)
        {
            throw new NotSupportedException("IMGFeature.DiscretizeDeviation is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before writing either ref point, so the caller's values stay.
        /// </summary>
        public virtual int GetBoundingBox(ref MGPointT<double> TheLowerPoint, ref MGPointT<double> TheUpperPoint)
        {
            throw new NotSupportedException("IMGFeature.GetBoundingBox is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before oHighestPnt is assigned.
        /// </summary>
        public virtual short GetHighestPoint(MGVectorT<double> iDirection, ref MGPointT<double> oHighestPnt)
        {
            throw new NotSupportedException("IMGFeature.GetHighestPoint is not wrapped in this build.");
        }

        /// <summary>
        /// Throws, as does SetNormals below. No direction is stored, so GetNormalDir and GetXDir
        /// cannot reflect one.
        /// </summary>
        public virtual short SetNormalDir(MGVectorT<double> iNormalDir)
        {
            throw new NotSupportedException("IMGFeature.SetNormalDir is not wrapped in this build.");
        }

        public virtual short SetNormals(MGVectorT<double> iNormalDir, MGVectorT<double> iXDir)
        {
            throw new NotSupportedException("IMGFeature.SetNormals is not wrapped in this build.");
        }

        public virtual Nullable<MGVectorT<double>> GetNormalDir()
        {
            Module1.KernelCall("IMGFeature.GetNormalDir");
            // Returns a null Nullable, with HasValue false. Callers must check HasValue before
            // reading Value, or they get InvalidOperationException.
            return default;
        }

        public virtual Nullable<MGVectorT<double>> GetXDir()
        {
            Module1.KernelCall("IMGFeature.GetXDir");
            // Also returns null, with HasValue false whatever KernelCall does, just as
            // GetNormalDir does.
            return default;
        }

        /// <summary>
        /// Throws rather than returning null. Unlike with GetNormalDir and GetXDir, a caller cannot
        /// rely on testing HasValue here.
        /// </summary>
        public virtual Nullable<MGVectorT<double>> GetYDir()
        {
            throw new NotSupportedException("IMGFeature.GetYDir is not wrapped in this build.");
        }

        /// <summary>
        /// Throws, as do GetSecondDimension, IsPlanar and GetClosestVertex below.
        /// </summary>
        public virtual double GetMainDimension()
        {
            throw new NotSupportedException("IMGFeature.GetMainDimension is not wrapped in this build.");
        }

        public virtual double GetSecondDimension()
        {
            throw new NotSupportedException("IMGFeature.GetSecondDimension is not wrapped in this build.");
        }

        public virtual bool IsPlanar()
        {
            throw new NotSupportedException("IMGFeature.IsPlanar is not wrapped in this build.");
        }

        public virtual MGPointT<double> GetClosestVertex(MGPointT<double> iPoint)
        {
            throw new NotSupportedException("IMGFeature.GetClosestVertex is not wrapped in this build.");
        }

        public virtual IMMatrix3x4 GetMatrix()
        {
            Module1.KernelCall("IMGFeature.GetMatrix");
            // Returns default(IMMatrix3x4) after the call; no matrix is built from the feature's
            // state.
            return default;
        }

        /// <summary>
        /// Throws, so of the two matrix getters only GetMatrix above returns without an exception.
        /// </summary>
        public virtual IMMatrix3x4 GetNormedMatrix()
        {
            throw new NotSupportedException("IMGFeature.GetNormedMatrix is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before any of the optional arguments is read.
        /// </summary>
        public virtual float PointDistance(MGPointT<double> iPoint, bool iCalcIn3D = true, Nullable<MGPointT<double>> ProjPoint = null, Nullable<MGVectorT<double>> localNormal = null)
        {
            throw new NotSupportedException("IMGFeature.PointDistance is not wrapped in this build.");
        }

        /// <summary>
        /// Throws, as does GetPerimeter below.
        /// </summary>
        public virtual double GetSurface()
        {
            throw new NotSupportedException("IMGFeature.GetSurface is not wrapped in this build.");
        }

        public virtual double GetPerimeter()
        {
            throw new NotSupportedException("IMGFeature.GetPerimeter is not wrapped in this build.");
        }

        /// <summary>
        /// Forwards only its name to Module1.KernelCall and changes no state here. For example, the
        /// normal read from GetNormalDir is still null after Reverse.
        /// </summary>
        public virtual void Reverse()
        {
            Module1.KernelCall("IMGFeature.Reverse");
        }

        /// <summary>
        /// Throws before oFeatureTable is touched, so the list keeps its existing entries.
        /// </summary>
        public virtual void GetBorders(System.Collections.Generic.IList<IMGMultiLine> oFeatureTable)
        {
            throw new NotSupportedException("IMGFeature.GetBorders is not wrapped in this build.");
        }

        /// <summary>
        /// Throws, as do GetOuterState and InvertOuterState below, so this class keeps no outer
        /// state.
        /// </summary>
        public virtual void SetOuterState(bool _iState)
        {
            throw new NotSupportedException("IMGFeature.SetOuterState is not wrapped in this build.");
        }

        public virtual bool GetOuterState()
        {
            throw new NotSupportedException("IMGFeature.GetOuterState is not wrapped in this build.");
        }

        public virtual void InvertOuterState()
        {
            throw new NotSupportedException("IMGFeature.InvertOuterState is not wrapped in this build.");
        }
    }
}
