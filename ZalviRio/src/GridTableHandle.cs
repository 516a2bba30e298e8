/*
 * Holds a pointer to a native IGridTable with a disposed flag, following the same pattern as
 * CloudHandle. It has no allocating constructor: it only adopts a pointer passed in, or starts
 * empty and disposed through NoInit.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using ZalviRio;
using ZalviRio.Scanner;

public sealed partial class GridTableHandle : IDisposable
{
	private unsafe IGridTable* nativePointer;

	private volatile bool isDisposed;

	public unsafe GridTableHandle(NoInit noInit)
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
		// Sets the flag before clearing the pointer, so a later Dispose(true) finds isDisposed set
		// and skips DestroyNative for the pointer that was handed off.
		if (!isDisposed)
		{
			isDisposed = true;
			nativePointer = null;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public unsafe bool IsDisposed()
	{
		return isDisposed || nativePointer == null;
	}

	public unsafe IGridTable* GetPointer()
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

	public unsafe GridTableHandle(IGridTable* inNativePointer)
	{
		nativePointer = inNativePointer;
		isDisposed = false;
	}
}
