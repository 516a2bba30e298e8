/*
 * Holds the module-wide runtime support state. It tracks the module load count, where a failure
 * while loading triggers a counted teardown. It stores GCHandle values as raw 64-bit integers in
 * native slots and keeps a reference-counted lock object. It also sets up the on-exit function
 * tables and resolves method tokens to function pointers. During loading,
 * LoadModuleWithFailureMessage first stores a failure message in the handle slot. It then counts
 * the load and initializes language support, and on any exception it undoes the count and throws
 * using the stored message.
 */
using System;

internal unsafe partial class Module1
{
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Raw GCHandle value read by GetModuleValue; null means no handle is stored, and
	/// SetModuleValue resets it to null.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static void* ModuleStateHandle;

	/// <summary>
	/// Number of EnsureLockInitialized calls not yet matched by DecrementLockCount; when it drops
	/// back to zero the lock object is cleared.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int InitCounter;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static ulong __exit_list_size_app_domain;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static delegate*<void>* __onexitbegin_app_domain;

	[System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Security.SecurityCritical]
	public static extern void* EncodePointer(void* _Ptr);

	/// <summary>
	/// The result of the decrement is captured before RunAppExitCallback runs, so RunFinalCleanup
	/// runs only for the caller that took the count from 1 to 0. A count going from 2 to 1 still
	/// runs the exit callback but skips final cleanup. Any failure is rethrown through
	/// ThrowNestedLoadError with the original innerException attached; the bare catch covers throws
	/// that are not Exception objects.
	/// </summary>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	internal static void DecrementAndFinalize(CrtImplementationDetails.LanguageSupport* languageSupport, Exception innerException)
	{
		try
		{
			bool isLast = System.Threading.Interlocked.Decrement(ref ModuleLoadCount) == 0;
			RunAppExitCallback();
			if (isLast)
			{
				RunFinalCleanup();
			}
		}
		catch (Exception ex)
		{
			ThrowNestedLoadError(innerException, ex);
		}
		catch
		{
			ThrowNestedLoadError(innerException, null);
		}
	}

	[System.Security.SecurityCritical]
	internal static CrtImplementationDetails.LanguageSupport* AllocHandle(CrtImplementationDetails.LanguageSupport* languageSupport)
	{
		AllocHandleValue((GCHandleSlot*)languageSupport);
		return languageSupport;
	}

	[System.Security.SecurityCritical]
	internal static void FreeHandle(CrtImplementationDetails.LanguageSupport* languageSupport)
	{
		FreeHandleValue((GCHandleSlot*)languageSupport);
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	internal static void LoadModuleWithFailureMessage(CrtImplementationDetails.LanguageSupport* languageSupport)
	{
		bool counted = false;
		System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			// The message is stored before any step that can fail, so both catch blocks can read
			// it back through GetHandleString.
			SetHandleString((GCHandleSlot*)languageSupport, "The C++ module failed to load.\n");
			System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
			// The increment and counted = true sit together in a finally of a prepared constrained
			// region. The catch blocks therefore decrement only when the increment really
			// happened, which keeps ModuleLoadCount balanced.
			try
			{
			}
			finally
			{
				System.Threading.Interlocked.Increment(ref ModuleLoadCount);
				counted = true;
			}
			InitializeLanguageSupport(languageSupport);
		}
		catch (Exception ex)
		{
			if (counted)
			{
				DecrementAndFinalize(languageSupport, ex);
			}
			ThrowModuleLoadErrorWithInner(GetHandleString((GCHandleSlot*)languageSupport), ex);
		}
		catch
		{
			if (counted)
			{
				DecrementAndFinalize(languageSupport, null);
			}
			ThrowModuleLoadErrorWithInner(GetHandleString((GCHandleSlot*)languageSupport), null);
		}
	}

