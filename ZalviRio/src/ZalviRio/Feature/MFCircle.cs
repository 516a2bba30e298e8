using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZalviRio.Feature
{
  using System.Runtime.CompilerServices;

  using System.Runtime.ExceptionServices;

  /// <summary>
  /// this is the generator generated .NET api class.
  /// </summary>
  public partial class MFCircle : MGFeature, IMFCircle
  {
        /// <summary>
    /// Contains a FCircle (native object, which will be 
    /// destroyed, when this object will be GC'ed)
    /// </summary>
    private readonly global::CircleHandle m_FCircle;

    /// <summary>
    /// Sets the radius of the circle
    /// </summary>
    /// <param name="iRadius">the circle radius</param>
    public virtual unsafe void SetRadius(double iRadius)
    {
      // The radius goes to native code unchecked, so zero or negative values are not rejected
      // here.
      global::Module1.FCircle_SetRadius(this.getFCircle(), iRadius);
    }

    public virtual unsafe double GetCircumference()
    {
      // Computed natively from the current circle data.
      return global::Module1.FCircle_GetCircumference(this.getFCircle());
    }

    /// <summary>
    /// This method overrides the IWrapper method - calling this method
    /// is the same as calling getFCircle.
    /// </summary>
    /// <returns>The native object</returns>
    public override unsafe void* GetPointer()
    {
      return this.m_FCircle.get();
    }

    /// <summary>
    /// This method overrides the IWrapper method. It marks the native
    /// object, so it only will be released on the .NET side (and not
    /// destroyed).
    /// </summary>
    public override void releasePtr()
    {
      // After this call the wrapper no longer frees the native circle.
      this.m_FCircle.releasePtr();
    }

    public virtual unsafe FCircle* getFCircle()
    {
      return (FCircle*)GetPointer();
    }

    /// <summary>
    /// Indicates whether the current native instance is still valid or not
    /// (after an instance is disposed or the native memory has been released (releasePtr method) the instance is considered to be invalid)
    /// </summary>    
    public override bool IsDisposed
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        return this.m_FCircle.IsDisposed();
      }
    }

    /// <summary>
    /// generator generated static GcNew method, which is used to create a new C# instance of this class.
    /// </summary>
    public static unsafe MFCircle GcNew(FCircle* pNative)
    {
      // The wrapper takes ownership of pNative.
      return new MFCircle(pNative);
    }

    public void ReservedCircle()
    {
    }

    /// <summary>
    /// also called from gc dispose. see comments here: https://msdn.microsoft.com/en-us/library/498928w2(v=vs.110).aspx
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        try
        {
          // The base class is disposed first, then this handle. The handle is still disposed if
          // the base disposal throws.
          return;
        }
        finally
        {
          try
          {
            base.Dispose(true);
          }
          finally
          {
            this.m_FCircle.Dispose();
          }
        }
      }
      // Reached only on the finalizer path.
      base.Dispose(false);
    }
  }
}
