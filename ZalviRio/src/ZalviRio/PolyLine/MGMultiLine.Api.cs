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

namespace ZalviRio.PolyLine
{
    public unsafe partial class MGMultiLine
    {
        /// <summary>
        /// Returns default(MULongIndex) after the kernel call without filling oCloud, so a caller
        /// that reads points from the cloud afterwards sees only what it held before.
        /// </summary>
        public virtual MULongIndex GetCloud(IMGCloud oCloud)
        {
            Module1.KernelCall("IMGMultiLine.GetCloud");
            return default;
        }

        /// <summary>
        /// InsertFirst and InsertLast throw for any point and accuracy; of the three insert
        /// methods, only Insert returns instead of throwing.
        /// </summary>
        public virtual int InsertFirst(MGPointT<Double> Point_To_Copy, float AbsoluteAccuracy = 0f)
        {
            throw new NotSupportedException("IMGMultiLine.InsertFirst is not wrapped in this build.");
        }

        public virtual int InsertLast(MGPointT<Double> Point_To_Copy, float AbsoluteAccuracy = 0f)
        {
            throw new NotSupportedException("IMGMultiLine.InsertLast is not wrapped in this build.");
        }

        /// <summary>
        /// Both points and AbsoluteAccuracy are ignored, and the result is Module1.KernelRefused
        /// for every input. Nothing in the body stores a point, so GetNumber still gives 0
        /// afterwards.
        /// </summary>
        public virtual int Insert(MGPointT<Double> P1_To_Copy, MGPointT<Double> P2_To_Copy, float AbsoluteAccuracy = 0f)
        {
            Module1.KernelCall("IMGMultiLine.Insert");
            return Module1.KernelRefused;
        }

        public virtual bool InSamePlane(MGVectorT<Double> iVector)
        {
            throw new NotSupportedException("IMGMultiLine.InSamePlane is not wrapped in this build.");
        }

        /// <summary>
        /// The return type is nullable, but the method throws before any value or null is produced,
        /// so a null check on the result is never reached.
        /// </summary>
        public virtual MGPointT<Double>? GetPoint(uint Index)
        {
            throw new NotSupportedException("IMGMultiLine.GetPoint is not wrapped in this build.");
        }

        public virtual void Translate(MGVectorT<Double> VectorToAdd)
        {
            throw new NotSupportedException("IMGMultiLine.Translate is not wrapped in this build.");
        }

        /// <summary>
        /// The body holds only the kernel call: nothing in it reads MatToMult or any point of the
        /// line.
        /// </summary>
        public virtual void Transform(IMMatrix3x4 MatToMult)
        {
            Module1.KernelCall("IMGMultiLine.Transform");
        }

        /// <summary>
        /// Returns 0, the default uint. A loop from 0 to GetNumber() therefore runs no iterations
        /// and never reaches GetPoint, which would throw.
        /// </summary>
        public virtual uint GetNumber()
        {
            Module1.KernelCall("IMGMultiLine.GetNumber");
            return default;
        }

        public virtual MGPointT<Double> FirstPt()
        {
            throw new NotSupportedException("IMGMultiLine.FirstPt is not wrapped in this build.");
        }

        public virtual MGPointT<Double> LastPt()
        {
            throw new NotSupportedException("IMGMultiLine.LastPt is not wrapped in this build.");
        }

        /// <summary>
        /// Like GetBoundingBox and GetGradientRange, GetNormal throws before writing its ref
        /// arguments, so the caller's variables keep their initial values.
        /// </summary>
        public virtual int GetNormal(ref MGVectorT<Double> TheNormal, ref MGPointT<Double> PtPlane)
        {
            throw new NotSupportedException("IMGMultiLine.GetNormal is not wrapped in this build.");
        }

        public virtual bool IsClosed()
        {
            throw new NotSupportedException("IMGMultiLine.IsClosed is not wrapped in this build.");
        }

        public virtual int SaveAscLine(string AscFileName)
        {
            throw new NotSupportedException("IMGMultiLine.SaveAscLine is not wrapped in this build.");
        }

        public virtual int Cut(MGPointT<Double> iPoint, int iOption)
        {
            throw new NotSupportedException("IMGMultiLine.Cut is not wrapped in this build.");
        }

        public virtual int RemoveIdenticalSegments(IList<IMGMultiLine> oSeparateMult)
        {
            throw new NotSupportedException("IMGMultiLine.RemoveIdenticalSegments is not wrapped in this build.");
        }

        /// <summary>
        /// The plane point, the normal and the optional ProjDir are not read. Module1.KernelRefused
        /// comes back for every input, a null ProjDir included, and nothing in the body changes the
        /// line.
        /// </summary>
        public virtual int Projection(MGPointT<Double> Ptplan, MGVectorT<Double> NormalPlan, MGVectorT<Double>? ProjDir)
        {
            Module1.KernelCall("IMGMultiLine.Projection");
            return Module1.KernelRefused;
        }

