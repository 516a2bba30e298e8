using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using ZalviRio.Feature;

public sealed partial class FConeHandle : IDisposable
{
    /// <summary>
    /// This is null after NoInit construction, after releasePtr and after a failed allocation.
    /// </summary>
    private unsafe FCone* nativePointer;
    private volatile bool isDisposed;

    /// <summary>
    /// Created already disposed, so Dispose and releasePtr on it do nothing.
    /// </summary>
    public unsafe FConeHandle(NoInit noInit)
    {
        this.isDisposed = true;
        this.nativePointer = ((FCone*)0);
    }

    /// <summary>
    /// isDisposed is set before DestroyNative runs, so repeated Dispose calls free the native cone only once.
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
            // Only the pointer is dropped; the native cone is not freed here.
            this.nativePointer = ((FCone*)0);
        }
    }
    
    /// <summary>true if the given pointer is null and/or the 
    /// instance is disosed</summary>
    [return: MarshalAsAttribute(UnmanagedType.U1)]
    public unsafe bool IsDisposed()
    {
        return ((((this.isDisposed != false)
                    || (this.nativePointer == ((FCone*)0))) 
                ? 1 
                : 0) 
            != 0);
    }
    
    /// <summary>'nativePointer' is returned to the 
    /// outer world, even if disposed!</summary>
    public unsafe FCone* GetNativePointer()
    {
        return this.nativePointer;
    }

    // using housekeeping.
    [HandleProcessCorruptedStateExceptionsAttribute()]
    protected void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
    {
        // The finalizer branch calls DestroyNative without checking isDisposed.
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

    /// <summary>Used by all constructors that have a native
    /// pointer as input param. 'isDisposed' is set 
    /// accordingly</summary>
    public unsafe FConeHandle(FCone* inNativePointer)
    {
        this.nativePointer = inNativePointer;
        this.isDisposed = false;
    }
    
    // gcnew with no param: automatic nativeptr allocation
    public unsafe FConeHandle()
    {
        this.isDisposed = false;
        // 224 bytes is used both for AllocateBlock and for FreeBlockSized, so the two values must match.
        FCone* nativePointer = ((FCone*)(Module1.AllocateBlock(224UL)));
        bool constructed = false;
        FCone* result;
        try
        {
            if (nativePointer != null)
            {
                result = Module1.FCone_Construct(nativePointer);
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
            // This runs only when FCone_Construct throws, and it frees the uninitialised block so it does not
            // leak.
            if ((constructed == false))
            {
                Module1.FreeBlockSized(nativePointer, 224UL);
            }
        }

        this.nativePointer = result;
    }
}
