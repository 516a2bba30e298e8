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
  public partial class MFSphere : MGFeature, IMFSphere
  {
        /// <summary>
    /// Contains a FSphere (native object, which will be 
    /// destroyed, when this object will be GC'ed)
    /// </summary>
    private readonly global::SphereHandle m_FSphere;

    /// <summary>
    /// This method overrides the IWrapper method - calling this method
    /// is the same as calling getFSphere.
    /// </summary>
    /// <returns>The native object</returns>
    public override unsafe void* GetPointer()
    {
      // Returns null after release or disposal.
      return this.m_FSphere.get();
    }

    /// <summary>
    /// This method overrides the IWrapper method. It marks the native
    /// object, so it only will be released on the .NET side (and not
    /// destroyed).
    /// </summary>
    public override void releasePtr()
    {
      // The native sphere is then no longer freed by this wrapper.
      this.m_FSphere.releasePtr();
    }

    public virtual unsafe FSphere* getFSphere()
    {
      return (FSphere*)GetPointer();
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
        return this.m_FSphere.IsDisposed();
      }
    }

    /// <summary>
    /// generator generated static GcNew method, which is used to create a new C# instance of this class.
    /// </summary>
    public static unsafe MFSphere GcNew(FSphere* pNative)
    {
      // The wrapper takes ownership of pNative.
      return new MFSphere(pNative);
    }

    public void ReservedSphere()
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
          // The base class is disposed first, then the handle, which is disposed even if the base
          // throws.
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
            this.m_FSphere.Dispose();
          }
        }
      }
      // Only the finalizer path reaches this line.
      base.Dispose(false);
    }
  }
}
