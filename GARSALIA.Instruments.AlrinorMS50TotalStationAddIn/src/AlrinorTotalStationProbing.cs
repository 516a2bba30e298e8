using GeoComClient.GeoComTypes;
using GARSALIA.Core;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInView;
using System;
using System.Collections.Generic;

namespace GARSALIA.Instruments.AlrinorMS50TotalStationAddIn
{

    /// <summary>
    /// Probe side of the Alrinor plug-in. It handles target selection, acquisition profiles, running
    /// and stopping measurements, and forwarding events to the host handlers.
    /// </summary>
    internal class AlrinorTotalStationProbing : ProbeAddInView
    {
        SelectableTargets stationSelectableTargets = null;
        ProbeHostEventHandlers _hostProbingEventHandlers;
        private AlrinorMS50TotalStationAddIn parent; // need access to the Device for probing settings update, station azimuth shifts, etc. 
        public ProgrammableButtons programmableButtons; // NB: This gets defined in constructor and then passed around storing any changes. DO NOT REDEFINE anywhere else. Otherwise, pass a cloned reference and let us handle setting it.
        public ProgrammableButtons programmableRemoteButtons; //ditto

        private string activeProfile;
        // Spatial Track settings
        private double _stableSpacing; // Dist in meters a 'alrinorPt' has to move before we can consider it moving (and basic tolerance of it being stable)
        /// <summary>
        /// In seconds.
        /// </summary>
        private double _stableTiming; // Time in seconds a given alrinor point has to be different from all previous points in order for us to call it stable. (Positional precision is Alrinor Stable tol).

        // For Software Lock Tracking
        procWaitStatus eTrackWaiting = procWaitStatus.pw_donesuccess;

        public AlrinorTotalStationProbing()
        {
            programmableButtons = new ProgrammableButtons();
            // parent stays null until SetParent is called, and almost every member dereferences
            // it.
            parent = null;
        }
        ~AlrinorTotalStationProbing()
        {

        }
        public void SetParent(AlrinorMS50TotalStationAddIn _parent)
        {
            parent = _parent;
        }

        /// <summary>
        /// Blocks the calling thread for about ms milliseconds. The timer fires on a thread-pool
        /// thread and sets the event that WaitOne is waiting on. System.Timers.Timer repeats by
        /// default, so Elapsed may fire more than once before Dispose; a second Set on the event
        /// does no harm.
        /// </summary>
        private void InsertDelay(int ms)
        {
            var waiter = new System.Threading.AutoResetEvent(false);

            var timer = new System.Timers.Timer(ms);
            timer.Elapsed += (object sender, System.Timers.ElapsedEventArgs args) =>
            {
                waiter.Set();
            };
            timer.Start();
            waiter.WaitOne(); // Will be Set from the System timer elapse
            timer.Dispose();

        }


        public override string GetProbeName()
        {
            return GetSelectableTargets().GetLastSelectedName();
        }

        #region  Probe parameters

        public override double GetTipRad()
        {
            SelectableTarget selTarget = GetSelectableTargets().GetSelected();
            if (selTarget != null)
                return selTarget.planarOffset;
            return 0.0;
        }

        public override bool GetCurrentTarget(out double radiusMM, out string name, out bool isTargetSelectable, out TargetAttributes targAtt)
        {
            SelectableTarget selTarget = GetSelectableTargets().GetSelected();
            if (selTarget == null)
            {
                radiusMM = 0.0;
                name = null;
                isTargetSelectable = false;
                targAtt = null;
                return false;
            }
            radiusMM = selTarget.planarOffset;
            name = selTarget.name;
            isTargetSelectable = true;
            // Only targType is copied into the new attributes object; other target attributes are
            // not carried over.
            targAtt = new TargetAttributes
            {
                // Clone this target's properties
                targType = selTarget.targAtt.targType,
            };
            return true;
        }

        public override bool GetLastSelectedSelectableTarget(out double radiusMM, out string name, out TargetAttributes targAtt)
        {
            bool targetSelectable = true;
            targAtt = null;


            return GetCurrentTarget(out radiusMM, out name, out targetSelectable, out targAtt);
        }

        /// <summary>
        /// Could be prisms or in case of the Multistation - reflective targets fixed on a prism pole.
        /// </summary>
        /// <returns></returns>
        public override SelectableTargets GetSelectableTargets()
        {
            // The list is built once, from the first call, and then cached. The default selection
            // is the last entry when the device has reflectorless support and the first entry
            // otherwise. An empty list leaves nothing selected, so GetTipRad returns 0 and
            // GetCurrentTarget returns false.
            if (stationSelectableTargets == null)
            {
                parent.Device.GetSelectableTargets(out stationSelectableTargets);
                int numTargets = stationSelectableTargets.targets.Count;
                if (numTargets > 0)
                {
                    if (parent.Device.HasReflectorless())
                    {
                        stationSelectableTargets.targets[numTargets - 1].lastSelected = true;
                        string _name = stationSelectableTargets.targets[numTargets - 1].name;
                    }
                    else
                    {
                        stationSelectableTargets.targets[0].lastSelected = true;
                        string _name = stationSelectableTargets.targets[0].name;
                    }
                }
            }
            return stationSelectableTargets;
        }

