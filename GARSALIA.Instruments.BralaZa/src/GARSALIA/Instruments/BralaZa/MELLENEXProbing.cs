using System;

using BrivoRio;
using GARSALIA.Core;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;

/// <summary>
/// Provides tracker specific functionality
/// </summary>

namespace GARSALIA.Instruments.BralaZa
{
	/// <summary>
	/// Probe add-in view covering target selection, acquisition profiles and the measurement start
	/// and stop commands passed to the parent.
	/// </summary>
	internal class MELLENEXProbing : ProbeAddInView
	{
        private ProbeHostEventHandlers _hostProbingEventHandlers = null;
		// a reference to the parent add in
		private BralaZa parent = null;
		private string activeProfile;
		public ProgrammableButtons programmableRemoteButtons;

		// call this to set the parent reference
		public void SetParent(BralaZa _parent)
		{
			parent = _parent;
		}

        public override string GetProbeName()
        {

            return parent.targetTypes[parent.selectedTargetIdx]; 
        }

		public override double GetTipRad()
        {
            // The stored diameters are scaled by 1000 and halved to give a radius in mm; for
            // example, 0.0381 becomes 19.05.
            return ((parent.targetDiameters[parent.selectedTargetIdx]) * 1000)/2;
        }

		public bool isStablePtMeasuring = false;

		public override bool GetCurrentTarget(out double radiusMM, out string name, out bool isTargetSelectable, out TargetAttributes targAtt)
		{
			// With a probe locked on, the target comes from the probe stylus and cannot be
			// selected. Otherwise the reflector list selected in the parent is used.
			if (parent.rtInfo.bIsLaserLockonIP)
			{
				int symbId = 0;
				isTargetSelectable = false;
				radiusMM = 0d;
				targAtt = new TargetAttributes()
				{
					targType = targetType.tt_probe_default
				};

				// A failed stylus query returns false with the radius and name left as the query
				// set them.
				if (!parent.GetActiveProbeStylus(ref radiusMM, out name, out symbId, out targAtt.targType))
				{
					return false;
				}
				
				switch (targAtt.targType)
				{
					case targetType.tt_reflector_default:
						targAtt.canAccommodateTooling = true;
						break;
					case targetType.tt_probe_default:
						targAtt.canAccommodateTooling = true;
						break;
					default:
						break;
				}
			}

			else
			{
				radiusMM = (parent.targetDiameters[parent.selectedTargetIdx] * 1000) / 2;
				name = parent.targetTypes[parent.selectedTargetIdx];
				isTargetSelectable = true;
				targAtt = new TargetAttributes()
				{
					targType = targetType.tt_reflector_default,
					canAccommodateTooling = true
				};
			}
			
			return true;
		}

		public override bool GetLastSelectedSelectableTarget(out double radiusMM, out string name, out TargetAttributes targAtt)
		{
			/*Our implementation doesn't need to be careful to validate what's going on in GetCurrentTarget
			because there is no probe... 
			*/
			radiusMM = (parent.targetDiameters[parent.selectedTargetIdx] * 1000) / 2;
			name = parent.targetTypes[parent.selectedTargetIdx];
			targAtt = new TargetAttributes()
			{
				targType = targetType.tt_reflector_default
			};

			return true;
		}

		public override SelectableTargets GetSelectableTargets()
		{
			//
			// Returns a list of the possible targets available to the system
			// Tools are not selectable targets.
			//
			SelectableTargets st = new SelectableTargets();
			bool l = false;
			for (int i = 0; i < parent.targetTypes.Length; i++)
			{
				// Every reflector is listed as the same target type, with both offsets set to its
				// radius.
				SelectableTarget t = new SelectableTarget(targetType.tt_reflector_default, true)
				{
					name = parent.targetTypes[i],
					radialOffset = (parent.targetDiameters[i] * 1000) / 2,
					planarOffset = (parent.targetDiameters[i] * 1000) / 2
				};

				if (i == parent.selectedTargetIdx)
				{
					t.lastSelected = true;
					l = true;
				}
					
				else
					t.lastSelected = false;

				st.targets.Add(t);
			}
			// If no entry matches the selected index, the third entry is marked as last selected,
			// which needs at least three targets to exist.
			if (!l && st.targets.Count > 0)
				st.targets[2].lastSelected = true;
			return st;
		}

