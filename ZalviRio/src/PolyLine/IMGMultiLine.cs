/*
 * Declares the contract for an ordered sequence of double-precision points. Points can be added at
 * either end, read by uint index, removed, reordered, transformed and measured. Most operations
 * return an int or short result. Because the interface extends IDisposable, every implementation
 * has to be disposed by its owner.
 */
using System;
using System.Collections.Generic;

using ZalviRio.Cloud;
using ZalviRio.Feature;
using ZalviRio.General;
using ZalviRio.Math;
using ZalviRio.Mesh;
using ZalviRio.Point;

namespace ZalviRio.PolyLine
{
    /// <summary>
    /// Point indexes are uint throughout, so a negative index cannot be passed, and GetNumber
    /// reports its count in the same type.
    /// </summary>
    public interface IMGMultiLine : IMGComp, IWrapper, IDisposable
    {
        void Clear();
        MULongIndex GetCloud(IMGCloud oCloud);
        void Swap(IMGMultiLine GMultiLineToSwap);
        /// <summary>
        /// AbsoluteAccuracy defaults to 0f, so a caller that omits it passes a zero tolerance.
        /// </summary>
        int InsertFirst(MGPointT<Double> Point_To_Copy, float AbsoluteAccuracy = 0f);
        int InsertLast(MGPointT<Double> Point_To_Copy, float AbsoluteAccuracy = 0f);
        /// <summary>
        /// Takes both points in one call, with the same optional zero-default tolerance as
        /// InsertFirst and InsertLast.
        /// </summary>
        int Insert(MGPointT<Double> P1_To_Copy, MGPointT<Double> P2_To_Copy, float AbsoluteAccuracy = 0f);
        void RemoveLast();
        void RemoveFirst();
        void Close();
        /// <summary>
        /// Overload resolution picks among the three InSamePlane members by the argument's
        /// compile-time type, so a multiline held in a variable of another interface type binds to
        /// whichever overload that type matches.
        /// </summary>
        bool InSamePlane(MGVectorT<Double> iVector);
        bool InSamePlane(IMGFeature other);
        bool InSamePlane(IMGMultiLine iLine);
        /// <summary>
        /// The result is nullable, so callers must handle a missing point, unlike FirstPt and
        /// LastPt, which return non-nullable points.
        /// </summary>
        MGPointT<Double>? GetPoint(uint Index);
        void Translate(MGVectorT<Double> VectorToAdd);
        void Transform(IMMatrix3x4 MatToMult);
        uint GetNumber();
        MGPointT<Double> FirstPt();
        MGPointT<Double> LastPt();
        /// <summary>
        /// Both ref arguments carry values back, so C# requires them to be definitely assigned
        /// before the call.
        /// </summary>
        int GetNormal(ref MGVectorT<Double> TheNormal, ref MGPointT<Double> PtPlane);
        short IsPlanar();
        bool IsClosed();
        int SaveAscLine(string AscFileName);
        void Reverse();
        int Cut(MGPointT<Double> iPoint, int iOption);
        int RemoveIdenticalSegments(IList<IMGMultiLine> oSeparateMult);
        int Projection(MGPointT<Double> Ptplan, MGVectorT<Double> NormalPlan, MGVectorT<Double>? ProjDir);
        short GetAllSectionsOnPoly(IMGPolyhedron ProjPoly, MGVectorT<Double> ProjDir, IMGMultiLine oMultiline);
        double GetPerimeter();
        double GetLength();
        double GetPerim2D();
        double GetArea(MGVectorT<Double> ProjDir);
        int IsInside(MGPointT<Double> PointToTest, MGVectorT<Double> ProjDir, short TurningWay);
        void ChangeStart(uint IndexNumber);
        int GetBoundingBox(ref MGPointT<Double> TheLowerPoint, ref MGPointT<Double> TheUpperPoint);
        /// <summary>
        /// ExceptionMessage is an out parameter, so every implementation must assign it before any
        /// normal return.
        /// </summary>
        short Smoothing(float Para1, int SmoothIntens, int SmoothingType, float MaxiDeviation, out string ExceptionMessage);
        int GetType();
        int GetGradientRange(ref float ValMin, ref float ValMax);
        int VectorAttach(uint Ind, MGVectorT<Double> Vector);
        int VectorDetach(uint Ind);
        MGVectorT<Double>? VectorGet(uint Ind);
        int GetTangentMean(ref MGVectorT<Double> TheTangent, uint IndexSeg, Double Coef, bool InterpolateOnSegments = true);
        int CurvilinearPoint(Double CurvilinearDistance, uint StartingIndex, ref MGPointT<Double> PointResult, ref uint IndexSeg, ref Double Coef);
        int CircleExtract(MGPointT<Double> PtClicked, ref MGPointT<Double> CircleCenter, ref Double CircleRadius, ref MGVectorT<Double> CircleNormal, out string MessageError);
        int ReSample(uint NbPoint, bool iMustSmooth = true);
        int ReSampleMaxLength(float MaxLength);
        short RemovePoint(uint iIndex);
        short RemoveTabPoint(uint[] indexTable);
        uint RemoveNullSegments();
        /// <summary>
        /// ioNbPoint is passed by ref, so the caller's count variable can change. The defaults
        /// leave iTheThermo null, iMaxDeviation at double.MaxValue and iOption at 1.
        /// </summary>
        int Reduce(ref uint ioNbPoint, ProgressDelegate iTheThermo = null, Double iMaxDeviation = double.MaxValue, uint iOption = 1);
        int Filter(float iSegmentMaxLength, float iCordalError);
        int Straighten90(float iThreshold);
        int BestRectangle(IMFSquareSlot oBestRectangle);
        int AdaptNumberOfPoint(IMGMultiLine iSecondLine, float iMinDistance);
        int FilterRadius(float Radius);
        /// <summary>
        /// PointerToResult defaults to null, so callers may omit it.
        /// </summary>
        short FilterDirection(MGVectorT<double> FiltVector, IMGMultiLine PointerToResult = null);
        int MedianLine(IList<IMGMultiLine> _iTableMulti, uint _iNbPt = 0);
    }
}
