/*
 * Declares a 3x4 transformation matrix object made of an IMMatrix3x3 block and a translation
 * vector, both exposed through get and set accessors. A companion interface holds operations that
 * take the matrix or lists of components as arguments. Init* members set up scaling, mirroring,
 * rotation, alignment and best-fit registration, and Transform or ProductMatrixPoint then apply
 * the matrix to points. IMGPolyhedron extends IMGComp, so meshes can be passed to BestFitInertia
 * and BestFitCompute.
 */
using System;
using System.Collections.Generic;
using ZalviRio.General;
using ZalviRio.Mesh;
using ZalviRio.PolyLine;
using ZalviRio.Point;
using ZalviRio.Cloud;

namespace ZalviRio.Math
{
    /// <summary>
    /// An 3x4 rigid transformation matrix interface.
    /// </summary>
	public interface IMMatrix3x4 : IWrapper, IDisposable
	{
		IMMatrix3x4 Transform(IMMatrix3x4 Matrix_On_Right_of_Operator);
        ZalviRio.Point.MGPointT<double> Transform(ZalviRio.Point.MGPointT<double> PointToMult);
		bool IsEqual(IMMatrix3x4 MatrixToCompare);
		bool IsNotEqual(IMMatrix3x4 MatrixToCompare);

		/// <summary>
		/// Unlike Transform(point), which returns the mapped point, this form writes it into ref
		/// oResult. The caller must pass an assigned variable.
		/// </summary>
		void ProductMatrixPoint(ZalviRio.Point.MGPointT<double> iPoint, ref ZalviRio.Point.MGPointT<double> oResult);
		void ProductMatrixPoint2D(ZalviRio.Point.MGPointT<double> Point, ref ZalviRio.Point.MGPointT<double> Result);

		void InitIdentity();
		bool IsIdentity();

		/// <summary>
		/// InitScale applies one factor to every axis, while InitScaleXYZ takes one factor per
		/// axis. GetScaleXYZ returns three factors through ref arguments.
		/// </summary>
		void InitScale(ZalviRio.Point.MGPointT<double> Scale_center, double GlobalScale);
		void InitScaleXYZ(ZalviRio.Point.MGPointT<double> Scale_center, double XScale, double YScale, double ZScale);
        void GetScaleXYZ(ref double oXScale, ref double oYScale, ref double oZScale);
        /// <summary>
        /// InitScaleAxis and InitScalePlane return int, whereas InitScale and InitScaleXYZ are
        /// void.
        /// </summary>
        int InitScaleAxis(ZalviRio.Point.MGPointT<double> Scale_center, MGVectorT<double> AxisVect, double Scale);
        int InitScalePlane(ZalviRio.Point.MGPointT<double> Scale_center, MGVectorT<double> PlaneDir, double Scale);

        void InitMirrorPnt(ZalviRio.Point.MGPointT<double> MirrorCenter);
		void InitMirrorAxis(ZalviRio.Point.MGPointT<double> AxisP1, ZalviRio.Point.MGPointT<double> AxisP2);
		void InitMirrorPlane(ZalviRio.Point.MGPointT<double> PlaneP0, ZalviRio.Point.MGPointT<double> PlaneP1, ZalviRio.Point.MGPointT<double> PlaneP2);
		void InitMirrorPlane(ZalviRio.Point.MGPointT<double> PlanePnt, MGVectorT<double> NormalVect);

		/// <summary>
		/// These three take the rotation centre explicitly and are void. The InitRot overloads
		/// below return int.
		/// </summary>
		void InitRotX(ZalviRio.Point.MGPointT<double> RotationCenter, double AngleInRadian);
		void InitRotY(ZalviRio.Point.MGPointT<double> RotationCenter, double AngleInRadian);
		void InitRotZ(ZalviRio.Point.MGPointT<double> RotationCenter, double AngleInRadian);
		/// <summary>
		/// The three InitRot overloads differ in inputs: a centre with two points, two axis points
		/// with an angle, or an axis point and vector with an angle. Unit is an int in each.
		/// </summary>
		int InitRot(ZalviRio.Point.MGPointT<double> Rot_center, ZalviRio.Point.MGPointT<double> Fixed_Pt, ZalviRio.Point.MGPointT<double> Pt_to_Align);
		int InitRot(ZalviRio.Point.MGPointT<double> AxisPt1, ZalviRio.Point.MGPointT<double> AxisPt2, double Ang, int Unit);
		int InitRot(ZalviRio.Point.MGPointT<double> AxisPt1, MGVectorT<double> AxisVect, double Ang, int Unit);

