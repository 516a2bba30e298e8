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
  public partial class MMF_SurfacePoint : MMFeature, IMMF_SurfacePoint
  {
    /// <summary>
    /// Contains a MF_SurfacePoint (native object, which will be 
    /// destroyed, when this object will be GC'ed)
    /// </summary>
    private readonly global::SurfacePointHandle m_MF_SurfacePoint;

    /// <summary>
    /// Sets the nominal feature
    /// </summary>
    /// <param name="iNominalFeature">nominal feature</param>
    public virtual unsafe int SetNominal(IMFSurfacePoint iNominalFeature)
    {
      // The nominal feature is passed by raw pointer, so it must be live for the call. The int
      // result comes straight from native code.
      var pNominal = (FSurfacePoint*)iNominalFeature.get();
      return global::Module1.MF_SurfacePoint_SetNominal(this.getMF_SurfacePoint(), pNominal);
    }

    /// <summary>
    /// Gets nominal (theoretical) feature
    /// </summary>
    public virtual unsafe IMFSurfacePoint getNominal()
    {
      // A null result from native code means there is no nominal, and null is returned to the
      // caller.
      var fSurfacePoint = global::Module1.MF_SurfacePoint_GetNominal(this.getMF_SurfacePoint());
      IMFSurfacePoint result;
      if (fSurfacePoint != null)
      {
        // 208 bytes are allocated for a copy; the same size must be used in the free below.
        var memory = (FSurfacePoint*)global::Module1.AllocateBlock(208uL);
        var constructed = false;
        FSurfacePoint* gcInnerNativeThis;
        try
        {
          if (memory != null)
          {
            // The data is copied into a new block so that the returned wrapper owns it and can
            // free it without touching the object that produced it.
            gcInnerNativeThis = global::Module1.FSurfacePoint_Construct(memory, fSurfacePoint);
            constructed = true;
          }
          else
          {
            gcInnerNativeThis = null;
            constructed = true;
          }
        }
        finally
        {
          if (!constructed)
          {
            // Runs only if the copy constructor threw, so a failed copy does not leak the
            // allocated block.
            global::Module1.FreeBlockSized(memory, 208uL);
          }
        }
        // If the allocation failed, the wrapper is built around a null pointer and reports itself
        // as disposed.
        result = new MFSurfacePoint(gcInnerNativeThis);
      }
      else
      {
        result = null;
      }
      return result;
    }

    /// <summary>
    /// Returns the actual (resulting) feature
    /// </summary>
    public virtual unsafe IMFSurfacePoint getResult()
    {
      // Built the same way as getNominal. Each call makes a fresh copy, so changing the returned
      // result does not change this feature.
      var fSurfacePoint = global::Module1.MF_SurfacePoint_GetResult(this.getMF_SurfacePoint());
      IMFSurfacePoint result;
      if (fSurfacePoint != null)
      {
        var memory = (FSurfacePoint*)global::Module1.AllocateBlock(208uL);
        var constructed = false;
        FSurfacePoint* gcInnerNativeThis;
        try
        {
          if (memory != null)
          {
            gcInnerNativeThis = global::Module1.FSurfacePoint_Construct(memory, fSurfacePoint);
            constructed = true;
          }
          else
          {
            gcInnerNativeThis = null;
            constructed = true;
          }
        }
        finally
        {
          if (!constructed)
          {
            global::Module1.FreeBlockSized(memory, 208uL);
          }
        }
        result = new MFSurfacePoint(gcInnerNativeThis);
      }
      else
      {
        result = null;
      }
      return result;
    }

    /// <summary>
    /// This method overrides the IWrapper method - calling this method
    /// is the same as calling getMF_SurfacePoint.
    /// </summary>
    /// <returns>The native object</returns>
    public override unsafe void* GetPointer()
    {
      // Returns null once the handle has been released or disposed.
      return this.m_MF_SurfacePoint.get();
    }

    /// <summary>
    /// This method overrides the IWrapper method. It marks the native
    /// object, so it only will be released on the .NET side (and not
    /// destroyed).
    /// </summary>
    public override void releasePtr()
    {
      // The native object is then no longer freed by this wrapper.
      this.m_MF_SurfacePoint.releasePtr();
    }

    public virtual unsafe MF_SurfacePoint* getMF_SurfacePoint()
    {
      return (MF_SurfacePoint*)GetPointer();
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
        return this.m_MF_SurfacePoint.IsDisposed();
      }
    }

    /// <summary>
    /// generator generated static GcNew method, which is used to create a new C# instance of this class.
    /// </summary>
    public static unsafe MMF_SurfacePoint GcNew(MF_SurfacePoint* pNative)
    {
      // The wrapper takes ownership of pNative.
      return new MMF_SurfacePoint(pNative);
    }

    public void ReservedSurfacePoint()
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
          // The finally blocks run in order: the base class is disposed first, then this handle.
          // The inner finally makes sure the handle is disposed even if the base disposal throws.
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
            this.m_MF_SurfacePoint.Dispose();
          }
        }
      }
      // An explicit Dispose has already returned inside the try, so only the finalizer path
      // reaches this line; it leaves the handle to its own cleanup.
      base.Dispose(false);
    }
  }
}
