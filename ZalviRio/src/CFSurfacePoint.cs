using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using ZalviRio.Feature;

public sealed partial class CFSurfacePoint : IDisposable
{
    /// <summary>
    /// Stays null for the NoInit constructor and after releasePtr; GetNativePointer returns it
    /// unchecked.
    /// </summary>
    private unsafe FSurfacePoint* nativePointer;
    private volatile bool isDisposed;

    /// <summary>
    /// Starts disposed, so neither Dispose nor releasePtr does any work on this instance.
    /// </summary>
    public unsafe CFSurfacePoint(NoInit noInit)
    {
        this.isDisposed = true;
        this.nativePointer = ((FSurfacePoint*)0);
    }

    /// <summary>
    /// The flag is set before DestroyNative runs, so a second Dispose call never frees the native object
    /// twice.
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
            // Only the reference is dropped and the native object is not freed, so whoever still
            // holds the pointer must free it.
            this.nativePointer = ((FSurfacePoint*)0);
        }
    }
    
    /// <summary>true if the given pointer is null and/or the 
    /// instance is disosed</summary>
    [return: MarshalAsAttribute(UnmanagedType.U1)]
    public unsafe bool IsDisposed()
    {
        return ((((this.isDisposed != false)
                    || (this.nativePointer == ((FSurfacePoint*)0))) 
                ? 1 
                : 0) 
            != 0);
    }
    
    /// <summary>'nativePointer' is returned to the 
    /// outer world, even if disposed!</summary>
    public unsafe FSurfacePoint* GetNativePointer()
    {
        return this.nativePointer;
    }

    // using housekeeping.
    [HandleProcessCorruptedStateExceptionsAttribute()]
    protected void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
    {
        // Only the disposing path is guarded by isDisposed; the finalizer path calls DestroyNative directly.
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
    public unsafe CFSurfacePoint(FSurfacePoint* inNativePointer)
    {
        this.nativePointer = inNativePointer;
        this.isDisposed = false;
    }
    
    // gcnew with no param: automatic nativeptr allocation
    public unsafe CFSurfacePoint()
    {
        this.isDisposed = false;
        // 208 bytes is the size handed to both AllocateBlock and FreeBlockSized, so these two values must
        // stay equal.
        FSurfacePoint* nativePointer = ((FSurfacePoint*)(Module1.AllocateBlock(208UL)));
        bool constructed = false;
        FSurfacePoint* result;
        try
        {
            if (nativePointer != null)
            {
                result = Module1.FSurfacePoint_Construct(nativePointer);
                constructed = true;
            }
            else
            {
                // A failed allocation leaves the handle with a null pointer and not disposed, so
                // IsDisposed reports true.
                result = null;
                constructed = true;
            }
        }
        finally
        {
            // constructed is false only when FSurfacePoint_Construct throws, and then the raw block is returned before
            // the exception propagates.
            if ((constructed == false))
            {
                Module1.FreeBlockSized(nativePointer, 208UL);
            }
        }

        this.nativePointer = result;
    }
}