		public override bool SelectTarget(string name)
		{
			// Names are compared exactly; the first match wins and the parent decides whether the
			// switch succeeds.
			for (int i = 0; i < parent.targetTypes.Length; i++)
			{
				if (parent.targetTypes[i] == name)
					return parent.SetActiveTarget(i);
			}
			return false;
		}

		// tell this addIn listener that we are ok with it
		// receiving Measure and StopMeasure commands
		// The default state is to not accept host Measure/Stop_Measure commands
		public override bool CanAcceptMeasureStopMeasureCommands()
		{
			//
			// return true if the instrument is OK with the host starting and stopping the
			// measurement.  If the host cannot request measurement starts it
			// will always be NO_EVENT_HANDLER
			//
			return true;
		}

		// return null if not supported by the instrument,
		// else return a list of buttons that can be
		// managed by the host
		public override ProgrammableButtons GetInitialProgrammableButtons()
		{
			//
			// return what buttons can be programmed or
			// 	NULL if the instrument does not support that
			//
			return null;
		}

		// called by the client to set what buttons the host should show
		// pass NULL to not show any
		public override bool SetProgrammableButtons(ProgrammableButtons progButtons)
		{
			return false;
		}

		// called by the client to figure out the host should show some
		// buttons that execute the programmable command
		public override bool ProgrammableButtonsAreActive()
		{
			return false;
		}

		// return null if not supported by the instrument,
		// else return a list of buttons that can be
		// managed by the host
		public override ProgrammableButtons GetInitialProgrammableRemoteButtons()
		{
			if (programmableRemoteButtons == null)
			{
				programmableRemoteButtons = new ProgrammableButtons();
			}
			return programmableRemoteButtons;
		}

		// called by the client to set what buttons the host should show
		// pass NULL to not show any
		public override bool SetProgrammableRemoteButtons(ProgrammableButtons progButtons)
		{
			if (progButtons == null)
				return false;
			// This needs GetInitialProgrammableRemoteButtons to have been called first, because it
			// creates the object.
			programmableRemoteButtons.Set(progButtons);
			return true;
		}

		/*************************************************************************/
		// GetAcquisitionProfiles 
		/*************************************************************************/
		public override ActionProfiles GetAcquisitionProfiles()
		{
			// Missing default profiles are added on each call, and existing ones keep their edited
			// values.
			if (acProfiles == null)
				acProfiles = new ActionProfiles();

			// default single point profile
			if (!acProfiles.HasActionByName("Single Point"))
			{
				InstrumentAction spProfile = new InstrumentAction(InstrumentAction.AcType.SinglePt);
				spProfile.name = "Single Point";

				ActionParamDoubleWithRange spMeasTime = new ActionParamDoubleWithRange("MeasTime Sec", 1, .1, 60, InstrumentActionParameter.UnitType.time_sec);
				ActionParamInt spSigma = new ActionParamInt("Sigma", 2);

				spProfile.parameters.Add(spMeasTime);
				spProfile.parameters.Add(spSigma);

				acProfiles.acs.Add(spProfile);
				// Single Point becomes active only when the profiles are first created.
				this.activeProfile = spProfile.name;
			}
			// stable points profile
			if (!acProfiles.HasActionByName("Stable Points"))
			{
				InstrumentAction stableProfile = new InstrumentAction(InstrumentAction.AcType.StablePt);
				stableProfile.name = "Stable Points";

				ActionParamDoubleWithRange stableSpace = new ActionParamDoubleWithRange("Stable Space", .1, .01, 1000, InstrumentActionParameter.UnitType.length);
				ActionParamDoubleWithRange stableTime = new ActionParamDoubleWithRange("Stable Time", 1, .01, 100, InstrumentActionParameter.UnitType.time_sec);

				stableProfile.parameters.Add(stableSpace);
				stableProfile.parameters.Add(stableTime);

				acProfiles.acs.Add(stableProfile);
			}

			// continuous distance profile
			if (!acProfiles.HasActionByName("Continuous Distance"))
			{
				InstrumentAction contProfile = new InstrumentAction(InstrumentAction.AcType.ExternalTrigger);
				contProfile.name = "Continuous Distance";

				ActionParamDoubleWithRange contInc = new ActionParamDoubleWithRange("Increment", 5, .1, 200, InstrumentActionParameter.UnitType.length);
				ActionParamBool stableStart = new ActionParamBool("Stable Start for SMR", true);
				ActionParamBool loopToIterate = new ActionParamBool("Loop to Iterate for SMR", false);
				ActionParamBool stableToIterate = new ActionParamBool("Stable to Iterate for SMR", false);

				contProfile.parameters.Add(contInc);
				contProfile.parameters.Add(stableStart);
				contProfile.parameters.Add(loopToIterate);
				contProfile.parameters.Add(stableToIterate);

				acProfiles.acs.Add(contProfile);
			}

			// continuous time profile
			if (!acProfiles.HasActionByName("Continuous Time"))
			{
				InstrumentAction contProfile = new InstrumentAction(InstrumentAction.AcType.TemporalScan);
				contProfile.name = "Continuous Time";

				ActionParamDoubleWithRange contFrequency = new ActionParamDoubleWithRange("Frequency", 300, .5, 350, InstrumentActionParameter.UnitType.frequency);
				ActionParamBool stableStart = new ActionParamBool("Stable Start for SMR", true);

				contProfile.parameters.Add(contFrequency);
				contProfile.parameters.Add(stableStart);

				acProfiles.acs.Add(contProfile);
			}

			// external trigger profile
			if (!acProfiles.HasActionByName("External Trigger"))
			{
				InstrumentAction extProfile = new InstrumentAction(InstrumentAction.AcType.ExternalTrigger);
				extProfile.name = "External Trigger";

				// need a profile for the probing module
				// nothing can be supported here except for the
				// frequency at which the data are acquired
				// which depends only on the instrument hardware
				ActionParamDoubleWithRange contFrequency = new ActionParamDoubleWithRange("Frequency", 300, 50, 350, InstrumentActionParameter.UnitType.frequency);

				extProfile.parameters.Add(contFrequency);

				acProfiles.acs.Add(extProfile);
			}
			return acProfiles;
		}
           
