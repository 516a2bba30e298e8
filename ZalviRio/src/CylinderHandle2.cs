/*
 * Ties the lifetime of one native MF_Cylinder pointer to IDisposable and a finalizer. Dispose()
 * destroys the object at most once through the guarded Release. releasePtr hands ownership away by
 * nulling the pointer without destroying it. The default constructor allocates and constructs the
 * object in a 272-byte block.
 */
using System;
using ZalviRio.Feature;

public sealed partial class CylinderHandle2 : IDisposable {
  private unsafe MF_Cylinder* nativePointer;
  private volatile bool isDisposed;

  public unsafe CylinderHandle2(MF_Cylinder* inNativePointer) {
    nativePointer = inNativePointer;
    isDisposed = false;
  }

  public unsafe CylinderHandle2(NoInit noInit) {
    isDisposed = true;
    nativePointer = null;
  }

  public unsafe CylinderHandle2() {
    isDisposed = false;
    MF_Cylinder* memory = (MF_Cylinder*)Module1.AllocateBlock(272ul);
    if (memory == null) {
      nativePointer = null;
      return;
    }
    try {
      nativePointer = Module1.MF_Cylinder_Construct(memory);
    } catch {
      Module1.FreeBlockSized(memory, 272ul);
      throw;
    }
  }

  ~CylinderHandle2() {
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

  /// <summary>
  /// Reports true for a NoInit handle and after releasePtr or Dispose. It also reports true when
  /// the 272-byte allocation returned null, since that leaves the pointer null while the flag stays
  /// false.
  /// </summary>
  public unsafe bool IsDisposed() {
    return isDisposed || nativePointer == null;
  }

  public unsafe MF_Cylinder* get() {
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
