/*
 * Wraps a native MF_ExtendedSurfacePoint held in an ExtendedSurfacePointHandle. It exposes that
 * pointer through GetPointer and the typed getMF_ExtendedSurfacePoint, and it ties disposal and
 * disposed state to the handle. releasePtr detaches the native object from the handle instead of
 * destroying it.
 */
using System;
namespace ZalviRio.Feature {

public partial class MMF_ExtendedSurfacePoint : MMFeature, IMMF_ExtendedSurfacePoint {
  public override unsafe void* GetPointer() {return m_MF_ExtendedSurfacePoint.get(); }
  public override void releasePtr() {
    m_MF_ExtendedSurfacePoint.releasePtr();
  }
  public virtual unsafe MF_ExtendedSurfacePoint* getMF_ExtendedSurfacePoint() {return (MF_ExtendedSurfacePoint*)GetPointer(); }

  /// <summary>
  /// True once the handle is disposed or released, or whenever it holds no pointer.
  /// </summary>
  public override bool IsDisposed {get {return m_MF_ExtendedSurfacePoint.IsDisposed();}}
  public static unsafe MMF_ExtendedSurfacePoint GcNew(MF_ExtendedSurfacePoint* pNative) {return new MMF_ExtendedSurfacePoint(pNative);}

  public void Placeholder() {
  }

  protected override void Dispose(bool disposing) {
    if(disposing) {
      try {
        base.Dispose(true);
      }
      finally {
        m_MF_ExtendedSurfacePoint.Dispose();
      }
      return ;
    }
    base.Dispose(false);
  }
  private readonly global::ExtendedSurfacePointHandle m_MF_ExtendedSurfacePoint;
}
}