        public override bool SelectTarget(string name)
        {
            // When Globals.InUnitTest is set, this returns false even for a valid name. The local
            // selection still changes, but the device is not told and the host is not notified.
            if (GetSelectableTargets().SetSelected(name) && !Globals.InUnitTest)
            {
                SelectableTarget selTarget = stationSelectableTargets.GetSelected();
                if (!Globals.InUnitTest)
                    parent.Device.SelectTarget(name);
                OnTipChange(selTarget.planarOffset, selTarget.name, true, selTarget.targAtt); // notify our parent
                return true;
            }
            return false;
        }

        #endregion

        #region Measure options

        public override bool CanAcceptMeasureStopMeasureCommands()
        {
            return true;
        }

        /// <summary>
        /// Get initial (default) programmable probing button mappings that our device is shipped with (i.e. What gets listed in the UI)
        /// </summary>
        /// <returns></returns>
        public override ProgrammableButtons GetInitialProgrammableButtons()
        {

            return programmableButtons;
        }

        /// <summary>
        /// what probe button name is mapped to what action?
        /// Each device is responsible for initializing it's lbuttons array with default values - 
        /// remapping using these mappings from the UI involves sending the 
        /// Updated button list that the HostUI gets in response to a GetInitialProgrammableButtons()
        /// call.
        /// </summary>
        /// <param name="progButtons"></param> // must match idx of initial programmables
        /// <returns></returns>
        public override bool SetProgrammableButtons(ProgrammableButtons progButtons)
        {
            if (progButtons == null)
                return false;
            programmableButtons.Set(progButtons);

            return true;
        }

        public override bool ProgrammableButtonsAreActive()
        {
            return false;
        }

        /// <summary>
        /// Get initial (default) programmable probing button mappings that our device is shipped with (i.e. What gets listed in the UI)
        /// </summary>
        /// <returns></returns>
        public override ProgrammableButtons GetInitialProgrammableRemoteButtons()
        {
            if (programmableRemoteButtons == null)
                programmableRemoteButtons = new ProgrammableButtons();
            return programmableRemoteButtons;
        }

        /// <summary>
        /// what probe button name is mapped to what action?
        /// Each device is responsible for initializing it's lbuttons array with default values - 
        /// remapping using these mappings from the UI involves sending the 
        /// Updated button list that the HostUI gets in response to a GetInitialProgrammableButtons()
        /// call.
        /// </summary>
        /// <param name="progButtons"></param> // must match idx of initial programmables
        /// <returns></returns>
        public override bool SetProgrammableRemoteButtons(ProgrammableButtons progButtons)
        {
            if (progButtons == null)
                return false;
            programmableRemoteButtons.Set(progButtons);
            return true;
        }




