/*
 * Exposes a native MF_Circle feature held by an MFCircleHandle. SetNominal hands a nominal
 * circle's native pointer to that feature. getNominal and getResult copy the FCircle the feature
 * returns into a fresh 216-byte block and wrap the copy in a new MFCircle. Disposal runs the
 * MMFeature base first and then disposes the handle.
 */
using System;
namespace ZalviRio.Feature {

public partial class MMF_Circle : MMFeature, IMMF_Circle {
  public virtual unsafe int SetNominal(IMFCircle iNominalFeature) {
    FCircle* n=(FCircle*)iNominalFeature.@get();
    return global::Module1.MF_Circle_SetNominal(getMF_Circle(),n);
  }

  public virtual unsafe IMFCircle getNominal() {
      FCircle* nativePointer=global::Module1.MF_Circle_GetNominal(getMF_Circle());
      // A null native result gives null rather than a wrapper. Otherwise the wrapper gets its own
      // copy, which is null only if the allocation fails.
      return nativePointer == null ? null : new MFCircle(CopyFCircle(nativePointer));
  }

  public virtual unsafe IMFCircle getResult() {
      FCircle* nativePointer=global::Module1.MF_Circle_GetResult(getMF_Circle());
      return nativePointer == null ? null : new MFCircle(CopyFCircle(nativePointer));
  }

  private static unsafe FCircle* CopyFCircle(FCircle* source) {
    FCircle* memory=(FCircle*)global::Module1.AllocateBlock(216ul);
    if (memory == null) return null;
    try {
      return global::Module1.FCircle_CopyConstruct(memory, source);
    } catch {
      global::Module1.FreeBlockSized(memory, 216ul);
      throw;
    }
  }

  public override unsafe void* GetPointer() {return m_MF_Circle.GetNativePointer(); }
  public override void releasePtr() {
    m_MF_Circle.releasePtr();
  }
  public virtual unsafe MF_Circle* getMF_Circle() {return (MF_Circle*)GetPointer(); }

  public override bool IsDisposed {get {return m_MF_Circle.IsDisposed();}}
  public static unsafe MMF_Circle GcNew(MF_Circle* pNative) {return new MMF_Circle(pNative);}

  public void Placeholder() {
  }

  /// <summary>
  /// The handle is disposed in finally, so it is still disposed if base.Dispose(true) throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    if(disposing) {
      try {
        base.Dispose(true);
      }
      finally {
        m_MF_Circle.Dispose();
      }
      return ;
    }
    base.Dispose(false);
  }
  private readonly global::MFCircleHandle m_MF_Circle;
}
}
