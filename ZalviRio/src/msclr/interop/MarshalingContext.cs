/*
 * Provides marshaling helpers. marshal_context keeps a list of objects and disposes the disposable
 * ones when it is itself disposed. NativeUnicodeString copies a managed string into unmanaged
 * UTF-16 memory, writes that pointer into a caller's slot and frees the memory on Dispose.
 * NativeBuffer frees its buffer through Module1.FreeNativeBuffer on either dispose path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;

namespace msclr.interop;

internal class context_node_base
{
	public static bool _Needs_Context = true;
}
internal class marshal_context : IDisposable
{
	internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

	private void CleanUp()
	{
		// Walks the list in insertion order, disposing each IDisposable entry and skipping every
		// other entry; the list itself is left unchanged.
		LinkedList<object>.Enumerator enumerator = _clean_up_list.GetEnumerator();
		if (enumerator.MoveNext())
		{
			do
			{
				if (enumerator.Current is IDisposable disposable)
				{
					disposable.Dispose();
				}
			}
			while (enumerator.MoveNext());
		}
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			CleanUp();
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}
}
internal class NativeBuffer : context_node_base, IDisposable
{
	private unsafe sbyte* _ptr;

	private unsafe void Destroy()
	{
		global::Module1.FreeNativeBuffer(_ptr);
	}

	private unsafe void Release()
	{
		global::Module1.FreeNativeBuffer(_ptr);
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// Both branches free _ptr through Module1.FreeNativeBuffer, directly or via Release.
		if (!disposing)
		{
			Release();
		}
		else
		{
			global::Module1.FreeNativeBuffer(_ptr);
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}
}
internal class NativeUnicodeString : context_node_base, IDisposable
{
	private nint _ip;

	/// <summary>
	/// _to_object must point to a writable 8-byte slot, which receives the address of the unmanaged
	/// copy.
	/// </summary>
	public unsafe NativeUnicodeString(char** _to_object, string _from_object)
	{
		// StringToHGlobalUni returns IntPtr.Zero for a null string; in that case a zero is written
		// to the slot and FreeString skips freeing.
		_ip = Marshal.StringToHGlobalUni(_from_object);
		*(long*)_to_object = (long)((IntPtr)_ip).ToPointer();
	}

	private void Destroy()
	{
		FreeString();
	}

	private void FreeString()
	{
		if (_ip != IntPtr.Zero)
		{
			Marshal.FreeHGlobal(_ip);
		}
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (!disposing)
		{
			FreeString();
		}
		else
		{
			FreeString();
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}
}