        public virtual short GetAllSectionsOnPoly(IMGPolyhedron ProjPoly, MGVectorT<Double> ProjDir, IMGMultiLine oMultiline)
        {
            throw new NotSupportedException("IMGMultiLine.GetAllSectionsOnPoly is not wrapped in this build.");
        }

        public virtual double GetArea(MGVectorT<Double> ProjDir)
        {
            throw new NotSupportedException("IMGMultiLine.GetArea is not wrapped in this build.");
        }

        public virtual int IsInside(MGPointT<Double> PointToTest, MGVectorT<Double> ProjDir, short TurningWay)
        {
            throw new NotSupportedException("IMGMultiLine.IsInside is not wrapped in this build.");
        }

        public virtual int GetBoundingBox(ref MGPointT<Double> TheLowerPoint, ref MGPointT<Double> TheUpperPoint)
        {
            throw new NotSupportedException("IMGMultiLine.GetBoundingBox is not wrapped in this build.");
        }

        public virtual short Smoothing(float Para1, int SmoothIntens, int SmoothingType, float MaxiDeviation, out string ExceptionMessage)
        {
            throw new NotSupportedException("IMGMultiLine.Smoothing is not wrapped in this build.");
        }

        /// <summary>
        /// The new modifier hides object.GetType() instead of overriding it, so the call binds by
        /// the static type. Through an MGMultiLine reference it throws NotSupportedException;
        /// through an object reference it still returns the runtime System.Type.
        /// </summary>
        public new virtual int GetType()
        {
            throw new NotSupportedException("IMGMultiLine.GetType is not wrapped in this build.");
        }

        public virtual int GetGradientRange(ref float ValMin, ref float ValMax)
        {
            throw new NotSupportedException("IMGMultiLine.GetGradientRange is not wrapped in this build.");
        }

        public virtual int VectorAttach(uint Ind, MGVectorT<Double> Vector)
        {
            throw new NotSupportedException("IMGMultiLine.VectorAttach is not wrapped in this build.");
        }

        public virtual MGVectorT<Double>? VectorGet(uint Ind)
        {
            throw new NotSupportedException("IMGMultiLine.VectorGet is not wrapped in this build.");
        }

        public virtual int GetTangentMean(ref MGVectorT<Double> TheTangent, uint IndexSeg, Double Coef, bool InterpolateOnSegments = true)
        {
            throw new NotSupportedException("IMGMultiLine.GetTangentMean is not wrapped in this build.");
        }

        /// <summary>
        /// Throws before PointResult, IndexSeg or Coef are written, so after catching the exception
        /// those ref variables hold only what the caller put there.
        /// </summary>
        public virtual int CurvilinearPoint(Double CurvilinearDistance, uint StartingIndex, ref MGPointT<Double> PointResult, ref uint IndexSeg, ref Double Coef)
        {
            throw new NotSupportedException("IMGMultiLine.CurvilinearPoint is not wrapped in this build.");
        }

        public virtual int CircleExtract(MGPointT<Double> PtClicked, ref MGPointT<Double> CircleCenter, ref Double CircleRadius, ref MGVectorT<Double> CircleNormal, out string MessageError)
        {
            throw new NotSupportedException("IMGMultiLine.CircleExtract is not wrapped in this build.");
        }

        public virtual short RemoveTabPoint(uint[] indexTable)
        {
            throw new NotSupportedException("IMGMultiLine.RemoveTabPoint is not wrapped in this build.");
        }

        /// <summary>
        /// ioNbPoint is passed by reference but never written. A caller that asks for, say, 100
        /// points gets 100 back unchanged, together with Module1.KernelRefused. The double.MaxValue
        /// deviation default and iOption are not consulted.
        /// </summary>
        public virtual int Reduce(ref uint ioNbPoint, ProgressDelegate iTheThermo = null, Double iMaxDeviation = double.MaxValue, uint iOption = 1)
        {
            Module1.KernelCall("IMGMultiLine.Reduce");
            return Module1.KernelRefused;
        }

        /// <summary>
        /// Throws whether or not PointerToResult is given, so a result line passed in is left as it
        /// was.
        /// </summary>
        public virtual short FilterDirection(MGVectorT<double> FiltVector, IMGMultiLine PointerToResult = null)
        {
            throw new NotSupportedException("IMGMultiLine.FilterDirection is not wrapped in this build.");
        }

        public virtual int MedianLine(IList<IMGMultiLine> _iTableMulti, uint _iNbPt = 0)
        {
            throw new NotSupportedException("IMGMultiLine.MedianLine is not wrapped in this build.");
        }
    }
}
