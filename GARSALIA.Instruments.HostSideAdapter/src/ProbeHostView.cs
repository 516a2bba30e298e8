/*
 * Adapts an add-in IProbe contract to the host-side ProbeHostView, and adapts a host
 * ProbeHostEventHandlers back into an IProbeEventHandler contract the add-in can call. Every host
 * call goes through ContractAccess, which re-reads the contract's Alive flag first and yields null
 * when the add-in is gone, so the call short-circuits to a default value (false, "", 0 or null)
 * instead of throwing. Failures in that check or in the call itself are reported through the
 * callback stored by InitializeAddInToHostCommunication; until it is set, those notices are
 * dropped. Events flow the other way through the proxy built in RegisterProbeEventHandler.
 */
using System;
using System.Runtime.Remoting;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.Contract;
using GARSALIA.Instruments.HostView;

namespace GARSALIA.Instruments.HostSideAdapter
{
	/// <summary>
	/// Host-side probe adapter: each overridden member forwards to the IProbe contract and turns an
	/// exception from the add-in into a notice plus a default return value.
	/// </summary>
	[System.AddIn.Pipeline.HostAdapter]
	public class ProbeContractToViewHostAdapter : ProbeHostView
	{
		#region fields
		/// <summary>
		/// Notice sink set by InitializeAddInToHostCommunication; while it is null, every ?.Invoke
		/// below skips the notice without any error.
		/// </summary>
		private Action<HostViewNoticeToApp> _actionForNoticeToApp = null;
		/// <summary>
		/// Result of the most recent Alive check made in ContractAccess; false until the first
		/// call, and forced to false by OnLostContract.
		/// </summary>
		private bool _alive;
		private readonly IProbe _contract;
		/// <summary>
		/// Acquires a System.AddIn lifetime token on the contract; keeping this field referenced
		/// keeps that token held for as long as the adapter exists.
		/// </summary>
		private System.AddIn.Pipeline.ContractHandle _contractHandle = null;
		#endregion
		/// <summary>
		/// Reports the cached flag, not a fresh query; it only changes when ContractAccess or
		/// OnLostContract runs.
		/// </summary>
		public override bool Alive => _alive;

		#region constructor
		/// <summary>
		/// The contract is stored as given, with no liveness check, so a dead contract is only
		/// discovered on first use.
		/// </summary>
		public ProbeContractToViewHostAdapter(IProbe contract) : base()
		{
			_contract = contract;
			_contractHandle = new System.AddIn.Pipeline.ContractHandle(contract);
		}

		/// <summary>
		/// Provide null if contract driver had encountered problem in Viewcontrol
		///  i.e. AddIn_To_Host broken on the IIPC layer.
		///  Otherwise, provide valid Viewcontrol from the contract
		/// </summary>
		private IProbe ContractAccess
		{
			get
			{
				try
				{
					// Each access re-queries the contract's Alive flag, so every forwarded call
					// costs one extra call to the add-in before the real one.
					_alive = _contract.Alive;
					// A contract that answers but reports itself not alive is treated like a
					// broken one: the caller gets null and the app gets a notice.
					return !Alive ? OnLostContract("Contract still accessible, but claims to be non-functional") : _contract;
				}
				catch (Exception e)
				{
					// Reading Alive threw; the exception's stack trace becomes the text of the
					// notice.
					return OnLostContract(e.StackTrace);
				}
			}
		}

		/// <summary>
		/// Marks the adapter dead, sends one notice per failed access, and returns null so the
		/// callers' ?. chains fall through to their defaults.
		/// </summary>
		private IProbe OnLostContract(string txt)
		{
			_alive = false;
			// notify visualisation layer:
			_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Connectivity Lost With Add-In IProbe Interface, discovered during attempted use" + Environment.NewLine + txt));
			return null;
		}

		#endregion

		/// <summary>
		/// Replaces any earlier callback; passing null turns notices off.
		/// </summary>
		public override void InitializeAddInToHostCommunication(Action<HostViewNoticeToApp> msgPush)
		{
			// unravel msgPush
			_actionForNoticeToApp = msgPush;
		}

