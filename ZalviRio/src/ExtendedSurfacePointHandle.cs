/*
 * Holds a native MF_ExtendedSurfacePoint pointer and decides when it is destroyed. A handle adopts
 * a given pointer, starts empty and already disposed via NoInit, or allocates and constructs the
 * object in a 272-byte block. get returns the raw pointer, and Dispose or the finalizer hand it to
 * DestroyNative.
 */
using System;
using ZalviRio.Feature;

public sealed partial class ExtendedSurfacePointHandle : IDisposable {
  private unsafe MF_ExtendedSurfacePoint* nativePointer;
  private volatile bool isDisposed;

  public unsafe ExtendedSurfacePointHandle(MF_ExtendedSurfacePoint* inNativePointer) {
    nativePointer = inNativePointer;
    isDisposed = false;
  }

  public unsafe ExtendedSurfacePointHandle(NoInit noInit) {
    isDisposed = true;
    nativePointer = null;
  }

  public unsafe ExtendedSurfacePointHandle() {
    isDisposed = false;
    MF_ExtendedSurfacePoint* memory = (MF_ExtendedSurfacePoint*)Module1.AllocateBlock(272ul);
    if (memory == null) {
      nativePointer = null;
      return;
    }
    try {
      nativePointer = Module1.MF_ExtendedSurfacePoint_Construct(memory);
    } catch {
      Module1.FreeBlockSized(memory, 272ul);
      throw;
    }
  }

  ~ExtendedSurfacePointHandle() {
    Dispose(false);
  }

  private void Release() {
    if (!isDisposed) {
      isDisposed = true;
      DestroyNative();
    }
  }

  /// <summary>
  /// Gives up ownership without destroying anything. The flag is set first, so a later Dispose()
  /// finds it set in Release and skips DestroyNative.
  /// </summary>
  public unsafe void releasePtr() {
    if (!isDisposed) {
      isDisposed = true;
      nativePointer = null;
    }
  }

  public unsafe bool IsDisposed() {
    return isDisposed || nativePointer == null;
  }

  public unsafe MF_ExtendedSurfacePoint* get() {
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
