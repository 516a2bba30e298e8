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

namespace ZalviRio.Math
{
    public unsafe partial class MMatrix3x3
    {
        /// <summary>
        /// Supplies MMatrix3x3's product, row and column, axis, rotation-setup, inverse and
        /// decomposition members. Only GetDirX, GetDirY, GetDirZ and InitVal touch matrix values.
        /// They move nine doubles between a stack buffer and the native matrix from getMatrix3x3(),
        /// through Module1.Matrix33Get and Module1.Matrix33Set, indexed row by row. The four
        /// Transform overloads pass one shared name to Module1.KernelCall and return the default of
        /// their return type. All remaining members throw NotSupportedException.
        /// </summary>
        public virtual IMMatrix3x3 Transform(IMMatrix3x3 Matrix_On_Right_of_Operator)
        {
            // Every Transform overload passes the same name, so the matrix, vector, point and
            // scalar products can't be told apart by it; none reads its argument or this matrix.
            Module1.KernelCall("IMMatrix3x3.Transform");
            // The default of an interface type is null, so chaining a call on this result throws
            // NullReferenceException.
            return default;
        }

        public virtual MGVectorT<double> Transform(MGVectorT<double> VectorToMult)
        {
            Module1.KernelCall("IMMatrix3x3.Transform");
            return default;
        }

        public virtual ZalviRio.Point.MGPointT<double> Transform(ZalviRio.Point.MGPointT<double> PointToMult)
        {
            Module1.KernelCall("IMMatrix3x3.Transform");
            return default;
        }

        /// <summary>
        /// Scaling returns null the same way as the matrix product, even when iValueToMult is 1.
        /// </summary>
        public virtual IMMatrix3x3 Transform(double iValueToMult)
        {
            Module1.KernelCall("IMMatrix3x3.Transform");
            return default;
        }

        public virtual void ProductMatrixPoint2D(ZalviRio.Point.MGPointT<double> Point, ref ZalviRio.Point.MGPointT<double> Result)
        {
            // The exception comes before any assignment, so Result keeps the value the caller
            // passed in.
            throw new NotSupportedException("IMMatrix3x3.ProductMatrixPoint2D is not wrapped in this build.");
        }

        public virtual void InitLine(ref MGVectorT<double> Line, byte position)
        {
            throw new NotSupportedException("IMMatrix3x3.InitLine is not wrapped in this build.");
        }

        public virtual MGVectorT<double> getLine(byte Ligne_number_starting_at_1)
        {
            throw new NotSupportedException("IMMatrix3x3.getLine is not wrapped in this build.");
        }

        public virtual MGVectorT<double> getColomn(byte Column_number_starting_at_1)
        {
            throw new NotSupportedException("IMMatrix3x3.getColomn is not wrapped in this build.");
        }

        public virtual MGVectorT<double> GetDirX()
        {
            // The image of the X axis: column 0 of the matrix.
            double* m = stackalloc double[9];
            // The buffer holds exactly nine doubles and lives on the stack only until this method
            // returns, so Matrix33Get must write no more than nine values, and nothing may keep
            // the pointer after the call.
            Module1.Matrix33Get(getMatrix3x3(), m);
            // m is read row-major, with element (r, c) at m[3*r + c], so column 0 sits at indices
            // 0, 3 and 6. If Matrix33Get fills m in the order InitVal hands to Matrix33Set, then
            // InitVal(1, 2, 3, 4, 5, 6, 7, 8, 9) followed by this call gives (1, 4, 7).
            return new MGVectorT<double>(m[0], m[3 + 0], m[6 + 0]);
        }

        public virtual MGVectorT<double> GetDirY()
        {
            // The image of the Y axis: column 1 of the matrix.
            double* m = stackalloc double[9];
            Module1.Matrix33Get(getMatrix3x3(), m);
            // Column 1 sits at indices 1, 4 and 7; after the same InitVal(1, …, 9) this gives (2,
            // 5, 8).
            return new MGVectorT<double>(m[1], m[3 + 1], m[6 + 1]);
        }

        public virtual MGVectorT<double> GetDirZ()
        {
            // The image of the Z axis: column 2 of the matrix.
            double* m = stackalloc double[9];
            Module1.Matrix33Get(getMatrix3x3(), m);
            // Column 2 sits at indices 2, 5 and 8; after InitVal(1, …, 9) this gives (3, 6, 9).
            return new MGVectorT<double>(m[2], m[3 + 2], m[6 + 2]);
        }

        public virtual MGVectorT<double> GetDir(short iDir)
        {
            // Throws for any iDir, while the fixed-axis readers GetDirX, GetDirY and GetDirZ above
            // do return values.
            throw new NotSupportedException("IMMatrix3x3.GetDir is not wrapped in this build.");
        }

        public virtual void setColomn(MGVectorT<double> ColumnToSet, byte Column_number_starting_at_1)
        {
            throw new NotSupportedException("IMMatrix3x3.setColomn is not wrapped in this build.");
        }