		/// <summary>
		/// Fixed and mobile points are supplied in equal numbers, two of each or three of each.
		/// </summary>
		int InitAlign(ZalviRio.Point.MGPointT<double> Fixed_P1, ZalviRio.Point.MGPointT<double> Fixed_P2, ZalviRio.Point.MGPointT<double> Mobile_P1, ZalviRio.Point.MGPointT<double> Mobile_P2);
		int InitAlign(ZalviRio.Point.MGPointT<double> Fixed_P1, ZalviRio.Point.MGPointT<double> Fixed_P2, ZalviRio.Point.MGPointT<double> Fixed_P3, ZalviRio.Point.MGPointT<double> Mobile_P1, ZalviRio.Point.MGPointT<double> Mobile_P2, ZalviRio.Point.MGPointT<double> Mobile_P3);

        /// <summary>
        /// The default ConstraintBitMask 0x3F is 63, with its six low bits set. FixedPoint and
        /// ConstraintAxis are optional and default to null. Target and source points are passed as
        /// arrays.
        /// </summary>
        int InitBestAlign(ZalviRio.Point.MGPointT<double>[] TargetPoints, ZalviRio.Point.MGPointT<double>[] SourcePoints,
                          int Mode,
                          uint ConstraintBitMask = 0x3F,
                          ZalviRio.Point.MGPointT<double>? FixedPoint = null,
                          MGVectorT<double>? ConstraintAxis = null);
        int InitBestTranslate(ZalviRio.Point.MGPointT<double>[] TargetPoints, ZalviRio.Point.MGPointT<double>[] SourcePoints);
        int InitBestRotate(ZalviRio.Point.MGPointT<double>[] TargetPoints, ZalviRio.Point.MGPointT<double>[] SourcePoints, ZalviRio.Point.MGPointT<double> FixPoint);

        void InitFromVectAndOrg(ZalviRio.Point.MGPointT<double> Origin, MGVectorT<double> VDir1, short Dir1, MGVectorT<double> VDir2, short Dir2);

        /// <summary>
        /// Together with SetRotationMatrix, SetTranslationVector and GetTranslationVector, this
        /// reads or replaces the two parts of the matrix. The returned IMMatrix3x3 is itself
        /// IDisposable.
        /// </summary>
        IMMatrix3x3 GetRotationMatrix();
        void SetRotationMatrix(IMMatrix3x3 iMatrix);
        MGVectorT<double> GetTranslationVector();
        void SetTranslationVector(MGVectorT<double> iVect);

		/// <summary>
		/// Takes two IMGComp objects and returns a short. The progress delegate is optional.
		/// </summary>
		short BestFitInertia(IMGComp RefComp, IMGComp CompToAlign, ProgressDelegate ThermoRoot = null);
		int InitInverse(IMMatrix3x4 Mat);
		bool IsNull();
		void Interpolate(double iParam, IMMatrix3x4 iMat0, IMMatrix3x4 iMat1);
    }

    /// <summary>
    /// An 3x4 rigid transformation matrix static methods interface.
    /// </summary>
    public interface IMMatrix3x4Static
    {
        /// <summary>
        /// This form takes the matrix explicitly and writes into ref oResult.
        /// </summary>
        void ProductMatrixPoint(IMMatrix3x4 iMat, ZalviRio.Point.MGPointT<double> iPoint, ref ZalviRio.Point.MGPointT<double> oResult);

        /// <summary>
        /// Caller-supplied lists carry components in and matrices out. Defaults: ThresDist 0, Speed
        /// 1 and OptBitMask 0x1. ConstraintBitMask defaults to 0x3F, as in InitBestAlign.
        /// </summary>
        int BestFitCompute(IList<IMGComp> CompTable, IList<IMMatrix3x4> ResultMatrix, float ThresDist = 0.0f,
                           float DeltaProbeRadius = 0, int BestFitType = 0, int Speed = 1, 
                           ProgressDelegate TheThermo = null, uint OptBitMask = 0x1, float[] FittingError = null, 
                           uint ConstraintBitMask = 0x3F,
                           ZalviRio.Point.MGPointT<double>? FixedPoint = null,
                           MGVectorT<double>? ConstraintAxis = null);
    }
}
