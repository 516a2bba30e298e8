/*
 * Exposes a native MF_RoundSlot feature owned by a RoundSlotHandle2. SetNominal passes a nominal
 * slot's native pointer to the feature. getNominal and getResult return MFRoundSlot wrappers
 * around 216-byte copies of what the feature reports. Disposal disposes the base and then, even if
 * that throws, the handle.
 */
using System;
namespace ZalviRio.Feature {

public partial class MMF_RoundSlot : MMFeature, IMMF_RoundSlot {
  public virtual unsafe int SetNominal(IMFRoundSlot iNominalFeature) {
    FRoundSlot* n=(FRoundSlot*)iNominalFeature.@get();
    // The native int is returned as is. The argument comes from @get cast to FRoundSlot*, so it
    // must point at one.
    return global::Module1.MF_RoundSlot_SetNominal(getMF_RoundSlot(),n);
  }

  public virtual unsafe IMFRoundSlot getNominal() {
      FRoundSlot* nativePointer=global::Module1.MF_RoundSlot_GetNominal(getMF_RoundSlot());
      return nativePointer == null ? null : new MFRoundSlot(CopyFRoundSlot(nativePointer));
  }

  public virtual unsafe IMFRoundSlot getResult() {
      FRoundSlot* nativePointer=global::Module1.MF_RoundSlot_GetResult(getMF_RoundSlot());
      return nativePointer == null ? null : new MFRoundSlot(CopyFRoundSlot(nativePointer));
  }

  /// <summary>
  /// If FRoundSlot_CopyConstruct throws, the block is freed with its 216-byte size and the
  /// exception is rethrown. A null allocation returns null without attempting the copy.
  /// </summary>
  private static unsafe FRoundSlot* CopyFRoundSlot(FRoundSlot* source) {
    FRoundSlot* memory=(FRoundSlot*)global::Module1.AllocateBlock(216ul);
    if (memory == null) return null;
    try {
      return global::Module1.FRoundSlot_CopyConstruct(memory, source);
    } catch {
      global::Module1.FreeBlockSized(memory, 216ul);
      throw;
    }
  }

  public override unsafe void* GetPointer() {return m_MF_RoundSlot.get(); }
  /// <summary>
  /// Detaches the native slot without destroying it, after which GetPointer returns null and
  /// IsDisposed reports true.
  /// </summary>
  public override void releasePtr() {
    m_MF_RoundSlot.releasePtr();
  }
  public virtual unsafe MF_RoundSlot* getMF_RoundSlot() {return (MF_RoundSlot*)GetPointer(); }

  public override bool IsDisposed {get {return m_MF_RoundSlot.IsDisposed();}}
  public static unsafe MMF_RoundSlot GcNew(MF_RoundSlot* pNative) {return new MMF_RoundSlot(pNative);}

  public void Placeholder() {
  }

  protected override void Dispose(bool disposing) {
    if(disposing) {
      try {
        base.Dispose(true);
      }
      finally {
        m_MF_RoundSlot.Dispose();
      }
      return ;
    }
    base.Dispose(false);
  }
  private readonly global::RoundSlotHandle2 m_MF_RoundSlot;
}
}
