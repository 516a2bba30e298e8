/*
 * Holds a pointer to a native GCloud and an isDisposed flag, so that native teardown through
 * DestroyNative happens at most once on the Dispose(true) path. releasePtr gives the handle
 * another way out: it drops the pointer without destroying it. The parameterless constructor
 * allocates and constructs its own native object, while the pointer constructor adopts one the
 * caller passes in.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using ZalviRio;
using ZalviRio.Cloud;
using ZalviRio.Feature;

public sealed partial class CloudHandle : IDisposable
{
	private unsafe GCloud* nativePointer;

	private volatile bool isDisposed;

	public unsafe CloudHandle(NoInit noInit)
	{
		isDisposed = true;
		nativePointer = null;
	}

	private void Destroy()
	{
		if (!isDisposed)
		{
			isDisposed = true;
			DestroyNative();
		}
	}

	public unsafe void releasePtr()
	{
		if (!isDisposed)
		{
			isDisposed = true;
			nativePointer = null;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool IsDisposed()
	{
		// A handle counts as disposed if the flag is set or the pointer is null, so both the
		// NoInit handle and one whose allocation failed report true.
		return isDisposed || nativePointer == null;
	}

	public unsafe GCloud* GetPointer()
	{
		return nativePointer;
	}

	[HandleProcessCorruptedStateExceptions]
	protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			Destroy();
			return;
		}
		DestroyNative();
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}

	public unsafe CloudHandle(GCloud* inNativePointer)
	{
		nativePointer = inNativePointer;
		isDisposed = false;
	}

	public unsafe CloudHandle()
	{
		isDisposed = false;
		GCloud* memory = (GCloud*)Module1.AllocateBlock(440uL);
		// If GCloud_Construct throws, constructed stays false and the finally frees the block with
		// the same size it was allocated with. A null block skips construction, so the handle
		// keeps a null pointer.
		bool constructed = false;
		GCloud* cloud;
		try
		{
			if (memory != null)
			{
				cloud = Module1.GCloud_Construct(memory, 0, 0, 0uL, true, null);
				constructed = true;
			}
			else
			{
				cloud = null;
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				Module1.FreeBlockSized(memory, 440uL);
			}
		}
		nativePointer = cloud;
	}
}
