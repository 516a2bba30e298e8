using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using ZalviRio.Scanner;

public sealed partial class StripeDataHandle : IDisposable
{
    /// <summary>
    /// This has no allocating constructor, so the pointer always comes from the caller or is null.
    /// </summary>
    private unsafe StripeData* nativePointer;
    private volatile bool isDisposed;

    /// <summary>
    /// It starts disposed with a null pointer, so Dispose and releasePtr do nothing.
    /// </summary>
    public unsafe StripeDataHandle(NoInit noInit)
    {
        this.isDisposed = true;
        this.nativePointer = ((StripeData*)0);
    }

    /// <summary>
    /// The flag is set before DestroyNative runs, so the native stripe is freed only once through Dispose.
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
            // Only the pointer is cleared; the native stripe stays alive for whoever still holds
            // it.
            this.nativePointer = ((StripeData*)0);
        }
    }
    
    /// <summary>true if the given pointer is null and/or the 
    /// instance is disosed</summary>
    [return: MarshalAsAttribute(UnmanagedType.U1)]
    public unsafe bool IsDisposed()
    {
        return ((((this.isDisposed != false)
                    || (this.nativePointer == ((StripeData*)0))) 
                ? 1 
                : 0) 
            != 0);
    }
    
    /// <summary>'nativePointer' is returned to the 
    /// outer world, even if disposed!</summary>
    public unsafe StripeData* GetNativePointer()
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
    public unsafe StripeDataHandle(StripeData* inNativePointer)
    {
        this.nativePointer = inNativePointer;
        this.isDisposed = false;
    }
}