	[System.Security.SecuritySafeCritical]
	internal static string GetHandleString(GCHandleSlot* handleSlot)
	{
		// The slot holds the GCHandle's IntPtr as a 64-bit integer, so it must have been filled by
		// AllocHandleValue and not yet freed.
		nint handlePtr = new System.IntPtr(*(long*)handleSlot);
		System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePtr;
		return (string)handle.Target;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static GCHandleSlot* SetHandleString(GCHandleSlot* handleSlot, string text)
	{
		nint handlePtr = new System.IntPtr(*(long*)handleSlot);
		System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePtr;
		handle.Target = text;
		return handleSlot;
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static void FreeHandleValue(GCHandleSlot* handleSlot)
	{
		nint handlePtr = new System.IntPtr(*(long*)handleSlot);
		System.Runtime.InteropServices.GCHandle handle = (System.Runtime.InteropServices.GCHandle)handlePtr;
		// The slot is zeroed after Free so it no longer holds the value of a released handle.
		handle.Free();
		*(long*)handleSlot = 0L;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecuritySafeCritical]
	internal static GCHandleSlot* AllocHandleValue(GCHandleSlot* handleSlot)
	{
		// Allocates a normal handle with no target; SetHandleString fills in the target later, and
		// FreeHandleValue releases it.
		System.IntPtr intPtr = (nint)System.Runtime.InteropServices.GCHandle.Alloc(null);
		*(long*)handleSlot = (long)intPtr.ToPointer();
		return handleSlot;
	}

	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Security.SecurityCritical]
	internal static void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
	{
		// Converts count to ulong and forwards to the overload that takes the count as that type.
		__ehvec_dtor(ptr, size, (ulong)count, destructor);
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static ValueType GetModuleValue()
	{
		// Returns the stored handle boxed as a GCHandle, or null when ModuleStateHandle is null.
		if (ModuleStateHandle != null)
		{
			nint handlePtr = new System.IntPtr(ModuleStateHandle);
			return System.Runtime.InteropServices.GCHandle.FromIntPtr(handlePtr);
		}
		return null;
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static void SetModuleValue(object value)
	{
		ModuleStateHandle = null;
		SetLockObject(value);
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool IsLockInitialized()
	{
		return GetLockObject() != null;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static void EnsureLockInitialized()
	{
		// The first call creates the lock object and resets the counter, and every call then
		// increments it. For example, two calls leave InitCounter at 2, and two DecrementLockCount
		// calls clear the lock again.
		if (!IsLockInitialized())
		{
			SetModuleValue(new object());
			InitCounter = 0;
		}
		InitCounter++;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static void DecrementLockCount()
	{
		InitCounter--;
		if (InitCounter == 0)
		{
			ClearLockObject();
		}
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static void EnterLock()
	{
		// Monitor.Enter throws on a null object, so this needs the lock to exist; TryEnterLock
		// checks for that first.
		System.Threading.Monitor.Enter(GetLockObject());
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static void ExitLock()
	{
		System.Threading.Monitor.Exit(GetLockObject());
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool TryEnterLock()
	{
		// Returns false without locking when no lock object exists, so the result tells the caller
		// whether a matching TryExitLock will release anything.
		bool result = false;
		if (IsLockInitialized())
		{
			EnterLock();
			result = true;
		}
		return result;
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool TryExitLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			ExitLock();
			result = true;
		}
		return result;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool InitializeLockAndCheck()
	{
		// Increments the lock's reference count as a side effect, so each true result needs a
		// matching ReleaseLock.
		EnsureLockInitialized();
		return IsLockInitialized();
	}

	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static void ReleaseLock()
	{
		DecrementLockCount();
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static int _initatexit_m()
	{
		bool expected = true;
		int result = 0;
		if (InitializeLockAndCheck() == expected)
		{
			// The 256-byte block holds 32 eight-byte entries, matching the list size of 32. Begin
			// and end start equal, which means the list is empty. The begin pointer is stored in
			// EncodePointer's encoded form.
			nint intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
			__onexitbegin_m = (delegate*<void>*)EncodePointer(((System.IntPtr)intPtr).ToPointer());
			__onexitend_m = __onexitbegin_m;
			__exit_list_size_m = 32uL;
			result = 1;
		}
		return result;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static int _initatexit_app_domain()
	{
		bool expected = true;
		// Unlike _initatexit_m, this returns 1 even when the lock check fails and no table is
		// allocated.
		if (InitializeLockAndCheck() == expected)
		{
			nint intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(256);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(((System.IntPtr)intPtr).ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32uL;
		}
		return 1;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[System.Security.SecurityCritical]
	internal static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		nint functionPointer = default(nint);
		RuntimeMethodHandle runtimeMethodHandle = default(RuntimeMethodHandle);
		ModuleHandle moduleHandle = GetThisModuleHandle();
		// The token travels in the function-pointer value; it is narrowed to int, resolved against
		// this module, and GetFunctionPointer returns the method's entry point.
		runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)(nint)methodToken);
		functionPointer = runtimeMethodHandle.GetFunctionPointer();
		return (delegate*<void*>)((System.IntPtr)functionPointer).ToPointer();
	}
}
