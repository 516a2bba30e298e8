/*
 * Implements the tracker's probing view. It describes the parent's catalog of reflector targets,
 * whose names and diameters are indexed together, and builds and edits the host's acquisition
 * profiles. Measure and StopMeasure requests become parent calls. Measure chooses a path by
 * profile type: stable-point runs and stable-start scans go to the parent's wait-for-stable
 * routine, and the rest go to parent.Measure. isStablePtMeasuring and parent.wasPointScanning make
 * a repeated Measure act as a toggle through SetCurrentAcquisitionProfile. The On methods forward
 * parent events to the host handler and do nothing until one is registered.
 */
using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;

namespace GARSALIA.Instruments.APITrackerAddIn
{
    class APITrackerProbing : ProbeAddInView
    {
        private ProbeHostEventHandlers _hostProbingEventHandlers = null;
        private APITrackerAddIn parent;
        /// <summary>
        /// Name of the selected acquisition profile; null until GetAcquisitionProfiles first
        /// creates Single Point, and later changed only by SetCurrentAcquisitionProfile.
        /// </summary>
        private string activeProfile;
        /// <summary>
        /// Created on first request in GetInitialProgrammableRemoteButtons;
        /// SetProgrammableRemoteButtons writes into this object, so it must run after that request.
        /// </summary>
        public ProgrammableButtons programmableRemoteButtons = null;
        /// <summary>
        /// True while a stable-point measurement is waiting or running; Measure toggles it, and
        /// StopMeasure and SetCurrentAcquisitionProfile clear it.
        /// </summary>
        public bool isStablePtMeasuring = false;

