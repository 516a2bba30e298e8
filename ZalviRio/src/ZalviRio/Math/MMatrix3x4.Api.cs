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
    public unsafe partial class MMatrix3x4
    {
        /// <summary>
        /// Composes two affine matrices into a new MMatrix3x4. This matrix is passed to
        /// Module1.Matrix34Multiply as the left factor and the argument as the right, and the
        /// product is written into the new object's storage. Because matrix products don't commute,
        /// a.Transform(b) and b.Transform(a) generally differ. The argument's get() result is cast
        /// straight to Matrix3x4*, so it must come from an implementation whose get() returns that
        /// layout, and a null argument throws NullReferenceException on the get() call.
        /// </summary>
        public virtual IMMatrix3x4 Transform(IMMatrix3x4 Matrix_On_Right_of_Operator)
        {
            // The product goes into a freshly created matrix, so neither operand is the
            // destination of the multiply.
            MMatrix3x4 result = new MMatrix3x4();
            Module1.Matrix34Multiply(getMatrix3x4(), (Matrix3x4*)Matrix_On_Right_of_Operator.get(), result.getMatrix3x4());
            return result;
        }

        /// <summary>
        /// Applies this matrix to one point. The X, Y and Z of the argument are copied into a
        /// GPointDouble and passed to Module1.Matrix34Apply, and the returned coordinates are
        /// copied into a new MGPointT&lt;double&gt; that is returned.
        /// </summary>
        public virtual ZalviRio.Point.MGPointT<double> Transform(ZalviRio.Point.MGPointT<double> PointToMult)
        {
            GPointDouble p = Module1.Matrix34Apply(getMatrix3x4(), new GPointDouble { x = PointToMult.X, y = PointToMult.Y, z = PointToMult.Z });
            return new MGPointT<double>(p.x, p.y, p.z);
        }

        /// <summary>
        /// Throws NotSupportedException before assigning oResult, so the caller's variable keeps
        /// its value; Transform(MGPointT&lt;double&gt;) above is the working way to map a point
        /// with this class.
        /// </summary>
        public virtual void ProductMatrixPoint(ZalviRio.Point.MGPointT<double> iPoint, ref ZalviRio.Point.MGPointT<double> oResult)
        {
            throw new NotSupportedException("IMMatrix3x4.ProductMatrixPoint is not wrapped in this build.");
        }

        public virtual void ProductMatrixPoint2D(ZalviRio.Point.MGPointT<double> Point, ref ZalviRio.Point.MGPointT<double> Result)
        {
            throw new NotSupportedException("IMMatrix3x4.ProductMatrixPoint2D is not wrapped in this build.");
        }

        /// <summary>
        /// Rewrites this matrix in place through Module1.Matrix34InitScale, with the centre copied
        /// field by field into a GPointDouble and one factor for all three axes. InitScaleXYZ, the
        /// per-axis form, throws instead, so unequal axis factors can't be built here.
        /// </summary>
        public virtual void InitScale(ZalviRio.Point.MGPointT<double> Scale_center, double GlobalScale)
        {
            Module1.Matrix34InitScale(getMatrix3x4(), new GPointDouble { x = Scale_center.X, y = Scale_center.Y, z = Scale_center.Z }, GlobalScale);
        }

        public virtual void InitScaleXYZ(ZalviRio.Point.MGPointT<double> Scale_center, double XScale, double YScale, double ZScale)
        {
            throw new NotSupportedException("IMMatrix3x4.InitScaleXYZ is not wrapped in this build.");
        }

        public virtual void GetScaleXYZ(ref double oXScale, ref double oYScale, ref double oZScale)
        {
            throw new NotSupportedException("IMMatrix3x4.GetScaleXYZ is not wrapped in this build.");
        }

        public virtual int InitScaleAxis(ZalviRio.Point.MGPointT<double> Scale_center, MGVectorT<double> AxisVect, double Scale)
        {
            throw new NotSupportedException("IMMatrix3x4.InitScaleAxis is not wrapped in this build.");
        }

        public virtual int InitScalePlane(ZalviRio.Point.MGPointT<double> Scale_center, MGVectorT<double> PlaneDir, double Scale)
        {
            throw new NotSupportedException("IMMatrix3x4.InitScalePlane is not wrapped in this build.");
        }

        public virtual void InitMirrorPnt(ZalviRio.Point.MGPointT<double> MirrorCenter)
        {
            throw new NotSupportedException("IMMatrix3x4.InitMirrorPnt is not wrapped in this build.");
        }

        public virtual void InitMirrorAxis(ZalviRio.Point.MGPointT<double> AxisP1, ZalviRio.Point.MGPointT<double> AxisP2)
        {
            throw new NotSupportedException("IMMatrix3x4.InitMirrorAxis is not wrapped in this build.");
        }

        public virtual void InitMirrorPlane(ZalviRio.Point.MGPointT<double> PlaneP0, ZalviRio.Point.MGPointT<double> PlaneP1, ZalviRio.Point.MGPointT<double> PlaneP2)
        {
            throw new NotSupportedException("IMMatrix3x4.InitMirrorPlane is not wrapped in this build.");
        }

        public virtual void InitMirrorPlane(ZalviRio.Point.MGPointT<double> PlanePnt, MGVectorT<double> NormalVect)
        {
            throw new NotSupportedException("IMMatrix3x4.InitMirrorPlane is not wrapped in this build.");
        }

        /// <summary>
        /// InitRotX, InitRotY, InitRotZ and the other Init members below throw
        /// NotSupportedException before reading any argument, so this matrix keeps its previous
        /// contents when they are called.
        /// </summary>
        public virtual void InitRotX(ZalviRio.Point.MGPointT<double> RotationCenter, double AngleInRadian)
        {
            throw new NotSupportedException("IMMatrix3x4.InitRotX is not wrapped in this build.");
        }

        public virtual void InitRotY(ZalviRio.Point.MGPointT<double> RotationCenter, double AngleInRadian)
        {
            throw new NotSupportedException("IMMatrix3x4.InitRotY is not wrapped in this build.");
        }

        public virtual void InitRotZ(ZalviRio.Point.MGPointT<double> RotationCenter, double AngleInRadian)
        {
            throw new NotSupportedException("IMMatrix3x4.InitRotZ is not wrapped in this build.");
        }

        public virtual int InitRot(ZalviRio.Point.MGPointT<double> Rot_center, ZalviRio.Point.MGPointT<double> Fixed_Pt, ZalviRio.Point.MGPointT<double> Pt_to_Align)
        {
            throw new NotSupportedException("IMMatrix3x4.InitRot is not wrapped in this build.");
        }

        public virtual int InitRot(ZalviRio.Point.MGPointT<double> AxisPt1, ZalviRio.Point.MGPointT<double> AxisPt2, double Ang, int Unit)
        {
            throw new NotSupportedException("IMMatrix3x4.InitRot is not wrapped in this build.");
        }

        public virtual int InitRot(ZalviRio.Point.MGPointT<double> AxisPt1, MGVectorT<double> AxisVect, double Ang, int Unit)
        {
            throw new NotSupportedException("IMMatrix3x4.InitRot is not wrapped in this build.");
        }

        public virtual int InitAlign(ZalviRio.Point.MGPointT<double> Fixed_P1, ZalviRio.Point.MGPointT<double> Fixed_P2, ZalviRio.Point.MGPointT<double> Mobile_P1, ZalviRio.Point.MGPointT<double> Mobile_P2)
        {
            throw new NotSupportedException("IMMatrix3x4.InitAlign is not wrapped in this build.");
        }

        public virtual int InitAlign(ZalviRio.Point.MGPointT<double> Fixed_P1, ZalviRio.Point.MGPointT<double> Fixed_P2, ZalviRio.Point.MGPointT<double> Fixed_P3, ZalviRio.Point.MGPointT<double> Mobile_P1, ZalviRio.Point.MGPointT<double> Mobile_P2, ZalviRio.Point.MGPointT<double> Mobile_P3)
        {
            throw new NotSupportedException("IMMatrix3x4.InitAlign is not wrapped in this build.");
        }

        /// <summary>
        /// The default ConstraintBitMask of 0x3F sets the low six bits; the method throws whatever
        /// the mask or the optional FixedPoint and ConstraintAxis are.
        /// </summary>
        public virtual int InitBestAlign(ZalviRio.Point.MGPointT<double>[] TargetPoints, ZalviRio.Point.MGPointT<double>[] SourcePoints, int Mode, uint ConstraintBitMask = 0x3F, ZalviRio.Point.MGPointT<double>? FixedPoint = null, MGVectorT<double>? ConstraintAxis = null)
        {
            throw new NotSupportedException("IMMatrix3x4.InitBestAlign is not wrapped in this build.");
        }

        public virtual int InitBestTranslate(ZalviRio.Point.MGPointT<double>[] TargetPoints, ZalviRio.Point.MGPointT<double>[] SourcePoints)
        {
            throw new NotSupportedException("IMMatrix3x4.InitBestTranslate is not wrapped in this build.");
        }

        public virtual int InitBestRotate(ZalviRio.Point.MGPointT<double>[] TargetPoints, ZalviRio.Point.MGPointT<double>[] SourcePoints, ZalviRio.Point.MGPointT<double> FixPoint)
        {
            throw new NotSupportedException("IMMatrix3x4.InitBestRotate is not wrapped in this build.");
        }

        public virtual void InitFromVectAndOrg(ZalviRio.Point.MGPointT<double> Origin, MGVectorT<double> VDir1, short Dir1, MGVectorT<double> VDir2, short Dir2)
        {
            throw new NotSupportedException("IMMatrix3x4.InitFromVectAndOrg is not wrapped in this build.");
        }

        /// <summary>
        /// Returns a new MMatrix3x3 whose storage Module1.Matrix34GetRotation fills from this
        /// matrix. To write an edited rotation back into this matrix, pass it to SetRotationMatrix.
        /// </summary>
        public virtual IMMatrix3x3 GetRotationMatrix()
        {
            MMatrix3x3 rotation = new MMatrix3x3();
            Module1.Matrix34GetRotation(getMatrix3x4(), rotation.getMatrix3x3());
            return rotation;
        }

        /// <summary>
        /// Writes the 3x3 part of this matrix from iMatrix. As in Transform, iMatrix.get() is cast
        /// to Matrix3x3*, so the argument must supply that layout and must not be null.
        /// </summary>
        public virtual void SetRotationMatrix(IMMatrix3x3 iMatrix)
        {
            Module1.Matrix34SetRotation(getMatrix3x4(), (Matrix3x3*)iMatrix.get());
        }

        /// <summary>
        /// Reads the translation as a GVector3 from Module1.Matrix34GetTranslation and copies x, y
        /// and z into a new vector; together with SetTranslationVector this gives a
        /// read-modify-write pair for the offset part.
        /// </summary>
        public virtual MGVectorT<double> GetTranslationVector()
        {
            GVector3 t = Module1.Matrix34GetTranslation(getMatrix3x4());
            return new MGVectorT<double>(t.x, t.y, t.z);
        }

        /// <summary>
        /// Passes the three components to Module1.Matrix34SetTranslation separately, so no GVector3
        /// is built on this side.
        /// </summary>
        public virtual void SetTranslationVector(MGVectorT<double> iVect)
        {
            Module1.Matrix34SetTranslation(getMatrix3x4(), iVect.X, iVect.Y, iVect.Z);
        }

        /// <summary>
        /// Hands only the member name to Module1.KernelCall and returns Module1.KernelRefused
        /// whatever the components and progress delegate are. This method writes nothing into this
        /// matrix, so callers should compare the result with Module1.KernelRefused before treating
        /// the matrix as a fit.
        /// </summary>
        public virtual short BestFitInertia(IMGComp RefComp, IMGComp CompToAlign, ProgressDelegate ThermoRoot = null)
        {
            Module1.KernelCall("IMMatrix3x4.BestFitInertia");
            return Module1.KernelRefused;
        }

        /// <summary>
        /// Throws NotSupportedException, so an inverse can't be built through this method.
        /// </summary>
        public virtual int InitInverse(IMMatrix3x4 Mat)
        {
            throw new NotSupportedException("IMMatrix3x4.InitInverse is not wrapped in this build.");
        }
    }
}