		/*************************************************************************/
		// SetAcquisitionProfiles 
		/*************************************************************************/
		public override bool SetAcquisitionProfiles(ActionProfiles acquisitionProfiles)
		{
			bool setParam = false;

			// Any running measurement is stopped before parameters change under it.
			StopMeasure(""); // abort any current measurements

			if (acProfiles == null)
				acProfiles = new ActionProfiles();

            foreach (InstrumentAction ac in acquisitionProfiles.acs)
            {
                // Only profiles and parameters that already exist are updated. The result is true
                // only if at least one parameter was copied.
                if (acProfiles.HasActionByName(ac.name))
                {
                    foreach (InstrumentActionParameter param in ac.parameters)
                    {
                        acProfiles.GetActionByName(ac.name).GetParameterByName(param.name).SetEqualTo(param);
                        setParam = true;
                    }
                }
            }
            return setParam;
		}

        /// <summary>
        /// Returns the current acquisition profile for this instrument
        /// </summary>
        /// <returns>A string containing the active acquisition profile</returns>
		public override string GetCurrentAcquisitionProfile()
		{
            return activeProfile;
		}

        /// <summary>
        /// Sets the current acquisition profile for instrument measurement
        /// </summary>
        public override bool SetCurrentAcquisitionProfile(string acProfileName)
		{
			// A pending stable-point or scan state is cleared and the call reports success without
			// changing the active profile. Measure relies on this to continue.
			if (isStablePtMeasuring || parent.wasPointScanning)
			{
				isStablePtMeasuring = false;
				parent.wasPointScanning = false;
				return true;
			}

			if (acProfiles.HasActionByName(acProfileName))
			{
				this.activeProfile = acProfileName;
				return true;
			}
			return false;
		}

		// Instrument View information
		/*************************************************************************/
		// SendInstrumentActionButtonPress
		/*************************************************************************/
		public override bool InstrumentActionButtonPress(InstrumentAction profile, out InstrumentAction updatedProfile)
		{
			updatedProfile = null;
			return false;
		}

