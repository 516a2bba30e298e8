/*
 * The abstract base for component wrappers. Subclasses must supply the native pointer, the
 * disposed state and releasePtr. Dispose() calls the virtual Dispose(true) and suppresses
 * finalization; the base Dispose(bool) is empty, so releasing anything is up to overrides.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using ZalviRio.Feature;

namespace ZalviRio.General;

public abstract partial class MGComp : IMGComp
{
	private void Destroy()
	{
	}

	/// <summary>
	/// Reinterprets whatever pointer the subclass returns; there is no check that it really points
	/// to a GComp.
	/// </summary>
	public unsafe GComp* getGComp()
	{
		return (GComp*)GetPointer();
	}

	protected MGComp(NoInit noInit)
	{
	}

	protected MGComp()
	{
	}

	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}

	public abstract unsafe void* GetPointer();

	public abstract bool IsDisposed
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get;
	}

	public abstract void releasePtr();
}
