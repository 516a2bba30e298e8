/*
 * Owns one native MF_Cone pointer and ends its life through Dispose or the finalizer. The pointer
 * can come from a caller, from a 280-byte block built here, or be absent under NoInit. releasePtr
 * detaches the pointer, so Dispose no longer destroys it.
 */
using System;
using ZalviRio.Feature;

public sealed partial class ConeHandle : IDisposable {
  private unsafe MF_Cone* nativePointer;
  private volatile bool isDisposed;

  public unsafe ConeHandle(MF_Cone* inNativePointer) {
    nativePointer = inNativePointer;
    isDisposed = false;
  }

  public unsafe ConeHandle(NoInit noInit) {
    isDisposed = true;
    nativePointer = null;
  }

  public unsafe ConeHandle() {
    isDisposed = false;
    MF_Cone* memory = (MF_Cone*)Module1.AllocateBlock(280ul);
    if (memory == null) {
      nativePointer = null;
      return;
    }
    try {
      nativePointer = Module1.MF_Cone_Construct(memory);
    } catch {
      // The block is freed with the same 280-byte size it was allocated with, and then the
      // exception is rethrown to the caller.
      Module1.FreeBlockSized(memory, 280ul);
      throw;
    }
  }

  ~ConeHandle() {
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

  public unsafe MF_Cone* get() {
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
