/*
 * Owns a native MF_RoundSlot pointer created in a 240-byte block or passed in by a caller. The
 * handle gives that pointer to DestroyNative through Dispose or the finalizer. releasePtr detaches
 * the pointer, after which get returns null and IsDisposed reports true.
 */
using System;
using ZalviRio.Feature;

public sealed partial class RoundSlotHandle2 : IDisposable {
  private unsafe MF_RoundSlot* nativePointer;
  private volatile bool isDisposed;

  public unsafe RoundSlotHandle2(MF_RoundSlot* inNativePointer) {
    nativePointer = inNativePointer;
    isDisposed = false;
  }

  /// <summary>
  /// Builds an empty handle that is already marked disposed, so Release and releasePtr do nothing
  /// on it and IsDisposed reports true.
  /// </summary>
  public unsafe RoundSlotHandle2(NoInit noInit) {
    isDisposed = true;
    nativePointer = null;
  }

  public unsafe RoundSlotHandle2() {
    isDisposed = false;
    MF_RoundSlot* memory = (MF_RoundSlot*)Module1.AllocateBlock(240ul);
    if (memory == null) {
      nativePointer = null;
      return;
    }
    try {
      nativePointer = Module1.MF_RoundSlot_Construct(memory);
    } catch {
      Module1.FreeBlockSized(memory, 240ul);
      throw;
    }
  }

  ~RoundSlotHandle2() {
    Dispose(false);
  }

  private void Release() {
    if (!isDisposed) {
      isDisposed = true;
      DestroyNative();
    }
  }

  public unsafe void releasePtr() {
    if (!isDisposed) {
      isDisposed = true;
      nativePointer = null;
    }
  }

  public unsafe bool IsDisposed() {
    return isDisposed || nativePointer == null;
  }

  public unsafe MF_RoundSlot* get() {
    return nativePointer;
  }

  private void Dispose(bool disposing) {
    if (disposing) {
      Release();
    } else {
      DestroyNative();
    }
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}
