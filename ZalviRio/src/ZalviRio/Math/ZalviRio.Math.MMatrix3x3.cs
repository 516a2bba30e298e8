namespace ZalviRio.Math
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.ExceptionServices;

    /// <summary>
    /// <para>3x3 matrices (and with 3x1 vectors like n-dim points with no translation)</para>
    /// </summary>
    public unsafe partial class MMatrix3x3 : IMMatrix3x3
    {
        /// <summary>
        /// The one owner of the native matrix for this wrapper.
        /// </summary>
        private readonly global::NativeMatrix3x3Handle m_Matrix3x3;

        #region Precompiler Entry

        /// <summary>
        /// <para>Calls constructor passing arguments</para>
        /// </summary>
        public static unsafe MMatrix3x3 GcNew(Matrix3x3* pNative) => new MMatrix3x3(pNative)
;
        #endregion Precompiler Entry

        #region Properties

        /// <summary>
        /// Checks whether the wrapped native object has been disposed e.g through a call to <see cref="IDisposable.Dispose()"/>
        /// </summary>
        /// <value> <c>true</c> if disposed; otherwise, <c>false</c> </value>
        public virtual bool IsDisposed
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                var handle = m_Matrix3x3;
                return handle.IsDisposed();
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// <para>tests if this matrix is equal to another one.</para>
        /// </summary>
        /// <returns>
        /// <para>'true' if the matrices are equal, 'false' otherwise.</para>
        /// </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsEqual(global::ZalviRio.Math.IMMatrix3x3 MatrixToCompare)
        {
            // MatrixToCompare must wrap a Matrix3x3, because the cast is not checked.
            var MatrixToCompare_ = (global::ZalviRio.Math.Matrix3x3*)MatrixToCompare.get();
            var matrix = this.getMatrix3x3();
            return Module1.Matrix33IsEqual(matrix, MatrixToCompare_);
        }

        /// <summary>
        /// <para>tests if this matrix is different than another one.</para>
        /// </summary>
        /// <returns>
        /// <para>'true' if the matrices are different, 'false' otherwise.</para>
        /// </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsNotEqual(global::ZalviRio.Math.IMMatrix3x3 MatrixToCompare)
        {
            var MatrixToCompare_ = (global::ZalviRio.Math.Matrix3x3*)MatrixToCompare.get();
            // This is a separate native call, not the negation of IsEqual.
            var matrix = this.getMatrix3x3();
            return Module1.Matrix33IsNotEqual(matrix, MatrixToCompare_);
        }

        /// <summary>
        /// <para>set this matrix to identity</para>
        /// </summary>
        public virtual void InitIdentity()
        {
            var matrix = this.getMatrix3x3();
            Module1.Matrix33InitIdentity(matrix);
        }

        /// <summary>
        /// <para>tests if matrix is null</para>
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsNull()
        {
            // Tests whether every entry is zero.
            var matrix = this.getMatrix3x3();
            return Module1.Matrix33IsNull(matrix);
        }

        /// <summary>
        /// <para>set this matrix to null matrix</para>
        /// </summary>
        public virtual void InitNull()
        {
            var matrix = this.getMatrix3x3();
            Module1.Matrix33InitNull(matrix);
        }

        /// <summary>
        /// <para>Give this matrix a rotation angle for a rotation around one of the cartesian X,Y or Z axis.</para>
        /// </summary>
        /// <param name="Rotation_angle_in_radian">
        /// <para>rotation angle</para>
        /// </param>
        public virtual void InitRotOx(double Rotation_angle_in_radian)
        {
            var matrix = this.getMatrix3x3();
            // The angle is in radians and turns about X. The other InitRot methods turn about Y
            // and Z.
            Module1.Matrix33InitRotOx(matrix, Rotation_angle_in_radian);
        }

        /// <summary>
        /// <para>Give this matrix a rotation angle for a rotation around one of the cartesian X,Y or Z axis.</para>
        /// </summary>
        /// <param name="Rotation_angle_in_radian">
        /// <para>rotation angle</para>
        /// </param>
        public virtual void InitRotOy(double Rotation_angle_in_radian)
        {
            var matrix = this.getMatrix3x3();
            Module1.Matrix33InitRotOy(matrix, Rotation_angle_in_radian);
        }

        /// <summary>
        /// <para>Give this matrix a rotation angle for a rotation around one of the cartesian X,Y or Z axis.</para>
        /// </summary>
        /// <param name="Rotation_angle_in_radian">
        /// <para>rotation angle</para>
        /// </param>
        public virtual void InitRotOz(double Rotation_angle_in_radian)
        {
            var matrix = this.getMatrix3x3();
            Module1.Matrix33InitRotOz(matrix, Rotation_angle_in_radian);
        }

        /// <summary>
        /// <para>Give this matrix a rotation angle for a rotation around one of the cartesian X,Y or Z axis.</para>
        /// </summary>
        /// <param name="AngX">
        /// <para>first angle</para>
        /// </param>
        /// <param name="AngY">
        /// <para>second angle</para>
        /// </param>
        /// <param name="AngZ">
        /// <para>third angle</para>
        /// </param>
        /// <param name="Unit">
        /// <para>unit, K_MM3_DEG = 0 or K_MM3_RAD = 1</para>
        /// </param>
        /// <returns>
        /// <para>0 if successful</para>
        /// <para>-1 if error on the angle, the entry matrix is null. In this case, K_MM3_RAD is the default</para>
        /// </returns>
        public virtual int InitRot(double AngX, double AngY, double AngZ, short Unit, short iSequence)
        {
            var matrix = this.getMatrix3x3();
            // Unit 0 means degrees and 1 means radians. iSequence sets the order in which the
            // three axes are applied. A return of -1 means an error.
            return Module1.Matrix33InitRot(matrix, AngX, AngY, AngZ, Unit, iSequence);
        }

        public virtual void ComputeSVD(global::ZalviRio.Math.IMMatrix3x3 U, global::ZalviRio.Math.IMMatrix3x3 S, global::ZalviRio.Math.IMMatrix3x3 Vt)
        {
            // U, S and Vt must be live Matrix3x3 wrappers, because the native side writes the
            // results into them.
            var U_ = (global::ZalviRio.Math.Matrix3x3*)U.get();
            var S_ = (global::ZalviRio.Math.Matrix3x3*)S.get();
            var Vt_ = (global::ZalviRio.Math.Matrix3x3*)Vt.get();
            var matrix = this.getMatrix3x3();
            Module1.Matrix33ComputeSVD(matrix, U_, S_, Vt_);
        }

        public virtual void ComputeGramSchmidtOrtho(global::ZalviRio.Math.IMMatrix3x3 ortho)
        {
            // The result goes into ortho, and this matrix is passed as the input.
            var ortho_ = (global::ZalviRio.Math.Matrix3x3*)ortho.get();
            var matrix = this.getMatrix3x3();
            Module1.Matrix33ComputeGramSchmidtOrtho(matrix, ortho_);
        }

        public virtual void Interpolate(double iParam, global::ZalviRio.Math.IMMatrix3x3 iMat0, global::ZalviRio.Math.IMMatrix3x3 iMat1)
        {
            // iParam blends iMat0 and iMat1, and the result is written into this matrix.
            var iMat0_ = (global::ZalviRio.Math.Matrix3x3*)iMat0.get();
            var iMat1_ = (global::ZalviRio.Math.Matrix3x3*)iMat1.get();
            var matrix = this.getMatrix3x3();
            Module1.Matrix33Interpolate(matrix, iParam, iMat0_, iMat1_);
        }

        public void NoOperation()
        {
        }

        #endregion Public Methods

        #region Funcs and Actions

        /// <summary>
        /// <para>Return pointer passed to constructor</para>
        /// </summary>
        public virtual void * get()
        {
            // Can return null after release or dispose.
            return this.m_Matrix3x3.get();
        }

        public virtual void releasePtr()
        {
            // The native matrix is handed back and is not released on Dispose.
            this.m_Matrix3x3.releasePtr();
        }

        /// <summary>
        /// <para>For internal purposes: return a pointer to the native object</para>
        /// </summary>
        public virtual ZalviRio.Math.Matrix3x3* getMatrix3x3()
        {
            // Every matrix method uses this cast, which does no disposed check.
            return (Matrix3x3 *)(this.get());
        }
        #endregion Funcs and Actions

        #region Dispose

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only explicit disposal touches the handle. The handle's finalizer takes care of the
            // other path.
            if (disposing)
            {
                m_Matrix3x3.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Dispose
    }
}
