using System;
using System.Linq;
using System.Runtime.InteropServices;


/// <summary>
/// Contains automatic generated methods
/// </summary>
public sealed class SurfacePointHandle : IDisposable
{
  private unsafe global::ZalviRio.Feature.MF_SurfacePoint* nativePointer;

  /// <summary>
  /// Volatile so that a flag set on one thread is seen by another, including the finalizer. Nothing
  /// here locks, so two Dispose calls racing each other could still both free the object.
  /// </summary>
  private volatile bool isDisposed;

  public unsafe SurfacePointHandle(NoInit noInit)
  {
    // A NoInit handle begins already disposed with no pointer, so Dispose never frees anything for
    // it.
    this.isDisposed = true;
    this.nativePointer = null;
  }

  private void DisposeOnce()
  {
    // The flag makes an explicit Dispose free the native object at most once.
    if (!this.isDisposed)
    {
      this.isDisposed = true;
      this.DestroyNative();
    }
  }

  private unsafe void DestroyNative()
  {
    // Frees the object without checking the flag or the pointer, so whatever calls this must rule
    // out a second free.
    global::Module1.delete(this.nativePointer);
    this.nativePointer = null;
  }

  /// <summary>
  /// this method releases the object (sets the pointer to null) - this method excludes the native destructor of this object to be called (useful when persistence is used)
  /// </summary>
  public unsafe void releasePtr()
  {
    // Clears the pointer without freeing it, so ownership of the native object passes away from
    // this handle.
    if (!this.isDisposed)
    {
      this.isDisposed = true;
      this.nativePointer = null;
    }
  }

  /// <summary>
  /// this is the Indicates whether the current native instance is still valid or not (after an instance is disposed or the native memory has been released (releasePtr method) the instance is considered to be invalid)
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  public unsafe bool IsDisposed()
  {
    // Also reports disposed when a constructor stored a null pointer, for example after a failed
    // allocation.
    return this.isDisposed || this.nativePointer == null;
  }

  /// <summary>
  /// this is generator generated standard function (returns the native pointer to the native object instance)
  /// </summary>
  public unsafe global::ZalviRio.Feature.MF_SurfacePoint* get()
  {
    return this.nativePointer;
  }

  /// <summary>
  /// also called from gc dispose. see comments here: https://msdn.microsoft.com/en-us/library/498928w2(v=vs.110).aspx
  /// </summary>
  [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
  protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    if (disposing)
    {
      DisposeOnce();
    }
    else
    {
      // On the finalizer path the isDisposed flag is not checked before freeing.
      DestroyNative();
    }
  }

  /// <summary>
  /// this is automatic C# .NET standard IDisposable pattern dispose() function
  /// </summary>
  public void Dispose()
  {
    this.Dispose(true);
    global::System.GC.SuppressFinalize(this);
  }

  /// <summary>
  /// this is the generator generated function init by native pointer
  /// </summary>
  /// <param name="inNativePointer">the passed native pointer</param>
  public unsafe SurfacePointHandle(global::ZalviRio.Feature.MF_SurfacePoint* inNativePointer)
  {
    this.nativePointer = inNativePointer;
    this.isDisposed = false;
  }

  /// <summary>
  /// constructor. Initializes the native pointer by calling the native constructor.
  /// </summary>
  public unsafe SurfacePointHandle()
  {
    this.isDisposed = false;
    // 224 bytes are requested for the native surface point, and the cleanup below frees the same
    // size, so the two numbers must stay equal.
    var memory = (global::ZalviRio.Feature.MF_SurfacePoint*)global::Module1.AllocateBlock(224uL);
    var constructed = false;
    global::ZalviRio.Feature.MF_SurfacePoint* gcInnerNativeThis;
    try
    {
      if (memory != null)
      {
        gcInnerNativeThis = global::Module1.MF_SurfacePoint_Construct(memory);
        // The flag is set only after the native constructor returns, so if that constructor
        // throws, the finally frees the raw block.
        constructed = true;
      }
      else
      {
        // If the allocation fails, the handle keeps a null pointer and IsDisposed reports true
        // instead of an exception being thrown.
        gcInnerNativeThis = null;
        constructed = true;
      }
    }
    finally
    {
      if (!constructed)
      {
        global::Module1.FreeBlockSized(memory, 224uL);
      }
    }
    this.nativePointer = gcInnerNativeThis;
  }
}