		/*************************************************************************/
		// Measure
		/*************************************************************************/
		public override bool Measure(string acquisitionName)
		{
			bool wasStablePtMeasuring = isStablePtMeasuring;
			if (!SetCurrentAcquisitionProfile(acquisitionName))
				return false;

            // loop thru profiles for match to acquisitionName
			InstrumentAction ia = acProfiles.GetActionByName(acquisitionName);
            if (ia == default(InstrumentAction)) //didn't find acquisition profile for this name
                return false;

            if (ia.ActionType == InstrumentAction.AcType.SinglePt)
            {
                // Single point needs the laser to be ready; otherwise the operator is told to
                // initialize it.
                if (BralaZa.laserReady == false)
                {
                    parent.SendHUDStatusMsg(hudStatusType.completedController);
                    parent.SendHUDStatusMsg(hudStatusType.waitingForLaserStabilize);
                    return false;
                }
            }

			/*
			 * NOTE: For SMR/Target Measurements, call parent.BeginWaitForStableAndRestartMeas() 
			 * in the Measure Function rather than in the parent.MeasurementCompleted Event.
			 * SP measurement times are too short to wait for a MeasInProgress Alert to come in.
			 * MeasInProgress Alert is too late a trigger to find Stable Measurement's start time.
			 */ 

			if (parent.rtInfo.bIsLaserLockonIP && ia.ActionType != InstrumentAction.AcType.SinglePt)
			{
				parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Only Single Point is Supported While Using the Probe");
				return false;
			}

			if (ia.ActionType == InstrumentAction.AcType.ExternalTrigger || ia.ActionType == InstrumentAction.AcType.TemporalScan)
			{
				// Continuous modes with a stable start wait for the target to be stable, and the
				// parent restarts the measurement.
				if (ia.GetParameterByName("Stable Start for SMR") is ActionParamBool stableStart)
                {
					var isContDist = stableStart.value;
					if (isContDist)
					{
						parent.BeginWaitForStableAndRestartMeas();
						return true;
					}
				}
			}
			
			if (ia.ActionType == InstrumentAction.AcType.StablePt)
			{
				// A second Measure while the stable-point wait is still in progress cancels it, so
				// the same button both starts and stops it.
				if (!wasStablePtMeasuring)
				{	
					isStablePtMeasuring = true;
					parent.BeginWaitForStableAndRestartMeas();
				}
				else
				{
					isStablePtMeasuring= false;
					parent.Abort();
				}
				return true;
			}

			isStablePtMeasuring = false;
			return parent.Measure(ia);
		}

		/*************************************************************************/
		// StopMeasure
		/*************************************************************************/
        public override bool StopMeasure(string acquisitionName)
        {
            isStablePtMeasuring = false;
			// The motion wait is cancelled before the measurement is stopped.
			parent.CancelWaitForMinMotion();
			parent.StopMeasurement(true); // in case it was a point lock trigger

			return true;
		}

		/*************************************************************************/
		// QueryPosition
		/*************************************************************************/
		public override bool QueryPosition(out InstrumentAction pos)
		{
			pos = null;
			return false;
		}

		public override bool HasGraphicViewCameraTransform()
		{
			return true;
		}

		/*************************************************************************/
		// GetGraphicViewCameraTransform
		// For the platform camera - this is just a translation
		/*************************************************************************/
		public override NTransform GetGraphicViewCameraTransform()
		{
			NTransform tr = new NTransform();
			// The camera sits 50 units along -Z with no rotation.
			NVector ntPos = new NVector(0, 0, -50);
			tr.SetTranslation(ntPos);
			NAngleVector ntEuler = new NAngleVector();
			tr.SetRotation(ntEuler);
			return tr;
		}

		/*************************************************************************/
		// RegisterProbeEventHandler
		/*************************************************************************/
		public override void RegisterProbeEventHandler(ProbeHostEventHandlers handler)
		{
			_hostProbingEventHandlers = handler;
		}

        public void OnTipChange(double radiusMM, string name, bool isTargetSelectable, TargetAttributes targAtt)
		{
            if (_hostProbingEventHandlers == null)
                return;
            _hostProbingEventHandlers.OnTipChange(radiusMM, name, isTargetSelectable, targAtt);
		}

        public void OnMeasureProfileChange(string name)
		{
			_hostProbingEventHandlers?.OnMeasureProfleChange(name);
		}

        public void OnPointScanStarted()
		{
			_hostProbingEventHandlers?.OnPointScanStarted();
		}

        public void OnPointScanStopped()
		{
			_hostProbingEventHandlers?.OnPointScanStopped();
        }

        public void OnMeasurement(Measurement meas)
		{
			_hostProbingEventHandlers?.OnMeasurement(meas);
        }

		public void OnProbingStarted()
		{
			_hostProbingEventHandlers?.OnPointProbingStarted();
		}

		public void OnProbingStopped()
		{			
			_hostProbingEventHandlers?.OnPointProbingStopped();
		}
	}
}
