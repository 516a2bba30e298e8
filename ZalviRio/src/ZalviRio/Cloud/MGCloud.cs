/*
 * Wraps a native point cloud for managed callers. Each cloud operation takes the native pointer
 * through getGCloud, which reads it from the m_GCloud handle, and forwards it to the matching
 * Module1 native function. When an operation needs other wrappers, their native pointers are
 * fetched with @get() and passed alongside. GetPointer, releasePtr and IsDisposed all defer to the
 * same handle, so releasing or disposing it affects every later call. Explicit disposal runs the
 * base disposal first and then disposes the handle.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using ZalviRio;
using ZalviRio.Cloud;
using ZalviRio.Feature;
using ZalviRio.General;

namespace ZalviRio.Cloud;

public partial class MGCloud : MGComp, IMGCloud
{
	/// <summary>
	/// Every method below passes this handle's pointer; once it is released or disposed the native
	/// calls get null.
	/// </summary>
	private readonly CloudHandle m_GCloud;

	public virtual unsafe void OpenCloudFile()
	{
		Module1.CloudOpenFile(getGCloud());
	}

	public virtual unsafe void CloseCloudFile()
	{
		Module1.CloudCloseFile(getGCloud());
	}

	public virtual unsafe float GetMeanDistance()
	{
		return Module1.CloudGetMeanDistance(getGCloud());
	}

	public virtual unsafe double GetMaxDimension()
	{
		return Module1.CloudGetMaxDimension(getGCloud());
	}

	public virtual unsafe void Empty()
	{
		Module1.CloudEmpty(getGCloud());
	}

	public virtual unsafe float GetValMin()
	{
		return Module1.CloudGetValMin(getGCloud());
	}

	public virtual unsafe float GetValMax()
	{
		return Module1.CloudGetValMax(getGCloud());
	}

	/// <summary>
	/// The one-byte return marshalling matches the native bool, which is a single byte rather than
	/// a four-byte Win32 BOOL.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool IsScanningDirectionDefinedOnAllPoints()
	{
		return Module1.CloudIsScanningDirectionDefinedOnAllPoints(getGCloud());
	}

	/// <summary>
	/// iOverWrite is passed to the native call as a one-byte bool, the same way as the boolean
	/// returns in this class.
	/// </summary>
	public virtual unsafe void SetColor(float iRed, float iGreen, float iBlue, [MarshalAs(UnmanagedType.U1)] bool iOverWrite)
	{
		Module1.CloudSetColor(getGCloud(), iRed, iGreen, iBlue, iOverWrite);
	}

	public virtual unsafe void SetThreadSafe()
	{
		Module1.CloudSetThreadSafe(getGCloud());
	}

	public virtual unsafe void Sort()
	{
		Module1.CloudSort(getGCloud());
	}

	/// <summary>
	/// iFeature is required; a null argument fails at the cast.
	/// </summary>
	public virtual unsafe void ComputeDeviationsToFeature(IMGFeature iFeature)
	{
		GFeature* feature = (GFeature*)iFeature.@get();
		Module1.CloudComputeDeviationsToFeature(getGCloud(), feature);
	}

	public virtual unsafe double GetMeanDist2Cone(IMFCone iCone)
	{
		// iCone is required; if it is null, the @get() call throws before any native call is made.
		return Module1.CloudGetMeanDist2Cone(getGCloud(), (FCone*)iCone.@get());
	}

	public virtual unsafe uint GetSplitEDataPartNumber()
	{
		return Module1.CloudGetSplitEDataPartNumber(getGCloud());
	}

	public virtual unsafe uint GetSplitEDataColorTypes()
	{
		return Module1.CloudGetSplitEDataColorTypes(getGCloud());
	}

	/// <summary>
	/// The inside and outside clouds are optional and go through as null; the feature is required.
	/// </summary>
	public virtual unsafe int AddPointsInOutFeature(IMGFeature iFeatureType, double iTolerance, IMGCloud oInsidePoints, IMGCloud oOutsidePoints)
	{
		GCloud* outsideCloud = null;
		GCloud* insideCloud = null;
		GFeature* feature = (GFeature*)iFeatureType.@get();
		// A missing output cloud is passed as a null pointer, so a caller can ask for only one
		// side of the split.
		if (oInsidePoints != null)
		{
			insideCloud = (GCloud*)oInsidePoints.@get();
		}
		if (oOutsidePoints != null)
		{
			outsideCloud = (GCloud*)oOutsidePoints.@get();
		}
		// The native int result is returned unchanged; this wrapper does not interpret it.
		return Module1.CloudAddPointsInOutFeature(getGCloud(), feature, iTolerance, insideCloud, outsideCloud);
	}

	public virtual unsafe int Purge()
	{
		return Module1.CloudPurge(getGCloud());
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool Compact([MarshalAs(UnmanagedType.U1)] bool iIgnoreMemoryGain)
	{
		return Module1.CloudCompact(getGCloud(), iIgnoreMemoryGain);
	}

	public virtual unsafe void OptimStructDisable()
	{
		Module1.CloudOptimStructDisable(getGCloud());
	}

	public virtual unsafe int GetOptimStructState()
	{
		return Module1.CloudGetOptimStructState(getGCloud());
	}

	public virtual unsafe double NormalTableGetSize([MarshalAs(UnmanagedType.U1)] bool iOption)
	{
		return Module1.CloudNormalTableGetSize(getGCloud(), iOption);
	}

	public virtual unsafe void NormalTableOrient()
	{
		Module1.CloudNormalTableOrient(getGCloud());
	}

	public virtual unsafe void NormalTableReset()
	{
		Module1.CloudNormalTableReset(getGCloud());
	}

	public virtual unsafe int NormalTableGetCloud(IMGCloud outCloud)
	{
		// outCloud is required; if it is null, the @get() call throws before the native call runs.
		return Module1.CloudNormalTableGetCloud(getGCloud(), (GCloud*)outCloud.@get());
	}

	/// <summary>
	/// Both output clouds are required here and are not checked for null.
	/// </summary>
	public virtual unsafe int NoiseReductionSplit(uint Threshold, IMGCloud GoodPoints, IMGCloud BadPoints)
	{
		GCloud* goodCloud = (GCloud*)GoodPoints.@get();
		GCloud* iBadCloud = (GCloud*)BadPoints.@get();
		return Module1.CloudNoiseReductionSplit(getGCloud(), Threshold, goodCloud, iBadCloud);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool IsScanningDirectionDefinedInPatch([MarshalAs(UnmanagedType.U1)] bool iDefinedOnAllPatches)
	{
		return Module1.CloudIsScanningDirectionDefinedInPatch(getGCloud(), iDefinedOnAllPatches);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual unsafe bool IsScanningPositionDefinedInPatch([MarshalAs(UnmanagedType.U1)] bool iDefinedOnAllPatches)
	{
		return Module1.CloudIsScanningPositionDefinedInPatch(getGCloud(), iDefinedOnAllPatches);
	}

	public override unsafe void* GetPointer()
	{
		// The pointer comes straight from the handle, and getGCloud and the base getGComp both
		// depend on this override.
		return m_GCloud.GetPointer();
	}

	public override void releasePtr()
	{
		m_GCloud.releasePtr();
	}

	public virtual unsafe GCloud* getGCloud()
	{
		// Because this method is virtual, a subclass can override it to send every forwarding
		// method in this class to a different native pointer.
		return (GCloud*)GetPointer();
	}

	public override bool IsDisposed
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return m_GCloud.IsDisposed();
		}
	}

	public static unsafe MGCloud GcNew(GCloud* pNative)
	{
		// Each call creates a separate wrapper, so calling it twice with the same pNative gives
		// two wrappers around one native cloud.
		return new MGCloud(pNative);
	}

	public void ResetCloudState()
	{
	}

	/// <summary>
	/// The handle is disposed in an inner finally, so it is released even if the base disposal
	/// throws.
	/// </summary>
	[HandleProcessCorruptedStateExceptions]
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			// The empty try places the cleanup in a finally block, so a thread abort during
			// disposal cannot interrupt it.
			try
			{
			}
			finally
			{
				try
				{
					// The base disposal runs first, while the native pointer is still valid, and
					// the handle is disposed only after it.
					base.Dispose(disposing: true);
				}
				finally
				{
					m_GCloud.Dispose();
				}
			}
		}
		else
		{
			// Finalization does not dispose the handle; the handle's own finalization path deals
			// with it.
			base.Dispose(disposing: false);
		}
	}
}
