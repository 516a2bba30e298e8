using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using ZalviRio.Feature;

public sealed partial class MFCircleHandle : IDisposable
{
    /// <summary>
    /// This is null after NoInit construction, after releasePtr or after a failed allocation.
    /// </summary>
    private unsafe MF_Circle* nativePointer;
    private volatile bool isDisposed;

    public unsafe MFCircleHandle(MF_Circle* inNativePointer)
    {
        this.nativePointer = inNativePointer;
        this.isDisposed = false;
    }

    public unsafe MFCircleHandle(NoInit noInit)
    {
        this.isDisposed = true;
        this.nativePointer = ((MF_Circle*)0);
    }

    public unsafe MFCircleHandle()
    {
        this.isDisposed = false;
        // 264 bytes must match the size passed to FreeBlockSized below.
        MF_Circle* nativePointer = ((MF_Circle*)Module1.AllocateBlock(264UL));
        bool constructed = false;
        MF_Circle* result;
        try
        {
            if (nativePointer != null)
            {
                result = Module1.MF_Circle_Construct(nativePointer);
                constructed = true;
            }
            else
            {
                result = null;
                constructed = true;
            }
        }
        finally
        {
            // This is reached only when MF_Circle_Construct throws, and it returns the raw block.
            if ((constructed == false))
            {
                Module1.FreeBlockSized(nativePointer, 264UL);
            }
        }

        this.nativePointer = result;
    }

    /// <summary>
    /// The flag is set before DestroyNative runs, so the native circle is freed at most once through Dispose.
    /// </summary>
    private void DisposeOnce()
    {
        if (!isDisposed)
        {
            isDisposed = true;
            DestroyNative();
        }
    }

    /// <summary>Sets the internal handle to 'null'.
    /// This will only release the pointer, not any 'owning' object</summary>
    public unsafe void releasePtr()
    {
        if (!isDisposed)
        {
            isDisposed = true;
            // Only the reference is cleared; the native circle is not freed.
            this.nativePointer = ((MF_Circle*)0);
        }
    }
    
    /// <summary>true if the given pointer is null and/or the 
    /// instance is disosed</summary>
    [return: MarshalAsAttribute(UnmanagedType.U1)]
    public unsafe bool IsDisposed()
    {
        return ((((this.isDisposed != false)
                    || (this.nativePointer == ((MF_Circle*)0))) 
                ? 1 
                : 0) 
            != 0);
    }
    
    /// <summary>'nativePointer' is returned to the 
    /// outer world, even if disposed!</summary>
    public unsafe MF_Circle* GetNativePointer()
    {
        return this.nativePointer;
    }

    // using housekeeping.
    [HandleProcessCorruptedStateExceptionsAttribute()]
    protected void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
    {
        // The finalizer branch calls DestroyNative directly, without checking isDisposed.
        if (disposing)
        {
            DisposeOnce();
        }
        else
                {
                    DestroyNative();
                }
    }
    
    public void Dispose()
    {
        // Take this object of teh finalization queue of the GC:
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
