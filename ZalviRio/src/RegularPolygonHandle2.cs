/*
 * Wraps one native MF_RegularPolygon pointer, built here in a 240-byte block or adopted from a
 * caller. Disposal goes through Release, which checks and sets isDisposed before calling
 * DestroyNative. releasePtr clears the pointer without destroying it, and IsDisposed treats a null
 * pointer as disposed.
 */
using System;
using ZalviRio.Feature;

public sealed partial class RegularPolygonHandle2 : IDisposable {
  private unsafe MF_RegularPolygon* nativePointer;
  private volatile bool isDisposed;

  public unsafe RegularPolygonHandle2(MF_RegularPolygon* inNativePointer) {
    nativePointer = inNativePointer;
    isDisposed = false;
  }

  public unsafe RegularPolygonHandle2(NoInit noInit) {
    isDisposed = true;
    nativePointer = null;
  }

  public unsafe RegularPolygonHandle2() {
    isDisposed = false;
    MF_RegularPolygon* memory = (MF_RegularPolygon*)Module1.AllocateBlock(240ul);
    if (memory == null) {
      nativePointer = null;
      return;
    }
    try {
      nativePointer = Module1.MF_RegularPolygon_Construct(memory);
    } catch {
      Module1.FreeBlockSized(memory, 240ul);
      throw;
    }
  }

  ~RegularPolygonHandle2() {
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

  public unsafe MF_RegularPolygon* get() {
    return nativePointer;
  }

  /// <summary>
  /// disposing is true only when called from Dispose(), which goes through the guarded Release. The
  /// finalizer passes false, and that branch calls DestroyNative directly.
  /// </summary>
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
