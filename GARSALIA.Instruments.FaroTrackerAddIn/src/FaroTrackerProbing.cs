using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using GARSALIA.Instruments;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;
using FARO.TrackerDeviceInterface;
using System.Windows;

namespace GARSALIA.Instruments.FaroTrackerAddIn
{
    class FaroTrackerProbing : ProbeAddInView
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AlrinorTrackerProbing");

        /// <summary>
        /// Stays null until the host registers, and every On* forwarder below does nothing until
        /// then.
        /// </summary>
        ProbeHostEventHandlers _hostProbingEventHandlers; //needs to be valid so OnProbingStopped is called on a beam lock loss
        FaroTrackerAddIn parent = null;

        public ProgrammableButtons programmableButtons;
        public bool isStablePtMeasuring;

        public void SetParent(FaroTrackerAddIn _parent)
        {
            parent = _parent;
        }

        public override string GetProbeName()
        {
            return parent.selectableTargs.GetSelected()?.name ?? "";
        }

        public override double GetTipRad()
        {
            SelectableTarget tg = parent.selectableTargs.GetSelected();
            // With no target selected, the tip radius is 0.
            if (tg == null) return 0;
            return tg.planarOffset;
        }

        public override bool GetCurrentTarget(out double radiusMM, out string name, out bool isTargetSelectable, out TargetAttributes targAtt)
        {
            SelectableTarget tg = parent.selectableTargs.GetSelected(); 
            if (tg == null)
            {
                radiusMM = 0;
                name = "";
                isTargetSelectable = true; ;
                targAtt = new TargetAttributes();
                return false;
            }

            radiusMM = tg.planarOffset;
            name = tg.name;
            isTargetSelectable = true;
            targAtt = new TargetAttributes();
            // The new TargetAttributes above is replaced by the target's own instance.
            targAtt = tg.targAtt;

            //if the ball targ is not 6D we can do clean up and save reopen things by remembering this last one as one that worked in a sixD test.
            if (targAtt.targType != targetType.tt_6D_Faro6Probe) parent.lastSet3DReflector = tg.name;

            return true;
        }

        public override bool GetLastSelectedSelectableTarget(out double radiusMM, out string name, out TargetAttributes targAtt)
        {
            bool isTargetSelectable = true;
            targAtt = null;
            // Same as GetCurrentTarget. The selectable flag is thrown away, and false with empty
            // values is returned when nothing is selected.
            return GetCurrentTarget(out radiusMM, out name, out isTargetSelectable, out targAtt);
        }

        public override SelectableTargets GetSelectableTargets()
        {
            // The target list is reloaded on every call before it is returned.
            parent.LoadTargets();
            return parent.selectableTargs;
        }

        public override bool SelectTarget(string name)
        {
            SelectableTarget selTarg = parent.selectableTargs.GetSelected();
            // Switching into or out of "6Probe" is refused here. The HUD tells the user to make
            // the change by locking the beam on the target.
            if (selTarg != null && selTarg.name == "6Probe" && name != "6Probe")
            {
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Just lock on to the reflector to set the last selected one active.");
                return false;
            }
            if (selTarg != null && selTarg.name != "6Probe" && name == "6Probe")
            {
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Make sure the 6Probe is attached to the tracker (press a probe button while beam locked if 6Probe was off)." 
                    + Environment.NewLine + "If probe lights flash red, try again." 
                    + Environment.NewLine + "Then, until probe is turned off again, just lock on to it to set it active.");
                return false;
            }

