/*
 * Exposes a native MF_Cone feature kept in a ConeHandle. SetNominal passes a nominal cone's native
 * pointer in and returns the native int unchanged. getNominal and getResult return wrappers around
 * 224-byte copies of the FCone the feature reports. Disposal runs the base first and then disposes
 * the handle.
 */
using System;
namespace ZalviRio.Feature {

public partial class MMF_Cone : MMFeature, IMMF_Cone {
  public virtual unsafe int SetNominal(IMFCone iNominalFeature) {
    // The argument's @get result is cast without a check, so it must point at an FCone.
    FCone* n=(FCone*)iNominalFeature.@get();
    return global::Module1.MF_Cone_SetNominal(getMF_Cone(),n);
  }

  public virtual unsafe IMFCone getNominal() {
      FCone* nativePointer=global::Module1.MF_Cone_GetNominal(getMF_Cone());
      return nativePointer == null ? null : new MFCone(CopyFCone(nativePointer));
  }

  public virtual unsafe IMFCone getResult() {
      FCone* nativePointer=global::Module1.MF_Cone_GetResult(getMF_Cone());
      return nativePointer == null ? null : new MFCone(CopyFCone(nativePointer));
  }

  /// <summary>
  /// Copy-constructs into a 224-byte block. If that throws, the block is freed with the same size
  /// before the exception is rethrown.
  /// </summary>
  private static unsafe FCone* CopyFCone(FCone* source) {
    FCone* memory=(FCone*)global::Module1.AllocateBlock(224ul);
    if (memory == null) return null;
    try {
      return global::Module1.FCone_CopyConstruct(memory, source);
    } catch {
      global::Module1.FreeBlockSized(memory, 224ul);
      throw;
    }
  }

  public override unsafe void* GetPointer() {return m_MF_Cone.get(); }
  public override void releasePtr() {
    m_MF_Cone.releasePtr();
  }
  public virtual unsafe MF_Cone* getMF_Cone() {return (MF_Cone*)GetPointer(); }

  public override bool IsDisposed {get {return m_MF_Cone.IsDisposed();}}
  public static unsafe MMF_Cone GcNew(MF_Cone* pNative) {return new MMF_Cone(pNative);}

  public void Placeholder() {
  }

  protected override void Dispose(bool disposing) {
    if(disposing) {
      try {
        base.Dispose(true);
      }
      finally {
        m_MF_Cone.Dispose();
      }
      return ;
    }
    base.Dispose(false);
  }
  private readonly global::ConeHandle m_MF_Cone;
}
}