        public virtual int InitLandmarkZ(MGVectorT<double> Vz)
        {
            throw new NotSupportedException("IMMatrix3x3.InitLandmarkZ is not wrapped in this build.");
        }

        public virtual bool IsIdentity()
        {
            // Throws rather than returning false, so it can't be used to test an InitVal result.
            throw new NotSupportedException("IMMatrix3x3.IsIdentity is not wrapped in this build.");
        }

        public virtual int InitRotOz(MGVectorT<double> Vector_with_Yzero_after_rotation)
        {
            // All four InitRotOz overloads and all five InitRot overloads throw before anything is
            // written, so the matrix keeps its previous values.
            throw new NotSupportedException("IMMatrix3x3.InitRotOz is not wrapped in this build.");
        }

        public virtual int InitRotOz(ZalviRio.Point.MGPointT<double> Point_with_Yzero_after_rotation)
        {
            throw new NotSupportedException("IMMatrix3x3.InitRotOz is not wrapped in this build.");
        }

        public virtual int InitRotOz(MGVectorT<double> Fixed_Vector, MGVectorT<double> Vector_to_Align_on_Fixed_Vector)
        {
            throw new NotSupportedException("IMMatrix3x3.InitRotOz is not wrapped in this build.");
        }

        public virtual int InitRotOz(ZalviRio.Point.MGPointT<double> Fixed_Point, ZalviRio.Point.MGPointT<double> Point_to_Align_on_Fixed_Point)
        {
            throw new NotSupportedException("IMMatrix3x3.InitRotOz is not wrapped in this build.");
        }

        public virtual int InitRot(MGVectorT<double> Fixed_Vector, MGVectorT<double> Vector_to_Align_on_Fixed_Vector)
        {
            throw new NotSupportedException("IMMatrix3x3.InitRot is not wrapped in this build.");
        }

        public virtual int InitRot(ZalviRio.Point.MGPointT<double> Fixed_Point, ZalviRio.Point.MGPointT<double> Point_to_Align_on_Fixed_Point)
        {
            throw new NotSupportedException("IMMatrix3x3.InitRot is not wrapped in this build.");
        }

        public virtual int InitRot(MGVectorT<double> FixedVector1, MGVectorT<double> FixedVector2, MGVectorT<double> MobileVector1, MGVectorT<double> MobileVector2)
        {
            throw new NotSupportedException("IMMatrix3x3.InitRot is not wrapped in this build.");
        }

        public virtual int InitRot(ZalviRio.Point.MGPointT<double> FixedPoint1, ZalviRio.Point.MGPointT<double> FixedPoint2, ZalviRio.Point.MGPointT<double> MobilePoint1, ZalviRio.Point.MGPointT<double> MobilePoint2)
        {
            throw new NotSupportedException("IMMatrix3x3.InitRot is not wrapped in this build.");
        }

        public virtual int InitRot(MGVectorT<double> AxisVect, double Ang, int Unit)
        {
            throw new NotSupportedException("IMMatrix3x3.InitRot is not wrapped in this build.");
        }

        public virtual void InitVal(double V1, double V2, double V3, double V4, double V5, double V6, double V7, double V8, double V9)
        {
            // Row by row.
            double* m = stackalloc double[9] { V1, V2, V3, V4, V5, V6, V7, V8, V9 };
            // Matrix33Set reads the stack buffer before it goes out of scope. With the layout
            // GetDirX assumes, V1, V2 and V3 form the first row, so V1 becomes the X component
            // from GetDirX, V2 the one from GetDirY and V3 the one from GetDirZ.
            Module1.Matrix33Set(getMatrix3x3(), m);
        }

        public virtual IMMatrix3x3 Transpose()
        {
            throw new NotSupportedException("IMMatrix3x3.Transpose is not wrapped in this build.");
        }

        public virtual double Determinant()
        {
            throw new NotSupportedException("IMMatrix3x3.Determinant is not wrapped in this build.");
        }

        public virtual int InitInverse(IMMatrix3x3 Mat)
        {
            // Throws for any Mat, singular or not, and leaves this matrix unchanged.
            throw new NotSupportedException("IMMatrix3x3.InitInverse is not wrapped in this build.");
        }

        public virtual void InitFromVect(MGVectorT<double> VDir1, int Dir1, MGVectorT<double> VDir2, int Dir2)
        {
            throw new NotSupportedException("IMMatrix3x3.InitFromVect is not wrapped in this build.");
        }

        public virtual IMMatrix3x3 TimesTranspose(IMMatrix3x3 iMat)
        {
            throw new NotSupportedException("IMMatrix3x3.TimesTranspose is not wrapped in this build.");
        }

        public virtual void ToAxisAngle(ref MGVectorT<double> rkAxis, ref double rfAngle)
        {
            // rkAxis and rfAngle keep the caller's values, because the exception comes before any
            // assignment.
            throw new NotSupportedException("IMMatrix3x3.ToAxisAngle is not wrapped in this build.");
        }
    }
}