            // Only a switch between two non-6Probe targets, or any switch while nothing is
            // selected, reaches the tracker.
            return parent.SetActiveTarget(name, true);
        }

        //There is a way to stop measure by presseng the alternate button if the buttons are not active.
        public override bool CanAcceptMeasureStopMeasureCommands()
        {
            return true;
        }

        /// <summary>
        /// We really are just passing through first request to the base class and using what it has done but setting this
        /// programmableButtons member to be that.
        /// </summary>
        /// <returns></returns>
        public override ProgrammableButtons GetInitialProgrammableButtons()
        {
            // A "Not Set" set is treated like no set, and the default arm-button mapping is
            // rebuilt.
            if (programmableButtons != null)
            {
                if (programmableButtons?.name == "Not Set")
                    programmableButtons = null;
            }
            if (programmableButtons == null || programmableButtons?.name == "Not Set")
            {
                // Keys without "L" have hitType 0 and keys with "L" have hitType 1. Only the
                // hitType 0 entries get functions below.
                Dictionary<string, ProgrammableButton> buttons
                    = new Dictionary<string, ProgrammableButton>{
                    { "1", new ProgrammableButton(){buttonNum=1,hitType=0}}, //plus value for clicked
                    { "1L", new ProgrammableButton(){buttonNum=1,hitType=1}}, //plus Value for locked
                    { "2", new ProgrammableButton(){buttonNum=2,hitType=0}},
                    { "2L", new ProgrammableButton(){buttonNum=2,hitType=1}},
                    { "3", new ProgrammableButton(){buttonNum=3,hitType=0}},
                    { "3L", new ProgrammableButton(){buttonNum=3,hitType=1}},
                    { "4", new ProgrammableButton(){buttonNum=4,hitType=0}},
                    { "4L", new ProgrammableButton(){buttonNum=4,hitType=1}}};

                programmableButtons = new ProgrammableButtons("Arm Buttons", buttons);
                programmableButtons.AddFunction("Measure/Stop");
                programmableButtons.AddFunction("Next/Confirm");
                programmableButtons.AddFunction("Delete Last Pt");
                programmableButtons.AddFunction("Iterate Meas Profile");
                programmableButtons.SetButtonFunction(buttons["1"], "Measure/Stop");
                programmableButtons.SetButtonFunction(buttons["2"], "Next/Confirm");
                programmableButtons.SetButtonFunction(buttons["3"], "Delete Last Pt");
                programmableButtons.SetButtonFunction(buttons["4"], "Iterate Meas Profile");

            }
            return programmableButtons;
        }

        public override bool SetProgrammableButtons(ProgrammableButtons progButtons)
        {
            if (progButtons == null) return false;
            // Copies into the existing instance, so GetInitialProgrammableButtons must have run
            // first.
            programmableButtons.Set(progButtons);

            return true;
        }

        public override bool ProgrammableButtonsAreActive()
        {
            // Arm buttons are reported active only on a six-DoF-capable tracker.
            if (parent.IsSixDofCapable())
                return true;
            return false;
        }

        public void OnButtonEvent(int buttonNum, int hitType)
        {
            // This is null when no button is mapped to Measure/Stop. An int compared with null is
            // false, so every press then goes to the host handler.
            int? stopButtonNum = programmableButtons.GetButtonAssociatedWithFunctionName("Measure/Stop")?.buttonNum;
            if (buttonNum == stopButtonNum)
            {
                if (isStablePtMeasuring || parent.isMeasuring)
                {
                    StopMeasure("");
                }
                else if (parent.wasMeasuring && parent.measDataStatusCode != 0)
                {
                    StopMeasure("");
                }
                else
                {
                    // Starts the stored active profile. If none has been set, that is null and
                    // Measure returns false.
                    Measure(GetCurrentAcquisitionProfile());
                }
            }
            else
            {
                ProgrammableButton progButton = new ProgrammableButton(buttonNum, hitType);
                _hostProbingEventHandlers?.OnButtonEvent(progButton);
            }
        }

        /// <summary>
        /// Apparently there are no remote buttons on the FARO ScanArm
        /// </summary>
        /// <returns></returns>
        public override ProgrammableButtons GetInitialProgrammableRemoteButtons()
        {
            return null;
        }

        public override bool SetProgrammableRemoteButtons(ProgrammableButtons progButtons)
        {
            return false;
        }

        public override ActionProfiles GetAcquisitionProfiles()
        {
            if (acProfiles == null) acProfiles = new ActionProfiles();
            // Each profile is added only if missing, so repeat calls keep user-changed parameters.
            // activeProfile gets its default only when Stationary is first created.
            if (!acProfiles.HasActionByName("Stationary"))
            {
                InstrumentAction profile = new InstrumentAction(InstrumentAction.AcType.SinglePt);
                profile.name = "Stationary";

                ActionParamInt sampls = new ActionParamInt("Samples", 100);
                ActionParamDoubleWithRange freq = new ActionParamDoubleWithRange("Frequency",  300.0, 50.0, 350.0, InstrumentActionParameter.UnitType.frequency);  //not used but keep it in case we change from Full Burst Mode

                profile.parameters.Add(sampls);
                profile.parameters.Add(freq);
                acProfiles.acs.Add(profile);
                activeProfile = profile.name;
            }
            if (!acProfiles.HasActionByName("Stable Points"))
            {
                InstrumentAction profile = new InstrumentAction(InstrumentAction.AcType.StablePt);
                profile.name = "Stable Points";

                // Default 0.0001, range 0.00001 to 1, in length units. Stable Time defaults to 1
                // with range 0.01 to 100.
                ActionParamDoubleWithRange stableSpace = new ActionParamDoubleWithRange("Stable Space", 0.0001, 0.00001, 1, InstrumentActionParameter.UnitType.length);
                ActionParamDoubleWithRange stableTime = new ActionParamDoubleWithRange("Stable Time", 1, 0.01, 100, InstrumentActionParameter.UnitType.time_sec);

                profile.parameters.Add(stableSpace);
                profile.parameters.Add(stableTime);
                acProfiles.acs.Add(profile);
            }
            if (!acProfiles.HasActionByName("Continuous Distance"))
            {
                InstrumentAction profile = new InstrumentAction(InstrumentAction.AcType.SpatialScan);
                profile.name = "Continuous Distance";

                ActionParamDoubleWithRange incrementDist = new ActionParamDoubleWithRange("Increment", 0.005, 0.0005, 2, InstrumentActionParameter.UnitType.length);  
                ActionParamBool stableStart = new ActionParamBool("Stable Start for SMR", true);
                ActionParamBool loopToIterate = new ActionParamBool("Loop to Iterate for SMR", false);
                ActionParamBool stableToIterate = new ActionParamBool("Stable to Iterate for SMR", false);

                profile.parameters.Add(incrementDist);
                profile.parameters.Add(stableStart);
                profile.parameters.Add(loopToIterate);
                profile.parameters.Add(stableToIterate);
                acProfiles.acs.Add(profile);
            }
            if (!acProfiles.HasActionByName("Continuous Time"))
            {
                InstrumentAction profile = new InstrumentAction(InstrumentAction.AcType.TemporalScan);
                profile.name = "Continuous Time";

                ActionParamDoubleWithRange freq = new ActionParamDoubleWithRange("Frequency", 50.0, 10.0, 350.0, InstrumentActionParameter.UnitType.frequency);
                ActionParamBool stableStart = new ActionParamBool("Stable Start for SMR", true);

                profile.parameters.Add(freq);
                profile.parameters.Add(stableStart);
                acProfiles.acs.Add(profile);
            }
            if (!acProfiles.HasActionByName("External Trigger"))
            {
                InstrumentAction profile = new InstrumentAction(InstrumentAction.AcType.ExternalTrigger);
                profile.name = "External Trigger";

                ActionParamDoubleWithRange freq = new ActionParamDoubleWithRange("Frequency", 300.0, 50.0, 350.0, InstrumentActionParameter.UnitType.frequency);   //not used but keep it in case we change from Full Burst Mode

                profile.parameters.Add(freq);
                acProfiles.acs.Add(profile);
            }
            return acProfiles;
        }

        string activeProfile = null;

        public override bool SetAcquisitionProfiles(ActionProfiles acquisitionProfiles)
        {
            // Any running measurement is stopped before parameters are overwritten.
            if (isStablePtMeasuring || parent.isMeasuring)
                StopMeasure("");
            if (acProfiles == null) acProfiles = new ActionProfiles();
            bool foundAny = false;
            // Profiles with unknown names are ignored. The result is true once any parameter of a
            // known profile has been copied.
            foreach (InstrumentAction inAct in acquisitionProfiles.acs)
            {
                if (acProfiles.HasActionByName(inAct.name))
                {
                    foreach (InstrumentActionParameter paramIn in inAct.parameters)
                    {

                        InstrumentActionParameter paramSet = acProfiles.GetActionByName(inAct.name).GetParameterByName(paramIn.name);
                        paramSet.SetEqualTo(paramIn);
                        foundAny = true;
                    }
                }
            }
            return foundAny;
        }

        public override string GetCurrentAcquisitionProfile()
        {
            return activeProfile;
        }

        /// <summary>
        /// - we could check to see if it has changed and then set the laser safety level correctly on the tracker to the 
        /// appropriate class for charging special PINK targets if one is selected
        /// - or setting meas mode button for meas or set meas mode if paramters should be entered on the device for special profiles
        /// While measuring, the stable point measuring flag is cleared and true is returned.
        /// </summary>
        /// <param name="acProfileName"></param>
        /// <returns></returns>
        public override bool SetCurrentAcquisitionProfile(string acProfileName)
        {
            // While measuring or stable-point measuring, this clears the stable-point flag and
            // returns true without changing activeProfile. Measure then goes on with the profile
            // it was given, not the stored one.
            if (isStablePtMeasuring || parent.isMeasuring)
            {    //hopefully forestalls crashes from attmpting to change measure setting modes during measuring
                isStablePtMeasuring = false;
                return true;
            }
            if (acProfiles.HasActionByName(acProfileName))
            {
                activeProfile = acProfileName;
                return true;
            }
            else return false;
        }

        public override bool InstrumentActionButtonPress(InstrumentAction profile, out InstrumentAction updatedProfile)
        {
            updatedProfile = null;
            return false;
        }

        public override bool Measure(string acquisitionName)
        {
            bool wasStablePtMeasuring = isStablePtMeasuring;
            if (!SetCurrentAcquisitionProfile(acquisitionName)) return false;
            InstrumentAction profile = acProfiles.GetActionByName(acquisitionName);
            if (profile == null) return false;

            //temporarily add below check. avoid errors being thrown from the device when a station is remeasure without driving to it.
            if (profile.ActionType == InstrumentAction.AcType.SinglePt && !parent.lastCommandWasDrive && parent.measDataStatusCode != 0) 
            {
                parent.SendHUDStatusMsg(hudStatusType.ready);
                parent.SendHUDStatusMsg(hudStatusType.waitingForMove);
                return false;
            }
            // This is cleared on every measure attempt that passes the check above, so a second
            // stationary retry needs a new drive.
            parent.lastCommandWasDrive = false;   //as soon as we measure, last command was not drive and we go ahead with another try or drive will set it back when commanded
            if (profile.ActionType == InstrumentAction.AcType.SpatialScan || profile.ActionType == InstrumentAction.AcType.TemporalScan)
            {
                GetCurrentTarget(out double radiusMM, out _, out _, out TargetAttributes targAtt);
                // Only non-6D targets (SMRs) honour "Stable Start for SMR". A 6D probe always goes
                // straight to parent.Measure.
                if (targAtt.targType != targetType.tt_6D_Faro6Probe)
                {
                    if (profile.GetParameterByName("Stable Start for SMR") is ActionParamBool sSrt)
                        if (sSrt?.value == true)
                        {
                            // Returns true at once: measuring is restarted later by the
                            // wait-for-stable logic, not by parent.Measure here.
                            parent.BeginWaitForStableAndRestartMeas();
                            return true;
                        }
                }
            }
            // Stable Points works as a toggle. The first call starts waiting for stability, and a
            // second call while the flag is set stops measuring.
            if (profile.ActionType == InstrumentAction.AcType.StablePt)
            {
                if (!wasStablePtMeasuring)
                {
                    isStablePtMeasuring = true;
                    parent.BeginWaitForStableAndRestartMeas();
                }
                else
                {
                    isStablePtMeasuring = false;
                    parent.StopMeasuring();
                }
                return true;
            }
            isStablePtMeasuring = false;
            // Any other profile stops a measurement already running instead of starting a new one,
            // so one call acts as measure or stop.
            if (parent.isMeasuring)  //this way a direct command to measure stops a special burst, Stable Pt scan or scan
            {
                parent.StopMeasuring();
                return true;
            }
            return parent.Measure(profile);
        }

        /// <summary>
        /// StopMeasure covers what to do on the Arm buttons and remote buttons when either the Measure/Stop button is pushed.
        /// If is it is local, first check if the profile is a scan and set it to stop automatically, but wait 50 msec first and then stop  as soon as the trigger event happens--during this pause
        /// the computer controller will respond to the Probe lights flashing by restarting the scan-need to stop out of this cycle.
        /// measureDataStatusCode is set to zero in OnTriggerEventHandler when measureStopTriggerEvent is set and two conditions are met: timer hasn't expired and 
        ///    STREAM_STATUS_MEASURING - data was just saved, not interrupted by stop.
        /// </summary>
        /// <param name="acquisitionName"></param>
        /// <returns></returns>
        public override bool StopMeasure(string acquisitionName)
        {
            // Pending waits are cancelled before StopMeasuring so no wait is left running after
            // the stop.
            parent.CancelWaitForMinMotion();
            parent.StopWaitForStable();
            isStablePtMeasuring = false;
            bool stopWentOK = parent.StopMeasuring();
            // GetAcquisitionProfiles also creates the default profiles if they are missing, so
            // this lookup never runs on a null list.
            InstrumentAction currentAcq = GetAcquisitionProfiles()?.GetActionByName(GetCurrentAcquisitionProfile());
            if (currentAcq?.ActionType == InstrumentAction.AcType.SpatialScan || currentAcq?.ActionType == InstrumentAction.AcType.TemporalScan)
            {
                parent.SendHUDStatusMsg(hudStatusType.ready);
                OnPointScanStopped();
                // The 50 ms pause follows the scan-stopped event, as described in the summary
                // above.
                parent.InsertDelay(50);
            }
            logger.Trace("FaroTkrProbing StopMeasuring returned " + stopWentOK.ToString());
            parent.SendHUDStatusMsg( hudStatusType.ready );
            parent.UpdateHUDStatusBeamState();
            return stopWentOK;
        }

        public override bool QueryPosition(out InstrumentAction pos)
        {
            pos = null;
            return false;
        }

        public override bool HasGraphicViewCameraTransform()
        {
            return true;
        }

        public override NTransform GetGraphicViewCameraTransform()
        {
            NTransform cam=new NTransform();
            // Fixed camera: placed 50 units back along -Z with zero rotation.
            NVector center = new NVector(0, 0, -50);
            cam.SetTranslation(center);
            NAngleVector angle=new NAngleVector();
            cam.SetRotation(angle);
            return cam;
        }

        public override void RegisterProbeEventHandler(ProbeHostEventHandlers handler)
        {
            _hostProbingEventHandlers = handler;
        }

        //using for all these through the FaroTrackerProbing, as the tracker uses a probe host that may have different 
        //events?  In the past I found numerous troubles with different iCROSS behaviors otherwise
        public void OnTipChange(double radiusMM, string name, bool isTargetSelectable, TargetAttributes targAtt)
        {
            // Events raised before a host handler is registered are dropped.
            if (_hostProbingEventHandlers == null) return;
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
        public void OnProbingStarted()
        {
            _hostProbingEventHandlers?.OnPointProbingStarted();
        }
        public void OnProbingStopped()
        {
            _hostProbingEventHandlers?.OnPointProbingStopped();
        }
        public void OnMeasurement(Measurement meas)
        {
            _hostProbingEventHandlers?.OnMeasurement(meas);
        }
    }
}
