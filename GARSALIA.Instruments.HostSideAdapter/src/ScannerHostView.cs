/*
 * Mirrors the probe adapter for scanners: ScannerContractToViewHostAdapter forwards host calls to
 * an add-in IScanner contract through a liveness-checked ContractAccess, and turns lost contracts
 * or failed calls into notices and default results. HostScannerViewToContractHostAdapter carries
 * scanner events from the add-in back to the host's ScannerHostEventHandlers. Measurement payloads
 * passing that way are deep-copied by CopyOf, which the probe event proxy also uses.
 */
using System;
using System.Runtime.Remoting;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.Contract;
using GARSALIA.Instruments.HostView;
using NTransform = GARSALIA.Core.NTransform;

namespace GARSALIA.Instruments.HostSideAdapter
{
	/// <summary>
	/// Each override checks liveness through ContractAccess and then calls the contract; null from
	/// ContractAccess short-circuits to false, an empty string or null without a further notice.
	/// </summary>
	[System.AddIn.Pipeline.HostAdapter]
	public class ScannerContractToViewHostAdapter : ScannerHostView
	{
		#region fields
		private Action<HostViewNoticeToApp> _actionForNoticeToApp = null;
		/// <summary>
		/// Cached outcome of the last liveness check; false until ContractAccess first runs.
		/// </summary>
		private bool _alive;
		private readonly IScanner _contract;
		private System.AddIn.Pipeline.ContractHandle _contractHandle = null;
		#endregion
		public override bool Alive => _alive;

		#region constructor
		public ScannerContractToViewHostAdapter(IScanner contract) : base()
		{
			_contract = contract;
			// System.AddIn lifetime token on the contract, held for as long as this adapter keeps
			// the field.
			_contractHandle = new System.AddIn.Pipeline.ContractHandle(contract);
		}

		/// <summary>
		/// Provide null if contract driver had encountered problem in Viewcontrol
		///  i.e. AddIn_To_Host broken on the IIPC layer.
		///  Otherwise, provide valid Viewcontrol from the contract
		/// </summary>
		private IScanner ContractAccess
		{
			get
			{
				try
				{
					// Re-reads the contract's Alive flag on every access, so a scanner that
					// recovers is treated as alive again on the next call.
					_alive = _contract.Alive;
					return !Alive ? OnLostContract("Contract still accessible, but claims to be non-functional") : _contract;
				}
				catch (Exception e)
				{
					return OnLostContract(e.StackTrace);
				}
			}
		}

		/// <summary>
		/// Sets the cached flag to false, notifies the app if a callback is registered, and returns
		/// null for the caller's ?. chain.
		/// </summary>
		private IScanner OnLostContract(string txt)
		{
			_alive = false;
			// notify visualisation layer:
			_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Connectivity Lost With Add-In IScanner Interface, discovered during attempted use" + Environment.NewLine + txt));
			return null;
		}

		#endregion

		/// <summary>
		/// Stores the notice callback; until it is set, lost-contract and call-failure notices go
		/// nowhere.
		/// </summary>
		public override void InitializeAddInToHostCommunication(Action<HostViewNoticeToApp> msgPush)
		{
			// unravel msgPush
			_actionForNoticeToApp = msgPush;
		}

