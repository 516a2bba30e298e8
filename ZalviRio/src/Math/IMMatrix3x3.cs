/*
 * Declares a 3x3 double-precision matrix object, and a separate interface of operations that take
 * such a matrix as an explicit argument. Transform is overloaded to multiply by another matrix, a
 * vector, a point or a scalar. The Init* members return no matrix, so callers read the outcome
 * back from the receiving object through getLine, getColomn, GetDir* or the other queries.
 * IMMatrix3x3 extends IDisposable, so each instance is meant to be disposed, for example in a
 * using block.
 */
using System;

namespace ZalviRio.Math
{
    /// <summary>
    /// An interface to manipulate 3D rotation matrices.
    /// </summary>
	public interface IMMatrix3x3 : IWrapper, IDisposable
	{
		/// <summary>
		/// The parameter name places the argument as the right operand. Matrix products do not
		/// commute, so swapping receiver and argument generally gives a different matrix.
		/// </summary>
		IMMatrix3x3 Transform(IMMatrix3x3 Matrix_On_Right_of_Operator);
        MGVectorT<double> Transform(MGVectorT<double> VectorToMult);
        ZalviRio.Point.MGPointT<double> Transform(ZalviRio.Point.MGPointT<double> PointToMult);
		IMMatrix3x3 Transform(double iValueToMult);
		bool IsEqual(IMMatrix3x3 MatrixToCompare);
		bool IsNotEqual(IMMatrix3x3 MatrixToCompare);
		/// <summary>
		/// The result comes back through ref Result rather than a return value. C# requires a ref
		/// argument to be a definitely assigned variable, so callers declare and initialise it
		/// first.
		/// </summary>
		void ProductMatrixPoint2D(ZalviRio.Point.MGPointT<double> Point, ref ZalviRio.Point.MGPointT<double> Result);
        void InitLine(ref MGVectorT<double> Line, byte position);
		/// <summary>
		/// Row and column selectors are byte, so any value from 0 to 255 compiles. The parameter
		/// names say numbering starts at 1, so the three rows or columns are 1, 2 and 3, not 0 to
		/// 2.
		/// </summary>
		MGVectorT<double> getLine(byte Ligne_number_starting_at_1);
		MGVectorT<double> getColomn(byte Column_number_starting_at_1);
		MGVectorT<double> GetDirX();
		MGVectorT<double> GetDirY();
		MGVectorT<double> GetDirZ();
		/// <summary>
		/// GetDir picks a direction through a short selector, where GetDirX, GetDirY and GetDirZ
		/// are fixed accessors.
		/// </summary>
		MGVectorT<double> GetDir(short iDir);
		void setColomn(MGVectorT<double> ColumnToSet, byte Column_number_starting_at_1);
        int InitLandmarkZ(MGVectorT<double> Vz);
		void InitIdentity();
		bool IsIdentity();
		bool IsNull();
		void InitNull();
        /// <summary>
        /// The three single-angle rotations return void. The vector-based and point-based
        /// initialisers below return int, so only those report an outcome.
        /// </summary>
        void InitRotOx(double Rotation_angle_in_radian);
        void InitRotOy(double Rotation_angle_in_radian);
        void InitRotOz(double Rotation_angle_in_radian);
        int InitRotOz(MGVectorT<double> Vector_with_Yzero_after_rotation);
        int InitRotOz(ZalviRio.Point.MGPointT<double> Point_with_Yzero_after_rotation);
        int InitRotOz(MGVectorT<double> Fixed_Vector, MGVectorT<double> Vector_to_Align_on_Fixed_Vector);
        int InitRotOz(ZalviRio.Point.MGPointT<double> Fixed_Point, ZalviRio.Point.MGPointT<double> Point_to_Align_on_Fixed_Point);
        int InitRot(MGVectorT<double> Fixed_Vector, MGVectorT<double> Vector_to_Align_on_Fixed_Vector);
        int InitRot(ZalviRio.Point.MGPointT<double> Fixed_Point, ZalviRio.Point.MGPointT<double> Point_to_Align_on_Fixed_Point);
        int InitRot(MGVectorT<double> FixedVector1, MGVectorT<double> FixedVector2, MGVectorT<double> MobileVector1, MGVectorT<double> MobileVector2);
        int InitRot(ZalviRio.Point.MGPointT<double> FixedPoint1, ZalviRio.Point.MGPointT<double> FixedPoint2, ZalviRio.Point.MGPointT<double> MobilePoint1, ZalviRio.Point.MGPointT<double> MobilePoint2);
        /// <summary>
        /// The angle unit is an int here but a short in the three-angle overload, which also takes
        /// a short iSequence selector.
        /// </summary>
        int InitRot(MGVectorT<double> AxisVect, double Ang, int Unit);
		int InitRot(double AngX, double AngY, double AngZ, short Unit, short iSequence);
		void InitVal(double V1, double V2, double V3, double V4, double V5, double V6, double V7, double V8, double V9);
		IMMatrix3x3 Transpose();
		double Determinant();
		int InitInverse(IMMatrix3x3 Mat);
		void InitFromVect(MGVectorT<double> VDir1, int Dir1, MGVectorT<double> VDir2, int Dir2);
		/// <summary>
		/// ComputeSVD is void, so U, S and Vt receive the results. The caller creates those three
		/// matrices before the call.
		/// </summary>
		void ComputeSVD(IMMatrix3x3 U, IMMatrix3x3 S, IMMatrix3x3 Vt);
		void ComputeGramSchmidtOrtho(IMMatrix3x3 ortho);
		void Interpolate(double iParam, IMMatrix3x3 iMat0, IMMatrix3x3 iMat1);
        IMMatrix3x3 TimesTranspose(IMMatrix3x3 iMat);
        void ToAxisAngle(ref MGVectorT<double> rkAxis, ref double rfAngle);
	}

    /// <summary>
    /// Static methods of interface IMMatrix3x3.
    /// </summary>
    public interface IMMatrix3x3Static
    {
        /// <summary>
        /// Each method takes the matrix explicitly. Results come back through ref parameters, and
        /// Solve3Equations also returns an int.
        /// </summary>
        void ProductMatrixPoint(IMMatrix3x3 Mat, ZalviRio.Point.MGPointT<double> Point, ref ZalviRio.Point.MGPointT<double> Result);
        void ProductMatrixVector(IMMatrix3x3 Mat, MGVectorT<double> Vector, ref MGVectorT<double> Result);
        int Solve3Equations(IMMatrix3x3 Matrix, MGVectorT<double> Vector, ref MGVectorT<double> Solution);
    }
}
