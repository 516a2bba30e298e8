/*
 * Manages the lifetime of a native MF_Sphere pointer, either adopted from a caller or constructed
 * here in a 264-byte block. A failed construction frees that block before the exception
 * propagates. Dispose() destroys the object once, and releasePtr detaches it without destroying.
 */
using System;
using ZalviRio.Feature;

public sealed partial class SphereHandle2 : IDisposable {
  private unsafe MF_Sphere* nativePointer;
  private volatile bool isDisposed;

  public unsafe SphereHandle2(MF_Sphere* inNativePointer) {
    nativePointer = inNativePointer;
    isDisposed = false;
  }

  public unsafe SphereHandle2(NoInit noInit) {
    isDisposed = true;
    nativePointer = null;
  }

  public unsafe SphereHandle2() {
    isDisposed = false;
    MF_Sphere* memory = (MF_Sphere*)Module1.AllocateBlock(264ul);
    if (memory == null) {
      nativePointer = null;
      return;
    }
    try {
      nativePointer = Module1.MF_Sphere_Construct(memory);
    } catch {
      Module1.FreeBlockSized(memory, 264ul);
      throw;
    }
  }

  ~SphereHandle2() {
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

  public unsafe MF_Sphere* get() {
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
    // Calling SuppressFinalize after Release keeps the finalizer from later running Dispose(false)
    // on an object already destroyed.
    GC.SuppressFinalize(this);
  }
}