        /// <summary>
        /// Each profile is added only if no profile of that name exists yet, so repeated calls are
        /// idempotent and keep any values set earlier. activeProfile is set only when Single Point
        /// is first added, so it stays null if that profile already existed.
        /// </summary>
        public override ActionProfiles GetAcquisitionProfiles()
        {

            if (acProfiles == null)
            {
                acProfiles = new ActionProfiles();
            }
            if (!acProfiles.HasActionByName("Single Point"))
            {
                InstrumentAction.AcType type = InstrumentAction.AcType.SinglePt;
                InstrumentAction profile = new InstrumentAction(type);
                profile.name = "Single Point";
                ActionParamStringList accuracyParam = new ActionParamStringList("Accuracy", "Standard");
                accuracyParam.AddMode("Fast", false);
                accuracyParam.AddMode("Standard", true);
                accuracyParam.AddMode("Precise", false);
                accuracyParam.SelectParam("Standard");
                ActionParamBool twoFaceParam = new ActionParamBool("Two Face", false);
                ActionParamBool atrParam = new ActionParamBool("ATR", true);
                profile.parameters.Add(accuracyParam);
                profile.parameters.Add(twoFaceParam);
                profile.parameters.Add(atrParam);
                acProfiles.acs.Add(profile);
                activeProfile = profile.name;
            }
            if (!acProfiles.HasActionByName("SpatialTracking"))
            {
                InstrumentAction.AcType type = InstrumentAction.AcType.SpatialScan;
                InstrumentAction profile = new InstrumentAction(type);
                profile.name = "SpatialTracking";
                ActionParamStringList trackingParam = new ActionParamStringList("Tracking", "Measure");
                trackingParam.AddMode("Measure", true);
                trackingParam.AddMode("SendUpdates", false);
                profile.parameters.Add(trackingParam);
                // The arguments are name, default, minimum, maximum. Here that is 0.005 m, within
                // the range 0.0001 to 0.025 m.
                ActionParamDoubleWithRange separationParam = new ActionParamDoubleWithRange("Separation", 0.005, 0.0001, 0.025, InstrumentActionParameter.UnitType.length);
                ActionParamInt pointsPerPacketParam = new ActionParamInt("Points Per Packet", 10);
                profile.parameters.Add(separationParam);
                profile.parameters.Add(pointsPerPacketParam);
                acProfiles.acs.Add(profile);
            }
            if (!acProfiles.HasActionByName("Stable Points"))
            {
                InstrumentAction.AcType type = InstrumentAction.AcType.StablePt;
                InstrumentAction profile = new InstrumentAction(type) { name = "Stable Points" };
                ActionParamDoubleWithRange stableSpaceParam = new ActionParamDoubleWithRange("Stable Space", 0.005, 0.001, 1.0, InstrumentActionParameter.UnitType.length);
                ActionParamDoubleWithRange stableTimeParam = new ActionParamDoubleWithRange("Stable Time", 1.0, 0.01, 100, InstrumentActionParameter.UnitType.time_sec);
                profile.parameters.Add(stableSpaceParam);
                profile.parameters.Add(stableTimeParam);
                acProfiles.acs.Add(profile);

            }
            // AutoScan is offered only on Nova series devices. The region parameters are appended
            // after DefineScanRegion, and only when a Alrinor scanning interface exists.
            if (parent.Device.IsNovaSeries() && !acProfiles.HasActionByName("AutoScan"))
            {
                InstrumentAction.AcType type = InstrumentAction.AcType.ScanWindow;
                InstrumentAction profile = new InstrumentAction(type)
                {
                    name = "AutoScan"
                };
                ActionParamStringList memoryTypeParam = new ActionParamStringList("MemoryType", "SDCard");
                memoryTypeParam.AddMode("Internal", false);
                memoryTypeParam.AddMode("SDCard", true);
                profile.parameters.Add(memoryTypeParam);
                ActionParamStringList frequencyParam = new ActionParamStringList("Frequency", "Full");
                frequencyParam.AddMode("Full", true);
                frequencyParam.AddMode("Middle", false);
                frequencyParam.AddMode("Low", false);
                frequencyParam.AddMode("Adaptive", false);
                profile.parameters.Add(frequencyParam);
                ActionParamDoubleWithRange hzResolutionParam = new ActionParamDoubleWithRange("HzResolution", 0.0127, 0.00254, 0.5, InstrumentActionParameter.UnitType.length);
                profile.parameters.Add(hzResolutionParam);
                ActionParamDoubleWithRange vResolutionParam = new ActionParamDoubleWithRange("VResolution", 0.0127, 0.00254, 0.5, InstrumentActionParameter.UnitType.length);
                profile.parameters.Add(vResolutionParam);
                ActionParamDoubleWithRange minDistanceParam = new ActionParamDoubleWithRange("MinDistance", 0, 0, 500, InstrumentActionParameter.UnitType.length);
                profile.parameters.Add(minDistanceParam);
                ActionParamDoubleWithRange maxDistanceParam = new ActionParamDoubleWithRange("MaxDistance", 0, 0, 500, InstrumentActionParameter.UnitType.length);
                profile.parameters.Add(maxDistanceParam);

                if (parent.GetScanningInterface() is AlrinorTotalStationScanning scanInterface)
                {
                    ActionParamString defineScanRegionParam = new ActionParamString(string.Empty, false)
                    {
                        name = "DefineScanRegion"
                    };
                    profile.parameters.Add(defineScanRegionParam);
                    // Now add the ability to define a scanning region
                    scanInterface.DefineScanRegion(out var defRegion);
                    profile.parameters.AddRange(defRegion.parameters);

                }
                acProfiles.acs.Add(profile);
            }
            return acProfiles;
        }

