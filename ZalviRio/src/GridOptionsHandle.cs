using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using ZalviRio.Scanner;

public sealed class GridOptionsHandle : IDisposable
{
    private unsafe GridOptions* nativePointer;
    private volatile bool isDisposed;

    public unsafe GridOptionsHandle(GridOptions* inNativePointer)
    {
        this.nativePointer = inNativePointer;
        this.isDisposed = false;
    }

    public unsafe GridOptionsHandle(NoInit noInit)
    {
        this.isDisposed = true;
        this.nativePointer = ((GridOptions*)0);
    }

    // gcnew with no param: automatic nativeptr allocation
    public unsafe GridOptionsHandle()
    {
        this.isDisposed = false;
        // It allocates with @new and frees with delete, unlike the AllocateBlock/FreeBlockSized pairs used
        // by the other handles.
        GridOptions* nativePointer = ((GridOptions*)(Module1.@new(48UL)));
        bool constructed = false;
        GridOptions* result;
        try
        {
            if (nativePointer != null)
            {
                result = Module1.GridOptions_Construct(nativePointer);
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
            // This is reached only when GridOptions_Construct throws, and it returns the 48-byte block.
            if ((constructed == false))
            {
                Module1.delete(nativePointer, 48UL);
            }
        }

        this.nativePointer = result;
    }

    /// <summary>
    /// The flag is set before DeleteNative runs, so Dispose frees the native options only once.
    /// </summary>
    private void DisposeOnce()
    {
        if (!isDisposed)
        {
            isDisposed = true;
            DeleteNative();
        }
    }

    /// <summary>
    /// The block is freed with size 48 and no destructor call, and the pointer is cleared
    /// afterwards.
    /// </summary>
    private unsafe void DeleteNative()
    {
        Module1.delete(this.nativePointer, 48UL);
        this.nativePointer = ((GridOptions*)0);
    }

    /// <summary>Sets the internal handle to 'null'.
    /// This will only release the pointer, not any 'owning' object</summary>
    public unsafe void releasePtr()
    {
        if (!isDisposed)
        {
            isDisposed = true;
            // The reference is dropped without freeing, so the native options stay owned
            // elsewhere.
            this.nativePointer = ((GridOptions*)0);
        }
    }

    /// <summary>true if the given pointer is null and/or the 
    /// instance is disosed</summary>
    [return: MarshalAsAttribute(UnmanagedType.U1)]
    public unsafe bool IsDisposed()
    {
        return ((((this.isDisposed != false)
                    || (this.nativePointer == ((GridOptions*)0))) 
                ? 1 
                : 0) 
            != 0);
    }

    /// <summary>'nativePointer' is returned to the 
    /// outer world, even if disposed!</summary>
    public unsafe GridOptions* GetNativePointer()
    {
        return this.nativePointer;
    }

    // using housekeeping.
    [HandleProcessCorruptedStateExceptionsAttribute()]
    protected void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            DisposeOnce();
        }
        else
        {
            // On the finalizer path DeleteNative runs without the isDisposed guard.
            DeleteNative();
        }
    }

    public void Dispose()
    {
        // Take this object of teh finalization queue of the GC:
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }
}
