using System;
using System.Linq;
using System.Runtime.InteropServices;


/// <summary>
/// Contains automatic generated methods
/// </summary>
public sealed partial class LineHandle : IDisposable
{
  private unsafe global::ZalviRio.Feature.FLine* nativePointer;

  /// <summary>
  /// Volatile so the flag is visible across threads.
  /// </summary>
  private volatile bool isDisposed;

  public unsafe LineHandle(NoInit noInit)
  {
    // Starts disposed, so there is nothing to free.
    this.isDisposed = true;
    this.nativePointer = null;
  }

  private void DisposeOnce()
  {
    // Makes an explicit Dispose free the line only once.
    if (!this.isDisposed)
    {
      this.isDisposed = true;
      this.DestroyNative();
    }
  }

  /// <summary>
  /// this method releases the object (sets the pointer to null) - this method excludes the native destructor of this object to be called (useful when persistence is used)
  /// </summary>
  public unsafe void releasePtr()
  {
    if (!this.isDisposed)
    {
      // The pointer is cleared without being freed; another owner must release the native line.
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
    // A null pointer left by a failed allocation also reports disposed.
    return this.isDisposed || this.nativePointer == null;
  }

  /// <summary>
  /// this is generator generated standard function (returns the native pointer to the native object instance)
  /// </summary>
  public unsafe global::ZalviRio.Feature.FLine* get()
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
      // The finalizer path frees without checking the flag.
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
  public unsafe LineHandle(global::ZalviRio.Feature.FLine* inNativePointer)
  {
    this.nativePointer = inNativePointer;
    this.isDisposed = false;
  }

  /// <summary>
  /// constructor. Initializes the native pointer by calling the native constructor.
  /// </summary>
  public unsafe LineHandle()
  {
    this.isDisposed = false;
    // 208 bytes are requested, and the free below must use the same size.
    var memory = (global::ZalviRio.Feature.FLine*)global::Module1.AllocateBlock(208uL);
    var constructed = false;
    global::ZalviRio.Feature.FLine* gcInnerNativeThis;
    try
    {
      if (memory != null)
      {
        gcInnerNativeThis = global::Module1.FLine_Construct(memory);
        // Set only on success, so the block is freed only if the constructor threw.
        constructed = true;
      }
      else
      {
        // Allocation failure leaves a null pointer rather than throwing.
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
    this.nativePointer = gcInnerNativeThis;
  }
}
