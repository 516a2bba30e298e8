/*
 * Exposes a native MF_RegularPolygon feature stored in a RegularPolygonHandle2. It offers no
 * SetNominal. getNominal and getResult read the feature's FRegularPolygon, copy it into a new
 * 216-byte block, and wrap the copy in an MFRegularPolygon. Every native call reaches the feature
 * through GetPointer, which reads the handle.
 */
using System;
namespace ZalviRio.Feature {

public partial class MMF_RegularPolygon : MMFeature, IMMF_RegularPolygon {
  public virtual unsafe IMFRegularPolygon getNominal() {
      FRegularPolygon* nativePointer=global::Module1.MF_RegularPolygon_GetNominal(getMF_RegularPolygon());
      return nativePointer == null ? null : new MFRegularPolygon(CopyFRegularPolygon(nativePointer));
  }

  public virtual unsafe IMFRegularPolygon getResult() {
      FRegularPolygon* nativePointer=global::Module1.MF_RegularPolygon_GetResult(getMF_RegularPolygon());
      // Follows the same path as getNominal: a null native result returns null. Otherwise the
      // MFRegularPolygon wraps a separately allocated copy, not the pointer the feature returned.
      return nativePointer == null ? null : new MFRegularPolygon(CopyFRegularPolygon(nativePointer));
  }

  private static unsafe FRegularPolygon* CopyFRegularPolygon(FRegularPolygon* source) {
    FRegularPolygon* memory=(FRegularPolygon*)global::Module1.AllocateBlock(216ul);
    if (memory == null) return null;
    try {
      return global::Module1.FRegularPolygon_CopyConstruct(memory, source);
    } catch {
      global::Module1.FreeBlockSized(memory, 216ul);
      throw;
    }
  }

  /// <summary>
  /// Every typed accessor goes through this, so it yields null after releasePtr or for a NoInit
  /// handle.
  /// </summary>
  public override unsafe void* GetPointer() {return m_MF_RegularPolygon.get(); }
  public override void releasePtr() {
    m_MF_RegularPolygon.releasePtr();
  }
  public virtual unsafe MF_RegularPolygon* getMF_RegularPolygon() {return (MF_RegularPolygon*)GetPointer(); }

  public override bool IsDisposed {get {return m_MF_RegularPolygon.IsDisposed();}}
  public static unsafe MMF_RegularPolygon GcNew(MF_RegularPolygon* pNative) {return new MMF_RegularPolygon(pNative);}

  public void Placeholder() {
  }

  protected override void Dispose(bool disposing) {
    if(disposing) {
      try {
        base.Dispose(true);
      }
      finally {
        m_MF_RegularPolygon.Dispose();
      }
      return ;
    }
    base.Dispose(false);
  }
  private readonly global::RegularPolygonHandle2 m_MF_RegularPolygon;
}
}
