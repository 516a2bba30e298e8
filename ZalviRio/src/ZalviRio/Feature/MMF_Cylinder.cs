/*
 * Exposes a native MF_Cylinder feature held by a CylinderHandle2. SetNominal forwards a nominal
 * cylinder's native pointer. getNominal and getResult wrap a separately allocated 216-byte copy of
 * the FCylinder the feature returns, or return null when that pointer is null. Pointer access,
 * disposed state and release all go through the handle.
 */
using System;
namespace ZalviRio.Feature {

public partial class MMF_Cylinder : MMFeature, IMMF_Cylinder {
  public virtual unsafe int SetNominal(IMFCylinder iNominalFeature) {
    FCylinder* n=(FCylinder*)iNominalFeature.@get();
    return global::Module1.MF_Cylinder_SetNominal(getMF_Cylinder(),n);
  }

  public virtual unsafe IMFCylinder getNominal() {
      FCylinder* nativePointer=global::Module1.MF_Cylinder_GetNominal(getMF_Cylinder());
      return nativePointer == null ? null : new MFCylinder(CopyFCylinder(nativePointer));
  }

  public virtual unsafe IMFCylinder getResult() {
      FCylinder* nativePointer=global::Module1.MF_Cylinder_GetResult(getMF_Cylinder());
      return nativePointer == null ? null : new MFCylinder(CopyFCylinder(nativePointer));
  }

  private static unsafe FCylinder* CopyFCylinder(FCylinder* source) {
    FCylinder* memory=(FCylinder*)global::Module1.AllocateBlock(216ul);
    if (memory == null) return null;
    try {
      return global::Module1.FCylinder_CopyConstruct(memory, source);
    } catch {
      global::Module1.FreeBlockSized(memory, 216ul);
      throw;
    }
  }

  public override unsafe void* GetPointer() {return m_MF_Cylinder.get(); }
  public override void releasePtr() {
    m_MF_Cylinder.releasePtr();
  }
  public virtual unsafe MF_Cylinder* getMF_Cylinder() {return (MF_Cylinder*)GetPointer(); }

  public override bool IsDisposed {get {return m_MF_Cylinder.IsDisposed();}}
  public static unsafe MMF_Cylinder GcNew(MF_Cylinder* pNative) {return new MMF_Cylinder(pNative);}

  public void Placeholder() {
  }

  /// <summary>
  /// On Dispose(true), the handle is disposed in finally, so it still runs if the base disposal
  /// throws. The finalizer path only calls base.Dispose(false) and leaves the handle to its own
  /// finalizer.
  /// </summary>
  protected override void Dispose(bool disposing) {
    if(disposing) {
      try {
        base.Dispose(true);
      }
      finally {
        m_MF_Cylinder.Dispose();
      }
      return ;
    }
    base.Dispose(false);
  }
  private readonly global::CylinderHandle2 m_MF_Cylinder;
}
}