		public override string GetScannerName()
		{
			try
			{
				return ContractAccess?.GetScannerName()??"";
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IScanner.GetScannerName: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return "";
		}


		public override bool InstrumentHasScannerSwitch()
		{
			try
			{
				return ContractAccess?.InstrumentHasScannerSwitch() ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IScanner.InstrumentHasScannerSwitch: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}


		/// <summary>
		/// Reference results are passed through as they are, so null can mean the add-in returned
		/// null, the contract was lost, or the call threw.
		/// </summary>
		public override InstrumentAction GetGARSALIAFilterParameters()
		{
			try
			{
				return ContractAccess?.GetGARSALIAFilterParameters();
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IScanner.GetGARSALIAFilterParameters: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return null;
		}


		public override bool SetGARSALIAFilterParameters(InstrumentAction lineScanFilter)
		{
			try
			{
				return ContractAccess?.SetGARSALIAFilterParameters(lineScanFilter) ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IScanner.SetGARSALIAFilterParameters: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}


		public override bool SetScanRegion(InstrumentAction region)
		{
			try
			{
				return ContractAccess?.SetScanRegion(region) ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IScanner.SetScanRegion: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}


		/// <summary>
		/// This call has no result, so a lost contract leaves the caller no sign except the notice
		/// sent by ContractAccess.
		/// </summary>
		public override void ChangeSettings()
		{
			try
			{
				ContractAccess?.ChangeSettings();
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IScanner.ChangeSettings: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
		}


		public override bool MeasureScannerPosition()
		{
			try
			{
				return ContractAccess?.MeasureScannerPosition() ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IScanner.MeasureScannerPosition: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}


		public override bool CanAcceptBeginEndScanCommands()
		{
			try
			{
				return ContractAccess?.CanAcceptBeginEndScanCommands() ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IScanner.CanAcceptBeginEndScanCommands: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}


		/// <summary>
		/// False covers refusal by the add-in, a lost contract, or a failed call; only the last two
		/// send a notice.
		/// </summary>
		public override bool BeginScan()
		{
			try
			{
				return ContractAccess?.BeginScan() ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IScanner.BeginScan: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}


		public override bool EndScan()
		{
			try
			{
				return ContractAccess?.EndScan() ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IScanner.EndScan: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}

		public override bool HasGraphicViewCameraTransform()
		{
			try
			{
				return ContractAccess?.HasGraphicViewCameraTransform() ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IScanner.HasGraphicViewCameraTransform: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}

		public override NTransform GetGraphicViewCameraTransform()
		{
			try
			{
				return ContractAccess?.GetGraphicViewCameraTransform();
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IScanner.GetGraphicViewCameraTransform: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return null;
		}

		/// <summary>
		/// The event proxy is built even when the contract is lost, in which case it is dropped
		/// unregistered; registration failures are reported as notices but not returned to the
		/// caller.
		/// </summary>
		public override void RegisterScannerEventHandler(ScannerHostEventHandlers handler)
		{
			try
			{
				var proxy = new HostScannerViewToContractHostAdapter(handler);
				ContractAccess?.RegisterScannerEventHandler(proxy);
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not register ScannerHostEventHandlers: " + e.StackTrace));
			} //user notification happened above through call to msgPush 			
		}
	}

	/// <summary>
	/// Event proxy from the add-in to the host. Switch and scan-state events catch only
	/// RemotingException and log it at Debug, so other host exceptions reach the add-in. The two
	/// measurement events catch every exception and log it at Warn, so exceptions from those
	/// handlers stop here.
	/// </summary>
	public class HostScannerViewToContractHostAdapter : System.AddIn.Pipeline.ContractBase, IScannerEventHandler
	{
		private static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("HostAdapters-ScannerHostEventHandlers");
		private readonly ScannerHostEventHandlers _view;
		public HostScannerViewToContractHostAdapter(ScannerHostEventHandlers view)
		{
			_view = view;
		}
		public void OnScannerSwitchedOn()
		{
			try
			{
				_view.OnScannerSwitchedOn();
			}
			catch (RemotingException e)
			{
				logger.Debug("HostScannerViewToContractHostAdapter Remoting Exception thrown in OnScannerSwitchedOn", e);
			}
		}

		public void OnScannerSwitchedOff()
		{
			try
			{
				_view.OnScannerSwitchedOff();
			}
			catch (RemotingException e)
			{
				logger.Debug("HostScannerViewToContractHostAdapter Remoting Exception thrown in OnScannerSwitchedOff", e);
			}
		}

		public void OnScanStarted()
		{
			try
			{
				_view.OnScanStarted();
			}
			catch (RemotingException e)
			{
				logger.Debug("HostScannerViewToContractHostAdapter Remoting Exception thrown in OnScanStarted", e);
			}
		}

		public void OnScanStopped()
		{
			try
			{
				_view.OnScanStopped();
			}
			catch (RemotingException e)
			{
				logger.Debug("HostScannerViewToContractHostAdapter Remoting Exception thrown in OnScanStopped", e);
			}
		}

		/// <summary>
		/// The host receives a copy, not the instance sent by the add-in; a null measurement is
		/// forwarded as null.
		/// </summary>
		public void OnMeasurement(Measurement data)
		{
			try
			{
				_view.OnMeasurement(CopyOf(data));
			}
			catch (Exception e)
			{
				logger.Warn($"HostScannerViewToContractHostAdapter Exception thrown in OnMeasurement {e}");
			}
		}

		/// <summary>
		/// Same copy-and-catch-all handling as OnMeasurement, applied to updates.
		/// </summary>
		public void OnUpdate(Measurement data)
		{
			try
			{
				_view.OnUpdate(CopyOf(data));
			}
			catch (Exception e)
			{
				logger.Warn($"HostScannerViewToContractHostAdapter Exception thrown in OnUpdate {e}");
			}
		}

		/// <summary>
		/// A call from the add-in's domain hands the host a serialized copy; the add-in reuses and
		/// clears the object it sent. In-process the host gets its copy here.
		/// </summary>
		internal static Measurement CopyOf(Measurement data)
		{
			// Null passes through without being serialized.
			if (data == null) return null;
			using (var stream = new System.IO.MemoryStream())
			{
				// A BinaryFormatter round trip yields a deep copy of the whole object graph, so
				// Measurement and every object it references must be serializable, or Serialize
				// throws.
				var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				formatter.Serialize(stream, data);
				// Rewinds the stream; after Serialize the position is at the end, so Deserialize
				// would find no data and fail.
				stream.Position = 0;
				return (Measurement)formatter.Deserialize(stream);
			}
		}
	}
}
