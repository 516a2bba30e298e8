/*
 * An abstract feature wrapper built on MGComp. Subclasses supply the native pointer; each method
 * here reinterprets it as a GFeature* and forwards to a Module1 function. Disposal passes straight
 * through to MGComp.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using ZalviRio;
using ZalviRio.Feature;
using ZalviRio.General;

namespace ZalviRio.Feature;

public abstract partial class MGFeature : MGComp, IMGFeature
{
	public abstract override unsafe void* GetPointer();

	public abstract override void releasePtr();

	public abstract override bool IsDisposed
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get;
	}

	private void Destroy()
	{
	}

	public virtual unsafe void CopyFeature(IMGFeature ObjToCopy)
	{
		// ObjToCopy is read with no null check, so it must be non-null; its native feature is the
		// source and this object's feature is the target.
		GFeature* source = (GFeature*)ObjToCopy.@get();
		Module1.GFeature_CopyFeature((GFeature*)GetPointer(), source);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool IsInitialized()
	{
		return Module1.GFeature_IsInitialized((GFeature*)GetPointer());
	}

	public unsafe GFeature* getGFeature()
	{
		return (GFeature*)GetPointer();
	}

	/// <summary>
	/// The concrete wrapper is chosen by Module1.GcNewHelper, not here.
	/// </summary>
	public static unsafe MGFeature GcNew(GFeature* pNative)
	{
		return Module1.GcNewHelper(pNative);
	}

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			try
			{
			}
			finally
			{
				base.Dispose(disposing: true);
			}
		}
		else
		{
			base.Dispose(disposing: false);
		}
	}
}
