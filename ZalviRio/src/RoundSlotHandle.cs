using System;
using System.Linq;
using System.Runtime.InteropServices;


/// <summary>
/// Contains automatic generated methods
/// </summary>
public sealed partial class RoundSlotHandle : IDisposable
{
  private unsafe global::ZalviRio.Feature.FRoundSlot* nativePointer;

  /// <summary>
  /// Volatile so the flag is visible across threads.
  /// </summary>
  private volatile bool isDisposed;

  public unsafe RoundSlotHandle(NoInit noInit)
  {
    // Starts disposed, so there is nothing to free.
    this.isDisposed = true;
    this.nativePointer = null;
  }

  private void DisposeOnce()
  {
    // Makes an explicit Dispose free the slot only once.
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
      // The pointer is dropped without being freed; another owner must release the native slot.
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
    // A null pointer from a failed allocation also counts as disposed.
    return this.isDisposed || this.nativePointer == null;
  }

  /// <summary>
  /// this is generator generated standard function (returns the native pointer to the native object instance)
  /// </summary>
  public unsafe global::ZalviRio.Feature.FRoundSlot* get()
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
  public unsafe RoundSlotHandle(global::ZalviRio.Feature.FRoundSlot* inNativePointer)
  {
    this.nativePointer = inNativePointer;
    this.isDisposed = false;
  }

  /// <summary>
  /// constructor. Initializes the native pointer by calling the native constructor.
  /// </summary>
  public unsafe RoundSlotHandle()
  {
    this.isDisposed = false;
    // 216 bytes are requested, and the free below must use the same size.
    var memory = (global::ZalviRio.Feature.FRoundSlot*)global::Module1.AllocateBlock(216uL);
    var constructed = false;
    global::ZalviRio.Feature.FRoundSlot* gcInnerNativeThis;
    try
    {
      if (memory != null)
      {
        gcInnerNativeThis = global::Module1.FRoundSlot_Construct(memory);
        // Set only on success, so the block is freed only if the constructor threw.
        constructed = true;
      }
      else
      {
        // Allocation failure leaves a null pointer and no exception.
        gcInnerNativeThis = null;
        constructed = true;
      }
    }
    finally
    {
      if (!constructed)
      {
        global::Module1.FreeBlockSized(memory, 216uL);
      }
    }
    this.nativePointer = gcInnerNativeThis;
  }
}
