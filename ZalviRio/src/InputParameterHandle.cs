using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using ZalviRio.Feature.VWMM;

public sealed class InputParameterHandle : IDisposable
{
    private unsafe InputParameter* nativePointer;
    private volatile bool isDisposed;

    public unsafe InputParameterHandle(InputParameter* inNativePointer)
    {
        this.nativePointer = inNativePointer;
        this.isDisposed = false;
    }

    public unsafe InputParameterHandle(NoInit noInit)
    {
        this.isDisposed = true;
        this.nativePointer = ((InputParameter*)0);
    }
    
    public unsafe InputParameterHandle()
    {
        this.isDisposed = false;
        // 48 bytes must match the size passed to FreeBlockSized below.
        InputParameter* nativePointer = ((InputParameter*)(Module1.AllocateBlock(48UL)));
        bool constructed = false;
        InputParameter* result;
        try
        {
            if (nativePointer != null)
            {
                result = Module1.InputParameter_Construct(nativePointer);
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
            // This is reached only when InputParameter_Construct throws, and it frees the raw block.
            if ((constructed == false))
            {
                Module1.FreeBlockSized(nativePointer, 48UL);
            }
        }

        this.nativePointer = result;
    }

    /// <summary>
    /// The flag is set first, so Dispose runs DeleteNative only once.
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
    /// It checks for null before calling DestroyInputParameter and then ReleaseBlock, so it is a no-op after release or a
    /// failed allocation.
    /// </summary>
    private unsafe void DeleteNative()
    {
        InputParameter* nativePointer = this.nativePointer;
        if (nativePointer != null)
        {
            // DestroyInputParameter runs before ReleaseBlock releases the memory, so the object is used only while its memory
            // is still allocated.
            Module1.DestroyInputParameter(nativePointer);
            Module1.ReleaseBlock(nativePointer);
        }
        this.nativePointer = ((InputParameter*)0);
    }

    /// <summary>Sets the internal handle to 'null'.
    /// This will only release the pointer, not any 'owning' object</summary>
    public unsafe void releasePtr()
    {
        if (!isDisposed)
        {
            isDisposed = true;
            // The pointer is cleared without calling DestroyInputParameter or ReleaseBlock, so the caller takes over
            // ownership.
            this.nativePointer = ((InputParameter*)0);
        }
    }
    
    /// <summary>true if the given pointer is null and/or the 
    /// instance is disosed</summary>
    [return: MarshalAsAttribute(UnmanagedType.U1)]
    public unsafe bool IsDisposed()
    {
        return ((((this.isDisposed != false)
                    || (this.nativePointer == ((InputParameter*)0))) 
                ? 1 
                : 0) 
            != 0);
    }
    
    /// <summary>'nativePointer' is returned to the 
    /// outer world, even if disposed!</summary>
    public unsafe InputParameter* GetNativePointer()
    {
        return this.nativePointer;
    }

    // using housekeeping.
    [HandleProcessCorruptedStateExceptionsAttribute()]
    protected void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
    {
        // The finalizer path skips the isDisposed guard, but DeleteNative tolerates a null
        // pointer.
        if (disposing)
        {
            DisposeOnce();
        }
        else
                {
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