        public void SetParent(APITrackerAddIn _parent)
        {
            parent = _parent;
        }
        /// <summary>
        /// Name and radius come from the parent's parallel targetTypes and targetDiameters arrays
        /// at selectedTargetIdx.
        /// </summary>
        public override string GetProbeName()
        {
            return (parent.targetTypes[parent.selectedTargetIdx]);
        }
        /// <summary>
        /// Half the diameter scaled by 1000; for example, a diameter of 0.0381 gives 19.05.
        /// </summary>
        public override double GetTipRad()
        {
            return (parent.targetDiameters[parent.selectedTargetIdx] * 1000.0 / 2);
        }
        /// <summary>
        /// With the laser locked on, the parent's active stylus supplies radius, name and type, and
        /// the target is not selectable; a failed stylus query returns false. Without lock-on, the
        /// selected catalog entry is reported as a selectable default reflector that accepts
        /// tooling.
        /// </summary>
        public override bool GetCurrentTarget(out double radiusMM, out string name, out bool isTargetSelectable, out TargetAttributes targAtt)
        {
            if (parent.rtInfo.bIsLaserLockonIP)
            {
                int targIdx = 0;
                radiusMM = 0;
                targAtt = new TargetAttributes();
                targAtt.targType = targetType.tt_none;
                isTargetSelectable = false;
                // targAtt.targType is filled directly as an out argument, so the switch below sees
                // the stylus type.
                if (!parent.GetActiveProbeStylus(ref radiusMM, out name, out targIdx, out targAtt.targType))
                    return false;

                // Tooling is allowed for the default reflector and refused for none and mirror;
                // other types keep the flag as constructed.
                switch (targAtt.targType)
                {
                    case targetType.tt_reflector_default:
                        targAtt.canAccommodateTooling = true;
                        break;
                    case targetType.tt_none:
                        targAtt.canAccommodateTooling = false;
                        break;
                    case targetType.tt_reflector_mirror:
                        targAtt.canAccommodateTooling = false;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                radiusMM = parent.targetDiameters[parent.selectedTargetIdx] * 1000.0 / 2;
                name = parent.targetTypes[parent.selectedTargetIdx];
                isTargetSelectable = true;
                targAtt = new TargetAttributes();
                targAtt.targType = targetType.tt_reflector_default;
                targAtt.canAccommodateTooling = true;
            }
            return true;
        }
        /// <summary>
        /// Always the catalog entry at selectedTargetIdx, typed as the default reflector, whether
        /// or not the laser is locked on.
        /// </summary>
        public override bool GetLastSelectedSelectableTarget(out double radiusMM, out string name, out TargetAttributes targAtt)
        {
            radiusMM = parent.targetDiameters[parent.selectedTargetIdx] * 1000.0 / 2;
            name = parent.targetTypes[parent.selectedTargetIdx];
            targAtt = new TargetAttributes();
            targAtt.targType = targetType.tt_reflector_default;
            return true;
        }
        /// <summary>
        /// Lists every catalog entry as a selectable default reflector with radial and planar
        /// offsets both set to the radius, and marks the entry at selectedTargetIdx as last
        /// selected. When no index matches, the entry at index 2 is marked instead.
        /// </summary>
        public override SelectableTargets GetSelectableTargets()
        {
            SelectableTargets DS_Targets = new SelectableTargets();
            bool bFoundSelected = false;
            for (int i = 0; i < parent.targetTypes.Length; i++)
            {
                SelectableTarget dsTarget = new SelectableTarget(targetType.tt_reflector_default, true);
                dsTarget.name = parent.targetTypes[i];
                dsTarget.radialOffset = (parent.targetDiameters[i] * 1000.0 / 2);
                dsTarget.planarOffset = (parent.targetDiameters[i] * 1000.0 / 2); 
                if (i == parent.selectedTargetIdx)
                {
                    dsTarget.lastSelected = true;
                    bFoundSelected = true;
                }
                else
                {
                    dsTarget.lastSelected = false;
                }
                DS_Targets.targets.Add(dsTarget);
            }
            if (!bFoundSelected && DS_Targets.targets.Count > 0)
            {
                DS_Targets.targets[2].lastSelected = true;
            }
            return DS_Targets;
        }
        /// <summary>
        /// Matches by exact, case-sensitive name and lets the parent switch to that index; an
        /// unknown name returns false.
        /// </summary>
        public override bool SelectTarget(string name)
        {
            for (int i = 0; i < parent.targetTypes.Length; ++i)
            {
                if (parent.targetTypes[i] == name)
                {
                    return parent.SetActiveTarget(i);
                }
            }
            return false;
        }

        public override bool CanAcceptMeasureStopMeasureCommands()
        {
            return true;
        }
        public override ProgrammableButtons GetInitialProgrammableButtons()
        {
            return null;
        }

        public override bool SetProgrammableButtons(ProgrammableButtons progButtons)
        {
            return false;
        }
        public override bool ProgrammableButtonsAreActive()
        {
            return false;
        }
        public override ProgrammableButtons GetInitialProgrammableRemoteButtons()
        {
            if (programmableRemoteButtons == null)
                programmableRemoteButtons = new ProgrammableButtons();
            return programmableRemoteButtons;
        }

        /// <summary>
        /// A null argument is refused; otherwise the values are set into the existing remote
        /// buttons object.
        /// </summary>
        public override bool SetProgrammableRemoteButtons(ProgrammableButtons progButtons)
        {
            if (progButtons == null)
                return false;
            programmableRemoteButtons.Set(progButtons);
            return true;
        }
        /// <summary>
        /// Adds each of the five built-in profiles only when no profile of that name exists, so
        /// repeated calls return the same object and keep values changed through
        /// SetAcquisitionProfiles. Single Point also becomes the active profile when it is first
        /// created.
        /// </summary>
        public override ActionProfiles GetAcquisitionProfiles()
        {
            if (acProfiles == null)
                acProfiles = new ActionProfiles();

            //Single Point Profile
            if (!acProfiles.HasActionByName("Single Point"))
            {
                InstrumentAction ip = new InstrumentAction(InstrumentAction.AcType.SinglePt);
                ip.name = "Single Point";
                ActionParamDoubleWithRange measTimeSecParam = new ActionParamDoubleWithRange("MeasTime Sec", 1, 0.1, 60, InstrumentActionParameter.UnitType.time_sec);
                ActionParamInt sigmaParam = new ActionParamInt("Sigma", 2);
                ip.parameters.Add(measTimeSecParam);
                ip.parameters.Add(sigmaParam);
                acProfiles.acs.Add(ip);
                activeProfile = ip.name;
            }

            //Stable Point Profile
            if (!acProfiles.HasActionByName("Stable Points"))
            {
                InstrumentAction isp = new InstrumentAction(InstrumentAction.AcType.StablePt);
                isp.name = "Stable Points";
                ActionParamDoubleWithRange stableSpaceParam = new ActionParamDoubleWithRange("Stable Space", 0.1, 0.01, 1000, InstrumentActionParameter.UnitType.length);
                ActionParamDoubleWithRange stableTimeParam = new ActionParamDoubleWithRange("Stable Time", 1, 0.01, 100, InstrumentActionParameter.UnitType.time_sec);
                isp.parameters.Add(stableSpaceParam);
                isp.parameters.Add(stableTimeParam);
                acProfiles.acs.Add(isp);
            }
            //Continuous Distance Profile
            if (!acProfiles.HasActionByName("Continuous Distance"))
            {
                InstrumentAction ipcd = new InstrumentAction(InstrumentAction.AcType.SpatialScan);
                ipcd.name = "Continuous Distance";
                ActionParamDoubleWithRange incrementParam = new ActionParamDoubleWithRange("Increment", 5, 0.1, 200, InstrumentActionParameter.UnitType.length);
                // Measure checks Stable Start for SMR to decide whether a scan first waits for a
                // stable target; Continuous Time uses the same name.
                ActionParamBool bValOne = new ActionParamBool("Stable Start for SMR", true);
                ActionParamBool bValTwo = new ActionParamBool("Loop to Iterate for SMR", false);
                ActionParamBool bValThree = new ActionParamBool("Stable to Iterate for SMR", false);
                ipcd.parameters.Add(incrementParam);
                ipcd.parameters.Add(bValOne);
                ipcd.parameters.Add(bValTwo);
                ipcd.parameters.Add(bValThree);
                acProfiles.acs.Add(ipcd);
            }
            //Continuous Time Profile
            if(!acProfiles.HasActionByName("Continuous Time"))
            {
                InstrumentAction ipct = new InstrumentAction(InstrumentAction.AcType.TemporalScan);
                ipct.name = "Continuous Time";
                ActionParamDoubleWithRange pct = new ActionParamDoubleWithRange("Frequency", 300, 0.5, 350, InstrumentActionParameter.UnitType.frequency);
                ActionParamBool stableStartForSMRParam = new ActionParamBool("Stable Start for SMR", true);
                ipct.parameters.Add(pct);
                ipct.parameters.Add(stableStartForSMRParam);
                acProfiles.acs.Add(ipct);
            }

            //External Trigger
            if(!acProfiles.HasActionByName("External Trigger"))
            {
                InstrumentAction ipet = new InstrumentAction(InstrumentAction.AcType.ExternalTrigger);
                ipet.name = "External Trigger";
                ActionParamDoubleWithRange p_val = new ActionParamDoubleWithRange("Frequency", 300, 50.0, 350, InstrumentActionParameter.UnitType.frequency);
                ipet.parameters.Add(p_val);
                acProfiles.acs.Add(ipet);
            }

            return acProfiles;
        }
        /// <summary>
        /// Stops any running measurement first, then copies parameter values into existing profiles
        /// matched by profile and parameter name, skipping unknown profiles. Returns true only if
        /// at least one parameter was copied, so empty or unmatched input gives false.
        /// </summary>
        public override bool SetAcquisitionProfiles(ActionProfiles acquisitionProfiles)
        {
            StopMeasure("");

            if (acProfiles == null)
                acProfiles = new ActionProfiles();

            bool setOK = false;
            foreach (InstrumentAction profile in acquisitionProfiles.acs)
            {
                if (acProfiles.HasActionByName(profile.name))
                {
                    foreach (InstrumentActionParameter p in profile.parameters)
                    {
                        acProfiles.GetActionByName(profile.name).GetParameterByName(p.name).SetEqualTo(p);
                        setOK = true;
                    }
                }
            }

            return setOK;
        }
        public override string GetCurrentAcquisitionProfile()
        {
            return activeProfile;
        }
        /// <summary>
        /// While a stable-point run or point scan is flagged, this only clears both flags and
        /// returns true, leaving the profile unchanged; a second Measure uses this path to stop a
        /// stable-point run. Otherwise a known name becomes active and an unknown one returns
        /// false.
        /// </summary>
        public override bool SetCurrentAcquisitionProfile(string acProfileName)
        {
            if (isStablePtMeasuring || parent.wasPointScanning)
            {
                isStablePtMeasuring = false;
                parent.wasPointScanning = false;
                return true;
            }
            else if (acProfiles.HasActionByName(acProfileName))
            {
                activeProfile = acProfileName;
                return true;
            }

            return false;
        }

        public override bool InstrumentActionButtonPress(InstrumentAction profile, out InstrumentAction updatedProfile)
        {
            updatedProfile = null;
            return false;
        }
        public override bool Measure(string acquisitionName)
        {
            // Read before SetCurrentAcquisitionProfile clears the flag, so the stable-point branch
            // below can tell a first call from a second.
            bool wasStablePtMeasuring = isStablePtMeasuring;
            if (!SetCurrentAcquisitionProfile(acquisitionName))
                return false;

            // Looked up by the requested name even when the flag-clearing path above left
            // activeProfile unchanged.
            InstrumentAction acProf = acProfiles.GetActionByName(acquisitionName);
            if (acProf == null)
                return false;
            // Single Point needs laserReady; otherwise the HUD is cycled through completed and
            // ready and the request fails.
            if (acProf.ActionType == InstrumentAction.AcType.SinglePt && !APITrackerAddIn.laserReady)
            {
                parent.SendHUDStatusMsg(hudStatusType.completedController);
                parent.SendHUDStatusMsg(hudStatusType.ready);
                return false;
            }
            // Scans with Stable Start for SMR on return true at once and leave the start to the
            // parent's wait-for-stable routine; with the flag off or missing they fall through to
            // parent.Measure.
            if (acProf.ActionType == InstrumentAction.AcType.SpatialScan
                || acProf.ActionType == InstrumentAction.AcType.TemporalScan)
            {
                ActionParamBool valPrm = acProf.GetParameterByName("Stable Start for SMR") as ActionParamBool;
                if (valPrm != null)
                {
                    if (valPrm?.value == true)
                    {
                        parent.BeginWaitForStableAndRestartMeas();
                        return true;
                    }
                }
            }
            // Acts as a toggle: the first call sets the flag and starts waiting for stability, and
            // the next call clears it and aborts the parent's task. Both return true.
            if (acProf.ActionType == InstrumentAction.AcType.StablePt)
            {
                if (!wasStablePtMeasuring)
                {
                    isStablePtMeasuring = true;
                    // wait for the motion to stop, then restart the measurement
                    parent.BeginWaitForStableAndRestartMeas();
                }
                else
                {
                    isStablePtMeasuring = false;
                    parent.Abort();
                }
                return true;
            }

            // All remaining profiles measure directly and return the parent's result.
            isStablePtMeasuring = false;
            return parent.Measure(acProf);
        }
        /// <summary>
        /// Clears the stable-point flag, cancels any wait for minimum motion and stops measurement
        /// in the parent. The profile name is not read, which lets SetAcquisitionProfiles pass an
        /// empty string.
        /// </summary>
        public override bool StopMeasure(string acquisitionName)
        {
            // need to shutdown all state checking threads
            isStablePtMeasuring = false;
            parent.CancelWaitForMinMotion();
            parent.StopMeasurement(true);
            return true;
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
        /// <summary>
        /// Camera translated by -50 along z, with a default-constructed rotation.
        /// </summary>
        public override NTransform GetGraphicViewCameraTransform()
        {
            NTransform T = new NTransform();
            NVector xlate = new NVector(0, 0, -50);
            T.SetTranslation(xlate);
            NAngleVector r = new NAngleVector();
            T.SetRotation(r);

            return T;
        }

        public override void RegisterProbeEventHandler(ProbeHostEventHandlers handler)
        {
            _hostProbingEventHandlers = handler;
        }
        /// <summary>
        /// The forwarders below are called with parent events and do nothing until a host handler
        /// is registered.
        /// </summary>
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
