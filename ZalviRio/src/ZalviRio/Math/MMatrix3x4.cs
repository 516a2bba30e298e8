using ZalviRio;
using ZalviRio.Math;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace ZalviRio.Math
{
  /// <summary>
  /// Contains the .NET wrapper for the native object Matrix3x4
  /// </summary>
  public partial class MMatrix3x4 : IMMatrix3x4
  {
    /// <summary>
    /// Contains a Matrix3x4 (native object, which will be destroyed, when this object will be GC'ed)
    /// </summary>
    private readonly global::NativeMatrix3x4Handle m_Matrix3x4;

    /// <summary>
    /// Checks, if the Matrices Mat1 and Mat2 are equal (operator == overloaded)
    /// </summary>
    /// <param name="MatrixToCompare">Input to compare with this</param>
    /// <returns>True, when the Matrices are equal</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsEqual(IMMatrix3x4 MatrixToCompare)
    {
      // The argument is cast straight to a native pointer without a null or disposed check, so
      // both wrappers must still hold live native objects.
      var pOther = (Matrix3x4*)MatrixToCompare.get();
      // The comparison itself happens in native code; this wrapper only passes the two pointers
      // through.
      return global::Module1.Matrix34IsEqual(this.getMatrix3x4(), pOther);
    }

    /// <summary>
    /// Checks if the Matrices Mat1 and Mat2 are not equal (!= operator overloaded)
    /// </summary>
    /// <param name="MatrixToCompare">Input to compare with this</param>
    /// <returns>True, when the Matrices are not equal</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsNotEqual(IMMatrix3x4 MatrixToCompare)
    {
      var pOther = (Matrix3x4*)MatrixToCompare.get();
      // IsNotEqual calls its own native routine instead of negating IsEqual, so the two results
      // are only complementary if the native side keeps them so.
      return global::Module1.Matrix34IsNotEqual(this.getMatrix3x4(), pOther);
    }

    /// <summary>
    /// Sets this to the identity matrix
    /// </summary>
    public virtual unsafe void InitIdentity()
    {
      // Overwrites the native matrix in place; every other wrapper holding this same native
      // pointer sees the change.
      global::Module1.Matrix34InitIdentity(this.getMatrix3x4());
    }

    /// <summary>
    /// Checks if this is the identity matrix
    /// </summary>
    /// <returns>True when it is the identity matrix</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsIdentity()
    {
      return global::Module1.Matrix34IsIdentity(this.getMatrix3x4());
    }

    /// <summary>
    /// Checks wether the Matrix is the null Matrix (eg. because of
    /// division by zero)
    /// </summary>
    /// <returns>Null matrix or not</returns>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool IsNull()
    {
      // The result reflects the native data only; a disposed or released wrapper is reported by
      // IsDisposed, not here.
      return global::Module1.Matrix34IsNull(this.getMatrix3x4());
    }

    /// <summary>
    /// Interpolates between two matrices 
    /// this = (1.0-iParam)*iMat0 + iParam*iMat1
    /// </summary>
    /// <param name="iParam">Interpolation parameter</param>
    /// <param name="iMat0">First matrix (iParam=0.0)</param>
    /// <param name="iMat1">Second matrix (iParam=1.0)</param>
    public virtual unsafe void Interpolate(double iParam, IMMatrix3x4 iMat0, IMMatrix3x4 iMat1)
    {
      // Both source matrices are read through raw pointers, so neither may be disposed or released
      // before this call returns.
      var pMat0 = (Matrix3x4*)iMat0.get();
      var pMat1 = (Matrix3x4*)iMat1.get();
      // Example: with iParam 0.25 the result is 0.75 times iMat0 plus 0.25 times iMat1. The
      // parameter is passed on unchecked, so values outside 0 to 1 go to native code as they are.
      global::Module1.Matrix34Interpolate(this.getMatrix3x4(), iParam, pMat0, pMat1);
    }

    /// <summary>
    /// This method overrides the IWrapper method - calling this method
    /// is the same as calling getMatrix3x4.
    /// </summary>
    /// <returns>The native object</returns>
    public virtual unsafe void* get()
    {
      // Returns null once releasePtr has run, because the handle clears its pointer at that point.
      return this.m_Matrix3x4.get();
    }

    /// <summary>
    /// This method overrides the IWrapper method. It marks the native
    /// object, so it only will be released on the .NET side (and not
    /// destroyed).
    /// </summary>
    public virtual void releasePtr()
    {
      // After this call the handle no longer frees the native matrix, so some other owner must
      // destroy it.
      this.m_Matrix3x4.releasePtr();
    }

    /// <summary>
    /// Returns a typed pointer to the wrapped native object instance
    /// </summary>
    /// <returns>typed pointer to the wrapped native object instance</returns>
    public virtual unsafe Matrix3x4* getMatrix3x4()
    {
      return (Matrix3x4*)this.get();
    }

    /// <summary>
    /// Indicates whether the current native instance is still valid or not (after an instance is disposed or the native memory has been released (releasePtr method) the instance is considered to be invalid)
    /// </summary>    
    public virtual bool IsDisposed
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        return this.m_Matrix3x4.IsDisposed();
      }
    }

    /// <summary>
    /// generator generated static GcNew method, which is used to create a new C# instance of this class.
    /// </summary>
    public static unsafe MMatrix3x4 GcNew(Matrix3x4* pNative)
    {
      // The new wrapper takes over pNative, and disposing it later frees that memory, so the
      // caller must not free it as well.
      return new MMatrix3x4(pNative);
    }

    public void ReservedMatrix3x4()
    {
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // The native handle is disposed only on an explicit Dispose; a call with false leaves it to
      // the handle's own cleanup.
      if (disposing)
      {
        try
        {
          // The empty try with a finally makes the handle disposal run even though the method
          // returns straight away.
          return;
        }
        finally
        {
          this.m_Matrix3x4.Dispose();
        }
      }
    }

    public void Dispose()
    {
      // Finalization is suppressed after disposal so the native object is not freed a second time.
      this.Dispose(true);
      global::System.GC.SuppressFinalize(this);
    }
  }
}
