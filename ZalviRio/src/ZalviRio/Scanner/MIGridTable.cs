/*
 * Wraps a GridTableHandle and forwards pointer access, the disposed check and releasePtr to it.
 * Disposing with disposing set to true disposes the handle.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using ZalviRio;
using ZalviRio.Scanner;

namespace ZalviRio.Scanner;

public partial class MIGridTable : IMIGridTable
{
	private readonly GridTableHandle m_IGridTable;

	public virtual unsafe void* GetPointer()
	{
		return m_IGridTable.GetPointer();
	}

	public virtual void releasePtr()
	{
		m_IGridTable.releasePtr();
	}

	public virtual unsafe IGridTable* getIGridTable()
	{
		return (IGridTable*)GetPointer();
	}

	public virtual bool IsDisposed
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// Uses the handle's rule, so a released handle or one holding a null pointer also
			// reads as disposed.
			return m_IGridTable.IsDisposed();
		}
	}

	public static unsafe MIGridTable GcNew(IGridTable* pNative)
	{
		return new MIGridTable(pNative);
	}

	public void ResetGridState()
	{
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// The handle is disposed only on the disposing path; with false this method does nothing.
		if (disposing)
		{
			try
			{
			}
			finally
			{
				m_IGridTable.Dispose();
			}
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}
}