		/// <summary>
		/// Pattern shared by the forwarding methods below: a lost contract makes ContractAccess
		/// return null, so the ?? default is returned without a second notice. An exception from
		/// the call itself is caught and reported with the method name, and execution then falls
		/// through to the same default after the catch.
		/// </summary>
		public override string GetProbeName()
		{
			try
			{
				return ContractAccess?.GetProbeName() ?? "";
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.GetProbeName: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return "";
		}

		public override double GetTipRad()
		{
			try
			{
				return ContractAccess?.GetTipRad() ?? 0;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.GetTipRad: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return 0;
		}

		/// <summary>
		/// All four outs get defaults first. C# definite assignment needs them on the path where
		/// ContractAccess is null and the call never runs, and on the catch path. Example: with the
		/// add-in unreachable, the caller gets false, radius 0, an empty name, not selectable, and
		/// a new TargetAttributes.
		/// </summary>
		public override bool GetCurrentTarget(out double radius, out string name, out bool isTargetSelectable, out TargetAttributes targAtt)
		{
			radius = 0;
			name = "";
			isTargetSelectable = false;
			targAtt = new TargetAttributes();
			try
			{
				// ReSharper disable once RedundantAssignment
				//... avoid problem due to contract out/ref prefix , betraying a pass by value rather than ref!
				return ContractAccess?.GetCurrentTarget(out radius, out name, out isTargetSelectable, out targAtt) ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.GetCurrentTarget: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}

		/// <summary>
		/// Same default-first handling of the outs as GetCurrentTarget, giving false, 0, an empty
		/// name and a fresh TargetAttributes when the contract is lost or throws.
		/// </summary>
		public override bool GetLastSelectedSelectableTarget(out double radiusMM, out string name, out TargetAttributes targAtt)
		{
			radiusMM = 0;
			name = "";
			targAtt = new TargetAttributes();
			try
			{
				return ContractAccess?.GetLastSelectedSelectableTarget(out radiusMM, out name, out targAtt) ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.GetLastSelectedSelectableTarget: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}

		/// <summary>
		/// Reference results have no ?? fallback, so the host must handle null both for a lost
		/// contract and for a failed call.
		/// </summary>
		public override SelectableTargets GetSelectableTargets()
		{
			try
			{
				return ContractAccess?.GetSelectableTargets();
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.GetSelectableTargets: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return null;
		}

		public override bool SelectTarget(string name)
		{
			try
			{
				return ContractAccess?.SelectTarget(name) ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.SelectTarget: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}


		public override bool CanAcceptMeasureStopMeasureCommands()
		{
			try
			{
				return ContractAccess?.CanAcceptMeasureStopMeasureCommands() ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.CanAcceptMeasureStopMeasureCommands: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}


		public override ProgrammableButtons GetInitialProgrammableButtons()
		{
			try
			{
				return ContractAccess?.GetInitialProgrammableButtons();
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.GetInitialProgrammableButtons: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return null;
		}


		public override bool SetProgrammableButtons(ProgrammableButtons progButtons)
		{
			try
			{
				return ContractAccess?.SetProgrammableButtons(progButtons) ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.SetProgrammableButtons: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}


		public override bool ProgrammableButtonsAreActive()
		{
			try
			{
				return ContractAccess?.ProgrammableButtonsAreActive() ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.ProgrammableButtonsAreActive: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}


		public override ProgrammableButtons GetInitialProgrammableRemoteButtons()
		{
			try
			{
				return ContractAccess?.GetInitialProgrammableRemoteButtons();
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.GetInitialProgrammableRemoteButtons: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return null;
		}


		public override bool SetProgrammableRemoteButtons(ProgrammableButtons progButtons)
		{
			try
			{
				return ContractAccess?.SetProgrammableRemoteButtons(progButtons) ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.SetProgrammableRemoteButtons: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}


		public override ActionProfiles GetAcquisitionProfiles()
		{
			try
			{
				return ContractAccess?.GetAcquisitionProfiles();
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.GetAcquisitionProfiles: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return null;
		}


		public override bool SetAcquisitionProfiles(ActionProfiles acquisitionProfiles)
		{
			try
			{
				return ContractAccess?.SetAcquisitionProfiles(acquisitionProfiles) ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.SetAcquisitionProfiles: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}


		public override string GetCurrentAcquisitionProfile()
		{
			try
			{
				return ContractAccess?.GetCurrentAcquisitionProfile()??"";
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.GetCurrentAcquisitionProfile: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return "";
		}

		public override bool SetCurrentAcquisitionProfile(string acProfileName)
		{
			try
			{
				return ContractAccess?.SetCurrentAcquisitionProfile(acProfileName) ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.SetCurrentAcquisitionProfile: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}


		/// <summary>
		/// updatedProfile is set to null before the call so it has a value on the lost-contract and
		/// exception paths; only a successful contract call replaces it.
		/// </summary>
		public override bool InstrumentActionButtonPress(InstrumentAction profile, out InstrumentAction updatedProfile)
		{
			// ReSharper disable once RedundantAssignment
			//... avoid problem with passing "updatedProfile" out if throw exception,  caused by contract serialisation problem!
			updatedProfile = null;
			try
			{
				return ContractAccess?.InstrumentActionButtonPress(profile, out updatedProfile) ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.InstrumentActionButtonPress: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}


		/// <summary>
		/// False can mean the add-in refused the request, the contract was lost, or the call threw;
		/// only the last two send a notice.
		/// </summary>
		public override bool Measure(string acquisition)
		{
			try
			{
				return ContractAccess?.Measure(acquisition) ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.Measure: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}


		public override bool StopMeasure(string acquisition)
		{
			try
			{
				return ContractAccess?.StopMeasure(acquisition) ?? false;
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.StopMeasure: " + e.StackTrace));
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
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.HasGraphicViewCameraTransform: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return false;
		}

		public override Core.NTransform GetGraphicViewCameraTransform()
		{
			try
			{
				return ContractAccess?.GetGraphicViewCameraTransform();
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute IProbe.GetGraphicViewCameraTransform: " + e.StackTrace));
			}//user notification happened above through call to msgPush 
			return null;
		}

		/// <summary>
		/// Wraps the host handler in a contract-side proxy so the add-in can call back into the
		/// host. If the contract is lost, the proxy is built but never registered, and nothing here
		/// tells the caller whether registration took effect.
		/// </summary>
		public override void RegisterProbeEventHandler(ProbeHostEventHandlers handler)
		{
			try
			{
				var proxy = new HostProbeViewToContractHostAdapter(handler);
				ContractAccess?.RegisterProbeEventHandler(proxy);
			}
			catch (Exception e)
			{
				_actionForNoticeToApp?.Invoke(new HostViewNoticeToApp(this, "Could not execute register ProbeHostEventHandlers: " + e.StackTrace));
			} //user notification happened above through call to msgPush 			
		}


	}

	/// <summary>
	/// Reverse adapter: receives IProbeEventHandler calls from the add-in and forwards each one to
	/// the host's ProbeHostEventHandlers. Only RemotingException is caught and logged at Debug; any
	/// other exception thrown by the host handler propagates back to the add-in's caller.
	/// </summary>
	public class HostProbeViewToContractHostAdapter : System.AddIn.Pipeline.ContractBase, IProbeEventHandler
	{
		/// <summary>
		/// One static logger shared by all instances of this proxy.
		/// </summary>
		private static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("HostAdapters-ProbeHostEventHandlers");
		private readonly ProbeHostEventHandlers _view;
		public HostProbeViewToContractHostAdapter(ProbeHostEventHandlers view)
		{
			_view = view;
		}

		public void OnButtonEvent(ProgrammableButton button)
		{
			try
			{
				_view.OnButtonEvent(button);
			}
			catch (RemotingException e)
			{
				logger.Debug("HostProbeViewToContractHostAdapter Remoting Exception thrown in OnButtonEvent" , e); 
			}
		}

		/// <summary>
		/// The measurement is copied with the scanner adapter's CopyOf before it reaches the host,
		/// so the host never holds the instance the add-in passed in.
		/// </summary>
		public void OnMeasurement(Measurement data)
		{
			try
			{
				_view.OnMeasurement(HostScannerViewToContractHostAdapter.CopyOf(data));
			}
			catch (RemotingException e)
			{
				logger.Debug("HostProbeViewToContractHostAdapter Remoting Exception thrown in OnMeasurement" , e);
			}
		}

		public void OnTipChange(double radiusMM, string name, bool isTargetSelectable, TargetAttributes targAtt)
		{
			try
			{
				_view.OnTipChange(radiusMM, name, isTargetSelectable, targAtt);
			}
			catch (RemotingException e)
			{
				logger.Debug("HostProbeViewToContractHostAdapter Remoting Exception thrown in OnTipChange", e);
			}
		}

		public void OnMeasureProfileChange(string name)
		{
			try
			{
				_view.OnMeasureProfileChange(name);
			}
			catch (RemotingException e)
			{
				logger.Debug("HostProbeViewToContractHostAdapter Remoting Exception thrown in OnMeasureProfileChange", e);
			}
		}

		public void OnPointScanStarted()
		{
			try
			{
				_view.OnPointScanStarted();
			}
			catch (RemotingException e)
			{
				logger.Debug("HostProbeViewToContractHostAdapter Remoting Exception thrown in OnPointScanStarted", e);
			}
		}

		public void OnPointScanStopped()
		{
			try
			{
				_view.OnPointScanStopped();
			}
			catch (RemotingException e)
			{
				logger.Debug("HostProbeViewToContractHostAdapter Remoting Exception thrown in OnPointScanStopped", e);
			}
		}

		/// <summary>
		/// The probing start and stop events also log at Info before forwarding, unlike the other
		/// events in this class.
		/// </summary>
		public void OnPointProbingStarted()
		{
			try
			{
				logger.Info("~~~~~~~  OnProbingStarted HostAdapters");
				_view.OnPointProbingStarted();
			}
			catch (RemotingException e)
			{
				logger.Debug("HostProbeViewToContractHostAdapter Remoting Exception thrown in OnPointProbingStarted", e);
			}
		}

		public void OnPointProbingStopped()
		{
			try
			{
				logger.Info("~~~~~~~  OnProbingStopped HostAdapters");
				_view.OnPointProbingStopped();
			}
			catch (RemotingException e)
			{
				logger.Debug("HostProbeViewToContractHostAdapter Remoting Exception thrown in OnPointProbingStopped", e);
			}
		}
    }
}