        /// <summary>
        /// Set any default acquisition profiles.
        /// <para>This is used generally AFTER initialization and getting Profiles to set any user-configured host settings.</para>
        /// </summary>
        /// <param name="acquisitionProfiles">the acquisitionProfiles the host uses. May have a combination of provided/user settings that the device should initialize with</param>
        /// <returns></returns>
        public override bool SetAcquisitionProfiles(ActionProfiles acquisitionProfiles)
        {
            if (acProfiles == null)
            {
                acProfiles = new ActionProfiles();
            }
            bool success = false; // Not all device implementations may have non-trivial Acquisition profile defaults.
            // Parameters are copied by name into the existing profiles, so only profiles already
            // created by GetAcquisitionProfiles are updated. A scan region profile hands over to
            // the scanning interface and returns at once, so any profiles after it in the list are
            // not processed.
            foreach (InstrumentAction profile in acquisitionProfiles.acs)
            {
                if (acProfiles.HasActionByName(profile.name))
                {
                    // cloned property. Set any parameters
                    foreach (InstrumentActionParameter param in profile.parameters)
                    {
                        acProfiles.GetActionByName(profile.name).GetParameterByName(param.name).SetEqualTo(param);
                        success = true;
                    }
                }
                // Special case: We have a child property that has a scanningDefinition for region definition and scanning.
                //
                if (profile.ActionType == InstrumentAction.AcType.ScanWindow)
                {
                    return (parent.GetScanningInterface() as AlrinorTotalStationScanning).ProcessScanRegion(profile);
                }
            }
            return success;
        }

        /// <summary>
        /// Get the current acquisition profile being served.
        /// <para>If none are available, this should be called to get the default profile name.</para>
        /// </summary>
        /// <returns></returns>
        public override string GetCurrentAcquisitionProfile()
        {
            return activeProfile; // ret default if nothing set.
        }

        /// <summary>
        /// Set the current acquisition profile name. This is used when deserializing.
        /// </summary>
        /// <param name="acProfile"></param>
        /// <returns></returns>
        public override bool SetCurrentAcquisitionProfile(string acProfileName)
        {
            // Check if we have this acquisitionProfile.
            if (acProfiles.HasActionByName(acProfileName))
            {
                activeProfile = acProfileName;
                return true;
            }
            return false;
        }



