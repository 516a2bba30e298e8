using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZalviRio.Feature
{
  using ZalviRio.PolyLine;


  using System.Runtime.CompilerServices;

  using System.Runtime.ExceptionServices;

  /// <summary>
  /// this is the generator generated .NET api class.
  /// </summary>
  public partial class MFLine : MGFeature, IMFLine
  {
        /// <summary>
    /// Contains a FLine (native object, which will be 
    /// destroyed, when this object will be GC'ed)
    /// </summary>
    private readonly global::LineHandle m_FLine;

    public virtual unsafe void Init(IMGMultiLine iMultiLine)
    {
      // There is no null check, so a null iMultiLine throws before native code runs. The multiline
      // must still be live.
      var pMultiLine = (GMultiLine*)iMultiLine.get();
      // Fills this line from the multiline in native code.
      global::Module1.FLine_Init(this.getFLine(), pMultiLine);
    }

    /// <summary>
    /// This method overrides the IWrapper method - calling this method
    /// is the same as calling getFLine.
    /// </summary>
    /// <returns>The native object</returns>
    public override unsafe void* GetPointer()
    {
      return this.m_FLine.get();
    }

    /// <summary>
    /// This method overrides the IWrapper method. It marks the native
    /// object, so it only will be released on the .NET side (and not
    /// destroyed).
    /// </summary>
    public override void releasePtr()
    {
      // The native line then outlives this wrapper.
      this.m_FLine.releasePtr();
    }

    public virtual unsafe FLine* getFLine()
    {
      return (FLine*)GetPointer();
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
        return this.m_FLine.IsDisposed();
      }
    }

    /// <summary>
    /// generator generated static GcNew method, which is used to create a new C# instance of this class.
    /// </summary>
    public static unsafe MFLine GcNew(FLine* pNative)
    {
      // The wrapper takes ownership of pNative.
      return new MFLine(pNative);
    }

    public void ReservedLine()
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
            this.m_FLine.Dispose();
          }
        }
      }
      // Only the finalizer path reaches this line.
      base.Dispose(false);
    }
  }
}
