using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using ZalviRio.Scanner;

public sealed partial class SensorDataHandle : IDisposable
{
    /// <summary>
    /// This stays null after NoInit construction, after releasePtr or after a failed allocation.
    /// </summary>
    private unsafe SensorData* nativePointer;
    private volatile bool isDisposed;

    public unsafe SensorDataHandle(NoInit noInit)
    {
        this.isDisposed = true;
        this.nativePointer = ((SensorData*)0);
    }

    /// <summary>
    /// The flag is set before DestroyNative runs, so the native data is freed at most once through Dispose.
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
        // The pointer is cleared without being freed, and ownership passes to the caller.
        if (!isDisposed)
        {
            isDisposed = true;
            this.nativePointer = ((SensorData*)0);
        }
    }
    
    /// <summary>true if the given pointer is null and/or the 
    /// instance is disosed</summary>
    [return: MarshalAsAttribute(UnmanagedType.U1)]
    public unsafe bool IsDisposed()
    {
        return ((((this.isDisposed != false)
                    || (this.nativePointer == ((SensorData*)0))) 
                ? 1 
                : 0) 
            != 0);
    }
    
    /// <summary>'nativePointer' is returned to the 
    /// outer world, even if disposed!</summary>
    public unsafe SensorData* GetNativePointer()
    {
        return this.nativePointer;
    }

    // using housekeeping.
    [HandleProcessCorruptedStateExceptionsAttribute()]
    protected void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
    {
        // On the finalizer path DestroyNative is called without the isDisposed guard.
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
    public unsafe SensorDataHandle(SensorData* inNativePointer)
    {
        this.nativePointer = inNativePointer;
        this.isDisposed = false;
    }
    
    // gcnew with no param: automatic nativeptr allocation
    public unsafe SensorDataHandle()
    {
        this.isDisposed = false;
        // 72 bytes must match the size passed to FreeBlockSized further down.
        SensorData* nativePointer = ((SensorData*)(Module1.AllocateBlock(72UL)));
        bool constructed = false;
        SensorData* result;
        try
        {
            if (nativePointer != null)
            {
                // SensorData_Construct is initialised with two zero long arguments.
                result = Module1.SensorData_Construct(nativePointer, 0, 0);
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
            // This is reached only when SensorData_Construct throws, and it returns the raw 72-byte block.
            if ((constructed == false))
            {
                Module1.FreeBlockSized(nativePointer, 72UL);
            }
        }

        this.nativePointer = result;
    }
}