        /// <summary>
        /// The host wants to froze the target or perhaps take a measurement.
        /// I.e. this should result in the actual measurement being taken if in 'Measure' mode.
        /// The device should fill out the requested profile.lbuttons.name and optionally, the profile timestamp.
        /// Probing events to follow
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="updatedProfile"> can just return profile if no desired modifications were made.</param>
        /// <returns></returns>
        public override bool InstrumentActionButtonPress(InstrumentAction profile,
          out InstrumentAction updatedProfile)
        {
            // Edits are made on the copy that is returned as updatedProfile.
            updatedProfile = profile.MakeCopy();

            // NB: This only allows for one button press per event!!!

            foreach (InstrumentActionParameter param in updatedProfile.parameters)
            {
                // Strange way to mimic 'dynamic cast'
                if (param is ActionParamButton buttonParam && buttonParam.bIsPressed)
                {
                    if (QueryPosition(out InstrumentAction posParameters))
                    {
                        if ((updatedProfile.ActionType == InstrumentAction.AcType.ScanWindow) || (updatedProfile.ActionType == InstrumentAction.AcType.SearchWindow))
                        {
                            // The left button stores the current angles in HzLeft/VUpper and the
                            // right button stores them in HzRight/VLower. Together they give the
                            // two corners of the region.
                            if (buttonParam.name == "ReadAndSetLeft")
                            {
                                ActionParamDoubleWithRange profileParam = updatedProfile.GetParameterByName("HzLeft") as ActionParamDoubleWithRange;
                                ActionParamDoubleWithRange posParam = posParameters.GetParameterByName("Hz") as ActionParamDoubleWithRange;
                                profileParam.value = posParam.value;
                                profileParam = updatedProfile.GetParameterByName("VUpper") as ActionParamDoubleWithRange;
                                posParam = posParameters.GetParameterByName("V") as ActionParamDoubleWithRange;
                                profileParam.value = posParam.value;
                            }
                            else if (buttonParam.name == "ReadAndSetRight")
                            {
                                ActionParamDoubleWithRange profileParam = updatedProfile.GetParameterByName("HzRight") as ActionParamDoubleWithRange;
                                ActionParamDoubleWithRange posParam = posParameters.GetParameterByName("Hz") as ActionParamDoubleWithRange;
                                profileParam.value = posParam.value;
                                profileParam = updatedProfile.GetParameterByName("VLower") as ActionParamDoubleWithRange;
                                posParam = posParameters.GetParameterByName("V") as ActionParamDoubleWithRange;
                                profileParam.value = posParam.value;
                            }
                            else if (buttonParam.name == "ReadDistance")
                            {
                                ActionParamDoubleWithRange profileParam = updatedProfile.GetParameterByName("Distance") as ActionParamDoubleWithRange;
                                if (parent.Device.GetValues(false))
                                {
                                    parent.Device.GetCurrentDistanceInInches(out profileParam.value);
                                    // convert to meters
                                    profileParam.value = profileParam.value.Convert(UnitOfLength.UnitType.Inch, UnitOfLength.UnitType.Meter);
                                }

                            }
                        }
                    }
                    buttonParam.bIsPressed = false;
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Set the named acquisition in motion.
        /// <para>DoTargetSearch has been called on the device if DoTarget was set to true in a profile.</para>
        /// </summary>
        /// <param name="acquisitionName"></param> Check Profiles for any required parameter sources set from the UI
        /// <returns></returns>
        public override bool Measure(string acquisitionName)
        {

            InstrumentAction profile = acProfiles.GetActionByName(acquisitionName);
            if (profile.ActionType == InstrumentAction.AcType.SinglePt)
            {
                ActionParamStringList listParam = profile.GetParameterByName("Accuracy") as ActionParamStringList;
                ActionParamString selectedParam = listParam?.GetSelected();
                if (selectedParam != null)
                {
                    if (selectedParam.value == "Fast")
                        parent.Device.SetDefaultUserMeasPrg(BAP_USER_MEASPRG.BAP_SINGLE_REF_FAST);
                    else if (selectedParam.value == "Standard")
                        parent.Device.SetDefaultUserMeasPrg(BAP_USER_MEASPRG.BAP_SINGLE_REF_STANDARD);
                    else if (selectedParam.value == "Precise")
                        parent.Device.SetDefaultUserMeasPrg(BAP_USER_MEASPRG.BAP_SINGLE_REF_PRECISE);
                }
                bool doFrontBack = false;
                ActionParamBool twoFaceParam = profile.GetParameterByName("Two Face") as ActionParamBool;
                if (twoFaceParam != null)
                {
                    doFrontBack = twoFaceParam.value;
                    parent.Device.SetFrontBackMeasure(doFrontBack);
                }
                ActionParamBool atrParam = profile.GetParameterByName("ATR") as ActionParamBool;
                if (atrParam != null)
                {
                    bool value = atrParam.value;
                    // ATR is changed only when reflectorless is not active; in reflectorless mode
                    // the ATR flag is ignored.
                    if (!parent.Device.IsReflectorlessActive())
                        parent.Device.SetAtrState(value);
                }
                int numMeasurements = 1;
                bool reverseFaceResult = false;
                bool success;
                // Without Two Face, reverseFaceResult stays false and there is one pass. With Two
                // Face, each successful measurement reverses the face and counts up: after the
                // first pass numMeasurements is 2 and the loop repeats, after the second it is 3
                // and the loop ends. That gives at most two measurements.
                do // Need to measure multiple times if doFrontBack (but abort target lock here.)
                {
                    reverseFaceResult = false;
                    success = parent.GetDrivingInterface().DoTargetSearch(null);
                    if (success)
                    {
                        OnProbingStarted();
                        parent.SendHUDStatusMsg(hudStatusType.measuring);
                        success = parent.Device.RequestMeasurement();
                        if (success && doFrontBack)
                        {
                            reverseFaceResult = parent.Device.ReverseFace();
                            numMeasurements++;
                        }
                    }

                } while ((reverseFaceResult) && (numMeasurements <= 2));


                // Probing is reported as stopped here only on failure. On success the stop arrives
                // through OnMeasurement.
                if (!success)
                {
                    OnProbingStopped();
                    parent.SendHUDStatusMsg(hudStatusType.measureStopped);
                }
                return success;
            }
            else if (profile.ActionType == InstrumentAction.AcType.SpatialScan)
            {
                ActionParamStringList listParam = profile.GetParameterByName("Tracking") as ActionParamStringList;
                // thinking ahead: if TrackOnly, then also need a callback to send exactly how many points... not needed for now.
                ActionParamString selectedParam = listParam?.GetSelected();
                if (selectedParam != null)
                {
                    // Any string that does not match keeps mode 0. The default Tracking list
                    // offers only Measure (2) and SendUpdates (1).
                    int trackingMode = 0;
                    if (selectedParam.value == "TrackOnly")
                        trackingMode = 0;
                    else if (selectedParam.value == "SendUpdates")
                        trackingMode = 1;
                    else if (selectedParam.value == "Measure")
                        trackingMode = 2;

                    parent.SendHUDStatusMsg(hudStatusType.measuring);
                    bool success = parent.Device.SetAutoTrackingMode(true, trackingMode);
                    ActionParamDoubleWithRange separationParam = profile.GetParameterByName("Separation") as ActionParamDoubleWithRange;
                    ActionParamInt pointsPerPacketParam = profile.GetParameterByName("Points Per Packet") as ActionParamInt;
                    // This is called whether or not SetAutoTrackingMode succeeded. Points per
                    // packet and separation in meters are passed in that order.
                    parent.Device.PrepareTracking(pointsPerPacketParam.value, separationParam.value);
                    if (success)
                    {
                        OnProbingStarted();
                        OnPointScanStarted();
                        // Launch a thread that will spin while requesting packets from parent.Device
                        RunTrackingAcquisition();
                        // This polls the state that RunTrackingAcquisition and StopMeasure change.
                        // It only leaves kWaiting through kNotRequired, kFailed or
                        // kAbortedRequired.
                        while (eTrackWaiting == procWaitStatus.pw_waiting)
                        {
                            InsertDelay(100);
                        }
                        OnProbingStopped();
                        OnPointScanStopped();

                    }
                    parent.SendHUDStatusMsg(hudStatusType.ready);
                    parent.SendHUDStatusMsg(hudStatusType.measureStopped);
                    return success;

                }
                return false;
            }
            else if (profile.ActionType == InstrumentAction.AcType.StablePt)
            {
                // Start up hardware tracking and wait for stable points within parameters
                ActionParamDoubleWithRange stableSpaceParam = profile.GetParameterByName("Stable Space") as ActionParamDoubleWithRange;
                _stableSpacing = stableSpaceParam.value;
                ActionParamDoubleWithRange stableTimeParam = profile.GetParameterByName("Stable Time") as ActionParamDoubleWithRange;
                _stableTiming = stableTimeParam.value;
                parent.Device.SetStablePointParams(_stableSpacing, _stableTiming);

                bool success = false;
                // Stable points need a reflector lock, so in reflectorless mode the request is
                // refused and false is returned.
                if (parent.Device.IsReflectorlessActive())
                {
                    parent.SendHUDStatusMsg(hudStatusType.measureStopped);
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Reflectorless Stable Points not supported.");
                }
                else
                {
                    parent.SendHUDStatusMsg(hudStatusType.measuring);

                    success = parent.Device.SetAutoTrackingMode(true, 3); //3 == Alrinor_TMC_Stable_Point
                    if (success)
                    {
                        OnProbingStarted();
                        // Launch a thread that will spin while requesting packets from parent.Device
                        RunTrackingAcquisition();
                        while (eTrackWaiting == procWaitStatus.pw_waiting)
                        {
                            InsertDelay(100);
                        }
                        OnProbingStopped();

                    }
                    parent.SendHUDStatusMsg(hudStatusType.ready);
                    parent.SendHUDStatusMsg(hudStatusType.measureStopped);
                }
                return success;
            }
            else if (profile.ActionType == InstrumentAction.AcType.ScanWindow)
            {
                SCN_MEMORY_TYPE scanMemType = SCN_MEMORY_TYPE.SCN_SDCARD;
                ActionParamStringList listParam = profile.GetParameterByName("MemoryType") as ActionParamStringList;
                ActionParamString selectedParam = listParam?.GetSelected();
                if (selectedParam != null)
                {
                    if (selectedParam.value == "Internal")
                        scanMemType = SCN_MEMORY_TYPE.SCN_INTMEMORY;
                    if (selectedParam.value == "SDCard")
                        scanMemType = SCN_MEMORY_TYPE.SCN_SDCARD;
                }
                SCN_SCAN_RATE_TYPE scanFreq = SCN_SCAN_RATE_TYPE.SCANRATE_1_000_800;
                listParam = profile.GetParameterByName("Frequency") as ActionParamStringList;
                selectedParam = listParam?.GetSelected();
                if (selectedParam != null)
                {
                    if (selectedParam.value == "Full")
                        scanFreq = SCN_SCAN_RATE_TYPE.SCANRATE_1_000_800;
                    if (selectedParam.value == "Middle")
                        scanFreq = SCN_SCAN_RATE_TYPE.SCANRATE_1_400;
                    if (selectedParam.value == "Low")
                        scanFreq = SCN_SCAN_RATE_TYPE.SCANRATE_1_200;
                    if (selectedParam.value == "Adaptive")
                        scanFreq = SCN_SCAN_RATE_TYPE.SCANRATE_ADAPTIVE;
                }
                double Hstep;
                double Vstep;
                double MinHz;
                double MaxHz;

                ActionParamDoubleWithRange hzResolutionParam = profile.GetParameterByName("HzResolution") as ActionParamDoubleWithRange;
                Hstep = hzResolutionParam.value;
                ActionParamDoubleWithRange vResolutionParam = profile.GetParameterByName("VResolution") as ActionParamDoubleWithRange;
                Vstep = vResolutionParam.value;

                ActionParamDoubleWithRange minDistanceParam = profile.GetParameterByName("MinDistance") as ActionParamDoubleWithRange;
                ActionParamDoubleWithRange maxDistanceParam = profile.GetParameterByName("MaxDistance") as ActionParamDoubleWithRange;
                // These locals hold the MinDistance and MaxDistance values in meters, despite the
                // Hz names. They are passed on as the distance limits of the scan.
                MinHz = minDistanceParam.value;
                MaxHz = maxDistanceParam.value;

                var scanInterface = parent.GetScanningInterface() as AlrinorTotalStationScanning;
                scanInterface?.SetScanOptions(scanMemType, scanFreq, Hstep, Vstep, MinHz, MaxHz);

                // Determine region to scan and command scan
                // We need to call back for this - and perhaps opening a UI is the best way - to allow the user to set the corners precisely.
                parent.SendHUDStatusMsg(hudStatusType.measuring);

                OnPointScanStarted();

                bool success = scanInterface?.BeginScan() == true;
                // Give the scan some time to execute and return
                if (success != true)
                    InsertDelay(2000);

                OnPointScanStopped();

                parent.SendHUDStatusMsg(hudStatusType.ready);
                parent.SendHUDStatusMsg(hudStatusType.measureStopped);
                return success;
            }
            return false;
        }

        /// <summary>
        /// Stop measurement of the requested acquisition.
        /// <para>If acquisition is null, or otherwise unsupported, ignore.</para>
        /// </summary>
        /// <param name="acquisition"></param>
        /// <returns></returns>
        public override bool StopMeasure(string acquisition)
        {
            parent.SendHUDStatusMsg(hudStatusType.ready);
            // This only raises the abort flag. The spin loop and Measure's wait loop notice it on
            // their next check.
            if (acquisition == "SpatialTracking")
            {
                eTrackWaiting = procWaitStatus.pw_doneabort;
            }
            if (acquisition == "AutoScan")
            {
                var scanInterface = parent.GetScanningInterface() as AlrinorTotalStationScanning;
                scanInterface?.EndScan();
            }
            // A full device abort is always sent, whatever the acquisition name, including null or
            // unknown names.
            return parent.Device.PerformFullAbort(); // Abort anything measurement like in current state.

        }



        public override bool QueryPosition(out InstrumentAction pos)
        {
            bool success = false;
            pos = null;
            // GetValues(true) must succeed before angles are read. On failure pos stays null and
            // false is returned.
            if (parent.Device.GetValues(true))
            {
                parent.Device.GetCurrentValuesInDegrees(out double Hz, out double V);
                pos = new InstrumentAction(InstrumentAction.AcType.CurrentPosition);

                // The angles are in degrees, with a declared range of 0 to 90.
                pos.parameters.Add(new ActionParamDoubleWithRange("Hz", Hz, 0, 90, InstrumentActionParameter.UnitType.angle));
                pos.parameters.Add(new ActionParamDoubleWithRange("V", V, 0, 90, InstrumentActionParameter.UnitType.angle));
                success = true;
            }

            return success;
        }

        #endregion

        #region Graphic views

        public override bool HasGraphicViewCameraTransform()
        {
            return true;
        }
        public override NTransform GetGraphicViewCameraTransform()
        {
            // The camera is placed 50 units back along −Z and rotated 90 degrees about the first
            // axis.
            NTransform T = new NTransform();
            NVector v = new NVector(0.0, 0.0, -50.0);
            T.SetTranslation(v);
            NAngleVector rot = new NAngleVector(90.0, 0.0, 0.0);
            T.SetRotation(rot);
            return T;
        }

        #endregion
        #region Notifications

        public override void RegisterProbeEventHandler(ProbeHostEventHandlers handler)
        {
            _hostProbingEventHandlers = handler;
        }



        public void OnTipChange(double radiusMM, string name, bool isTargetSelectable, TargetAttributes targ_Att)
        {
            _hostProbingEventHandlers.OnTipChange(radiusMM, name, isTargetSelectable, targ_Att);
        }

        public void OnMeasureProfileChange(string name)
        {
            if (_hostProbingEventHandlers != null)
            {
                _hostProbingEventHandlers.OnMeasureProfleChange(name);

            }

        }

        public void OnPointScanStarted()
        {
            if (_hostProbingEventHandlers != null)
            {
                _hostProbingEventHandlers.OnPointScanStarted();
            }

        }

        public void OnPointScanStopped()
        {
            if (_hostProbingEventHandlers != null)
            {
                _hostProbingEventHandlers.OnPointScanStopped();
            }

        }

        public void OnProbingStarted()
        {
            if (_hostProbingEventHandlers != null)
            {
                _hostProbingEventHandlers.OnPointProbingStarted();
            }

        }

        public void OnProbingStopped()
        {
            if (_hostProbingEventHandlers != null)
            {
                _hostProbingEventHandlers.OnPointProbingStopped();
            }

        }

        /// <summary>
        /// Return a measurement form the device - filled with spatial coordinates in WCS if available for user.
        /// Value items will be applied onto the Profiles in the Host if possible.
        /// </summary>
        /// <param name="meas"></param>
        /// <param name="bUpdateOnly"></param>
        public void OnMeasurement(Measurement meas, bool bUpdateOnly)
        {
            if (_hostProbingEventHandlers != null)
            {
                // If we're receiving this in our parent, it's likely a unit test.
                // Otherwise, shouldn't really be making a call into the delegate while waiting.
                if (bUpdateOnly) // send to led display
                    parent.SendUpdate(meas); // With no voice
                else   // Provide user with numbers in UI and voice confirmation of point
                    _hostProbingEventHandlers.OnMeasurement(meas);

                // Inside a tracking acquisition, Measure sends the stop and status messages after
                // the wait loop ends. Outside one, for example a single point, this measurement
                // marks the end of probing. That is why the Measure success path sends no stop
                // itself.
                if (eTrackWaiting != procWaitStatus.pw_waiting) // not inside a tracking acquisition
                {
                    OnProbingStopped();
                    parent.SendHUDStatusMsg(hudStatusType.ready);
                    parent.SendHUDStatusMsg(hudStatusType.measureStopped);
                }
            }
        }

        /// <summary>
        /// Passed to the device so the HUD shows measuring just before a stable point is sent.
        /// </summary>
        private void _WillSendStablePointCallback()
        {
            parent.SendHUDStatusMsg(hudStatusType.measuring);
        }

        /// <summary>
        /// Unlike other cases where we have one measurement in a measure call, in case of auto-tracking,
        /// we will continuously spin checking for stable points until finished.
        /// </summary>
        private async void RunTrackingAcquisition()
        {
            // This is set before the first await, so it runs synchronously inside the caller.
            // Measure's polling loop therefore sees kWaiting as soon as this method returns. If
            // this line were moved into the lambda, that loop could read the old state and finish
            // at once.
            eTrackWaiting = procWaitStatus.pw_waiting;
            // don't waist the main UI thread in processing this.
            Action spinMeasurements = () =>
            {
                var VStatus = hudStatusType.measuring;
                try
                {
                    bool reflectorlessMode = parent.Device.IsReflectorlessActive();
                    // Reflectorless always runs despite eTrackWaiting state - need abort
                    while (((reflectorlessMode) || parent.Device.IsLockActive()) && (eTrackWaiting == procWaitStatus.pw_waiting))
                    {
                        // Start a stable point here - it'll execute in background on other call.
                        if (parent.Device.RequestSimpleMeasure())
                        {
                            // Stable-point mode sends a measurement only when the device decides
                            // the point is stable. The HUD message is sent only when the
                            // searching/seeking state changes, so the host is not flooded each
                            // pass.
                            if (parent.Device.IsTrackingWithStablePoint())
                            {
                                parent.Device.CheckAndSendStableMeasurement(_WillSendStablePointCallback);
                                var VNext = parent.Device.AwaitingStablePointMove ? hudStatusType.waitingForMove : hudStatusType.waitingForStable;
                                if (VNext != VStatus)
                                {
                                    VStatus = VNext;
                                    parent.SendHUDStatusMsg(VNext);
                                }
                            }
                            else
                            {
                                //Set to true: allows device to utilize cached measurements/prepared points without validation at Host-end (will be done in Rover!)
                                parent.Device.SendCurrentMeasurement(false);
                            }
                        }
                        else
                        {
                            // For software locking only - most of the time waiting for a packet to be received
                            // (from which we then fire off responses here)
                            InsertDelay(100);
                        }

                    }

                    // If the state is still kWaiting here, the loop ended because the lock was
                    // lost rather than because of StopMeasure. The device is aborted and the state
                    // is reset, which releases the wait loop in Measure. After a StopMeasure abort
                    // the state stays kAbortedRequired.
                    if (eTrackWaiting == procWaitStatus.pw_waiting) // We've been aborted (unforced)
                    {
                        parent.Device.PerformFullAbort(); // Stops software lock (aka spatial tracking)
                        eTrackWaiting = procWaitStatus.pw_donesuccess;
                    }

                    parent.SendHUDStatusMsg(hudStatusType.ready);
                }
                catch (Exception)
                {
                    parent.SendHUDStatusMsg(hudStatusType.error);
                    eTrackWaiting = procWaitStatus.pw_donefail;
                }
            };
            // The spin runs on the thread pool. The method returns to Measure at this await, and
            // Measure then polls eTrackWaiting every 100 ms until the spin changes it.
            await System.Threading.Tasks.Task.Run(spinMeasurements);

        }


        #endregion


    }//Inst

} // namespace
