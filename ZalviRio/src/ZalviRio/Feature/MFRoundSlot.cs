using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZalviRio.Feature
{
  using ZalviRio.Cloud;

  using System.Runtime.CompilerServices;

  using System.Runtime.ExceptionServices;

  /// <summary>
  /// this is the generator generated .NET api class.
  /// </summary>
  public partial class MFRoundSlot : MGFeature, IMFRoundSlot
  {
        /// <summary>
    /// Contains a FRoundSlot (native object, which will be 
    /// destroyed, when this object will be GC'ed)
    /// </summary>
    private readonly global::RoundSlotHandle m_FRoundSlot;

    /// <summary>
    /// Initializes the round slot from a cloud with the given method
    /// </summary>
    /// <param name="iCloud">input cloud</param>
    /// <param name="iMethod">creation method</param>
    /// <param name="WorstPoints">optional cloud for the worst points (may be null)</param>
    /// <param name="BestPoints">optional cloud for the best points (may be null)</param>
    public virtual unsafe int InitBest(IMGCloud iCloud, MMF_CreateMethod_RoundSlot iMethod, IMGCloud WorstPoints, IMGCloud BestPoints)
    {
      // The input cloud is required; a null iCloud throws here before native code is reached.
      var pCloud = (GCloud*)iCloud.get();
      GCloud* pWorst;
      // The optional output clouds are passed to native code as null pointers when they are
      // missing, so the caller can leave out either one.
      if (WorstPoints != null)
      {
        pWorst = (GCloud*)WorstPoints.get();
      }
      else
      {
        pWorst = null;
      }
      GCloud* pBest;
      if (BestPoints != null)
      {
        pBest = (GCloud*)BestPoints.get();
      }
      else
      {
        pBest = null;
      }
      // The int status comes straight from native code and is not interpreted here.
      return global::Module1.FRoundSlot_InitBest(this.getFRoundSlot(), pCloud, iMethod, pWorst, pBest);
    }

    /// <summary>
    /// This method overrides the IWrapper method - calling this method
    /// is the same as calling getFRoundSlot.
    /// </summary>
    /// <returns>The native object</returns>
    public override unsafe void* GetPointer()
    {
      return this.m_FRoundSlot.get();
    }

    /// <summary>
    /// This method overrides the IWrapper method. It marks the native
    /// object, so it only will be released on the .NET side (and not
    /// destroyed).
    /// </summary>
    public override void releasePtr()
    {
      // The native slot then outlives this wrapper.
      this.m_FRoundSlot.releasePtr();
    }

    public virtual unsafe FRoundSlot* getFRoundSlot()
    {
      return (FRoundSlot*)GetPointer();
    }

    /// <summary>
    /// Indicates whether the current native instance is still valid or not
    /// (after an instance is disposed or the native memory has been released (releasePtr method) the instance is considered to be invalid)
    /// </summary>    
    public override bool IsDisposed
    {
      [return: MarshalAs(UnmanagedType.U1)]
      get
      {
        return this.m_FRoundSlot.IsDisposed();
      }
    }

    /// <summary>
    /// generator generated static GcNew method, which is used to create a new C# instance of this class.
    /// </summary>
    public static unsafe MFRoundSlot GcNew(FRoundSlot* pNative)
    {
      // The wrapper takes ownership of pNative.
      return new MFRoundSlot(pNative);
    }

    public void ReservedRoundSlot()
    {
    }

    /// <summary>
    /// also called from gc dispose. see comments here: https://msdn.microsoft.com/en-us/library/498928w2(v=vs.110).aspx
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      if (disposing)
      {
        try
        {
          // The base class is disposed first, then the handle, which is disposed even if the base
          // throws.
          return;
        }
        finally
        {
          try
          {
            base.Dispose(true);
          }
          finally
          {
            this.m_FRoundSlot.Dispose();
          }
        }
      }
      // Only the finalizer path reaches this line.
      base.Dispose(false);
    }
  }
}
