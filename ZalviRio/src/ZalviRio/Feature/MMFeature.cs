/*
 * An abstract measured-feature wrapper built on MGComp. Each method reinterprets the pointer
 * supplied by the subclass as an MFeature* and forwards to the matching Module1.MFeature_
 * function, returning its result unchanged. Optional wrapper arguments that are null become null
 * native pointers. Required ones are dereferenced directly, so they must not be null.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using ZalviRio;
using ZalviRio.Feature;
using ZalviRio.Feature.VWMM;
using ZalviRio.General;
using ZalviRio.PolyLine;

namespace ZalviRio.Feature;

public abstract partial class MMFeature : MGComp, IMMFeature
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

	public virtual unsafe int SpecificCompute(MComputationMethod iComputationMethod, IMInputParameter iInputParameters, IMOutputInformation oOutputInfo, IMGComp iComp)
	{
		// Each of the three optional arguments is unwrapped only when present. For example,
		// passing only iComp sends null input and output pointers along with comp.
		GComp* comp = null;
		OutputInformation* outputInfo = null;
		InputParameter* inputParameter = null;
		if (iInputParameters != null)
		{
			inputParameter = (InputParameter*)iInputParameters.@get();
		}
		if (oOutputInfo != null)
		{
			outputInfo = (OutputInformation*)oOutputInfo.@get();
		}
		if (iComp != null)
		{
			comp = (GComp*)iComp.@get();
		}
		return Module1.MFeature_SpecificCompute((MFeature*)GetPointer(), iComputationMethod, inputParameter, outputInfo, comp);
	}

	public virtual unsafe void ClearNominalTable()
	{
		Module1.MFeature_ClearNominalTable((MFeature*)GetPointer());
	}

	public virtual unsafe void ClearMeasuredOnTable()
	{
		Module1.MFeature_ClearMeasuredOnTable((MFeature*)GetPointer());
	}

	public virtual unsafe void SetMeasuredOn(IMGComp iComp)
	{
		// A null iComp is passed on as a null GComp pointer rather than rejected.
		GComp* comp = null;
		if (iComp != null)
		{
			comp = (GComp*)iComp.@get();
		}
		Module1.MFeature_SetMeasuredOn((MFeature*)GetPointer(), comp);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool IsInitialized(MMF_ELEMENT WhichElement)
	{
		return Module1.MFeature_IsInitialized((MFeature*)GetPointer(), WhichElement);
	}

	public virtual unsafe void DeleteFeature(MMF_ELEMENT WhichElement)
	{
		Module1.MFeature_DeleteFeature((MFeature*)GetPointer(), WhichElement);
	}

	public virtual unsafe void Discretize(MMF_ELEMENT WhichElement, float DiscValue, IMGMultiLine DiscretCurve)
	{
		// DiscretCurve has no null check, so a curve wrapper must be supplied; WhichElement and
		// DiscValue go to the native call as given.
		GMultiLine* multiLine = (GMultiLine*)DiscretCurve.@get();
		Module1.MFeature_Discretize((MFeature*)GetPointer(), WhichElement, DiscValue, multiLine);
	}

	public virtual unsafe MComputationMethod GetComputationMethod()
	{
		return Module1.MFeature_GetComputationMethod((MFeature*)GetPointer());
	}

	public virtual unsafe uint GetFeatureType()
	{
		return Module1.MFeature_GetFeatureType((MFeature*)GetPointer());
	}

	/// <summary>
	/// The computation method and the type are set in one call, so a new type is always given
	/// together with the method it applies to.
	/// </summary>
	public virtual unsafe void SetFeatureType(MComputationMethod iComputationMethod, uint iFeatureType)
	{
		Module1.MFeature_SetFeatureType((MFeature*)GetPointer(), iComputationMethod, iFeatureType);
	}

	public virtual unsafe uint GetNumberOfComments()
	{
		return Module1.MFeature_GetNumberOfComments((MFeature*)GetPointer());
	}

	public virtual unsafe void RemoveAllComments()
	{
		Module1.MFeature_RemoveAllComments((MFeature*)GetPointer());
	}

	public virtual unsafe uint GetNumberOfSettings()
	{
		return Module1.MFeature_GetNumberOfSettings((MFeature*)GetPointer());
	}

	public virtual unsafe uint GetNumberOfStrategies()
	{
		return Module1.MFeature_GetNumberOfStrategies((MFeature*)GetPointer());
	}

	public unsafe MFeature* getMFeature()
	{
		return (MFeature*)GetPointer();
	}

	/// <summary>
	/// The concrete wrapper type is chosen by Module1.GcNewHelper.
	/// </summary>
	public static unsafe MMFeature GcNew(MFeature* pNative)
	{
		return Module1.GcNewHelper(pNative);
	}

	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		// Both branches simply forward the flag to MGComp.Dispose(bool), which does nothing here.
		// Any native release is therefore left to subclasses.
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
