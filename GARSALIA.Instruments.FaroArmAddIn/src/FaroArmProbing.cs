/*
 * Presents the arm's contact probe to the host as a probe view. Host calls are turned into calls
 * on the FaroArmAddIn parent, and arm events go back through the registered host handlers. Tip
 * state (radius, name and target attributes) is cached in fields. GetCurrentTarget refreshes that
 * state from the parent at most about every 750 ms, SelectTarget switches between the stylus, the
 * iProbe and the scanning probe, and OnTipChange reports the result. Button and acquisition
 * profiles are built on the first Get call, and later Set calls copy into those instances, so the
 * Get methods must run first. SetParent must be called before target selection and measurement,
 * which use the parent without a null check.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.FaroArmAddIn
{
    class FaroArmProbing : ProbeAddInView
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("FaroArmProbing");
        /// <summary>
        /// Tip radius in millimetres; it stays 3.0 until a query succeeds, the same value
        /// GetCurrentTarget falls back to when no parent is set.
        /// </summary>
        private double curRad = 3.0;
        /// <summary>
        /// Cached tip name; only GetCurrentTarget writes it, so it stays empty, and
        /// GetLastSelectedSelectableTarget returns false, until a full query completes.
        /// </summary>
        private string curName = "";
        /// <summary>
        /// Null until RegisterProbeEventHandler runs; every On* forwarder below drops its event
        /// while it is null.
        /// </summary>
        private ProbeHostEventHandlers _hostProbingEventHandlers;
        private FaroArmAddIn parent = null;

        /// <summary>
        /// Arm button mapping created by GetInitialProgrammableButtons and searched by
        /// GetMeasureButton.
        /// </summary>
        public ProgrammableButtons programmableButtons = null;
        public ProgrammableButtons programmableRemoteButtons = null;

        //Methods specific to the FaroArm AddIn
        //---------------------------

        public void SetParent(FaroArmAddIn _parent)
        {
            parent = _parent;
        }
        //---------------------------

        //Base Abstract Instrument Methods
        //--------------------------------

        //--Qc Methods::
        public override string GetProbeName()
        {
            return "Probe";
        }
        //-------
        //Query Probe/Instrument tip radii and attributes
        private TargetAttributes curTargAtts;
        /// <summary>
        /// Time of the last full query; its default DateTime.MinValue makes the first
        /// GetCurrentTarget call always query the parent.
        /// </summary>
        private DateTime lastSetTargTime;
        public override double GetTipRad()
        {
            return curRad;
        }
        public override bool GetCurrentTarget(out double radiusMM, out string name, out bool isTargetSelectable, out TargetAttributes targAtt)
        {
            isTargetSelectable = true;

            // Within 750 ms of the last full query the cached values are returned unchanged; calls
            // at 0 ms and 400 ms share one parent query, and a call at 800 ms queries again.
            if (((TimeSpan)(DateTime.Now - lastSetTargTime)).TotalMilliseconds < 750.0)
            {
                radiusMM = curRad;
                name = curName;
                targAtt = curTargAtts;
                return true;
            }   // only query every 750 ms or so

            int curProbeNum = -1;
            bool measureWithoutCalibration = false;
            targAtt = new TargetAttributes();
            name = "Probe";
            // The parent returns a diameter, which is halved here, so a 6.0 mm diameter gives
            // radiusMM 3.0; without a parent the radius is 3.0 and the name stays "Probe".
            radiusMM = parent != null ? parent.GetCurrentProbeDiameterAndType(ref curProbeNum, ref name, ref measureWithoutCalibration) / 2.0 : 3.0;

            // A negative diameter means the query failed: the caller gets the negative radius, a
            // default type and false, and neither the cache nor the timestamp changes, so the next
            // call queries again.
            if (radiusMM < 0)
            {
                targAtt.targType = targetType.tt_probe_default;
                return false;
            }

            curRad = radiusMM;
            curName = name;

            // Probe number 2 is reported as the line-scanner target; any other number is reported
            // as the default probe.
            if (curProbeNum == 2)
                targAtt.targType = targetType.tt_linescanner_faroarmscanner;
            else
                targAtt.targType = targetType.tt_probe_default;

            curTargAtts = targAtt;

            // The timestamp is set only after all cached fields are updated, so the 750 ms
            // shortcut never returns a partly refreshed tip.
            lastSetTargTime = DateTime.Now;  // went through full query

            return true;
        }
        public override bool GetLastSelectedSelectableTarget(out double radiusMM, out string name, out TargetAttributes targAtt)
        {
            targAtt = curTargAtts;
            radiusMM = curRad;
            name = curName;
            // Reports success only once GetCurrentTarget has cached a name.
            return name.Length > 0;
        }

        /// <summary>
        /// Always offers a stylus target whose radial and planar offsets equal the cached tip
        /// radius, and adds an iProbe target with zero offsets only when the parent reports iProbe
        /// capability.
        /// </summary>
        public override SelectableTargets GetSelectableTargets()
        {
            SelectableTargets selTargs = new SelectableTargets();

            SelectableTarget ptrStylus = new SelectableTarget(targetType.tt_probe_default, false);
            ptrStylus.name = "Probe";
            ptrStylus.radialOffset = curRad;
            ptrStylus.planarOffset = curRad;
            selTargs.targets.Add(ptrStylus);

            if (parent.IsIProbeCapable())
            {
                SelectableTarget ptrIProb = new SelectableTarget(targetType.tt_probe_default, false);
                ptrIProb.name = "iProbe";
                ptrIProb.radialOffset = 0.0;
                ptrIProb.planarOffset = 0.0;
                selTargs.targets.Add(ptrIProb);
            }

            return selTargs;
        }

        public override bool SelectTarget(string name)
        {
            int curProbeNum = -1;
            bool measureWithoutCalibration = false;

            // Any name containing "iProbe" takes this branch; iProbe use is switched on only if it
            // is off, and a failed switch returns false before any state changes.
            if (name.Contains("iProbe"))
            {
                if (!parent.GetUseIProbes()) // if it's not already being used..
                    if (!parent.SetUseIProbes(true))
                        return false;

                int iProbeStat;
                if (!parent.GetIProbeStatus(out iProbeStat))
                    return false;
                // Only status values 1 and 4 keep the iProbe; any other value switches iProbe use
                // off again and renames the target "Probe", and the radius below is then read for
                // whatever probe the parent reports.
                switch (iProbeStat)
                {
                    case 1:
                    case 4:
                        break;
                    default:
                        parent.SetUseIProbes(false);  // don't use iProbe until it's fixed
                        // we don't know what probe there is...
                        name = "Probe";
                        break;
                }
                int dummy = 0;
                // The probe number is not needed here, so a throwaway variable receives it; a
                // negative diameter returns false without firing OnTipChange.
                curRad = parent.GetCurrentProbeDiameterAndType(ref dummy, ref name,
                    ref measureWithoutCalibration) / 2.0;
                if (curRad < 0)
                    return false;
            }
            else
            {
                // A non-iProbe target first switches iProbe use off, then lets the parent select a
                // probe and calibration, which also reports the probe number and whether measuring
                // without calibration is allowed.
                if (parent.GetUseIProbes())
                    parent.SetUseIProbes(false);

                double tipRadius = parent.SelectProbeAndCal(ref curProbeNum,
                    ref measureWithoutCalibration) / 2.0;
                if (tipRadius < 0.0)
                    return false;

                // When uncalibrated measuring is not allowed, a calibration warning goes to the
                // HUD; otherwise a plain information status is sent.
                if (!measureWithoutCalibration)
                    parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.information,
                       @"This probe should be calibrated before using it! Data will NOT be accurate.", false);
                else
                    parent.SendHUDStatusMsg(hudStatusType.information);

                curRad = tipRadius;

                // Probe 2 returns the result of switching the scanner on and skips the radius
                // re-read and OnTipChange below; a touch probe first makes sure the scanner is
                // off.
                if (curProbeNum == 2) // is the scanning probe..
                    return parent.SwitchScannerOn();
                else
                {
                    if (parent.scannerOn) // turn scanner off before returning TOUCH tip..
                        parent.SwitchScannerOff();
                }

                int dum = 0;
                // The radius is read again after selection and replaces the value from
                // SelectProbeAndCal, and name takes whatever the parent reports.
                curRad = parent.GetCurrentProbeDiameterAndType(ref dum, ref name,
                    ref measureWithoutCalibration) / 2.0;
                if (curRad < 0)
                    return false;
            }

            // Both branches end here and report the tip with the default probe type, unlike
            // GetCurrentTarget, which can report the line-scanner type.
            TargetAttributes targAtt = new TargetAttributes();
            targAtt.targType = targetType.tt_probe_default;
            OnTipChange(curRad, name, true, targAtt);

            return true;
        }

        //--------------------------------

        //Programmable Button and functions
        //---------------------------------
        // Getting Programmable Button functions. Return the AddIn's generally available Button Functions. The Addin's AvailableButtonNames can be the name of any of these Functions or some subset.
        public override bool CanAcceptMeasureStopMeasureCommands()
        {
            return true;
        }

        public override ProgrammableButtons GetInitialProgrammableButtons()
        {
            // A set named "Not Set" is thrown away and rebuilt with the defaults; any other
            // existing set is returned as it is.
            if (programmableButtons != null && programmableButtons.name == "Not Set")
                programmableButtons = null;

            if (programmableButtons == null ||
                programmableButtons?.name == "Not Set")
            {
                // Six entries: buttons 1 to 3, each with hitType 0 under its number and hitType 1
                // under the number plus "L".
                Dictionary<string, ProgrammableButton> initBut = new Dictionary<string, ProgrammableButton>
                {
                    { "1", new ProgrammableButton { buttonNum = 1, hitType = 0 } },
                    { "1L", new ProgrammableButton { buttonNum = 1, hitType = 1 } },
                    { "2", new ProgrammableButton { buttonNum = 2, hitType = 0 } },
                    { "2L", new ProgrammableButton { buttonNum = 2, hitType = 1 } },
                    { "3", new ProgrammableButton { buttonNum = 3, hitType = 0 } },
                    { "3L", new ProgrammableButton { buttonNum = 3, hitType = 1 } },
                };

                programmableButtons = new ProgrammableButtons("Arm Buttons", initBut);

                // add all of the Addin's available Function names
                programmableButtons.AddFunction("Next/Confirm");
                programmableButtons.AddFunction("Delete Last Pt");
                programmableButtons.AddFunction("Measure/Stop");

                // Only three of the six entries get functions: 1 is Next/Confirm, 1L is Delete
                // Last Pt and 2 is Measure/Stop, while 2L, 3 and 3L stay unassigned.
                programmableButtons.SetButtonFunction(initBut["1"], "Next/Confirm");
                programmableButtons.SetButtonFunction(initBut["1L"], "Delete Last Pt");
                programmableButtons.SetButtonFunction(initBut["2"], "Measure/Stop");
            }

            return programmableButtons;
        }

        public override bool SetProgrammableButtons(ProgrammableButtons progButtons)
        {
            if (progButtons == null)
                return false;
            // Copies into the existing set rather than replacing it, so
            // GetInitialProgrammableButtons must have created that set first; a null argument
            // returns false with no change.
            programmableButtons.Set(progButtons);
            return true;
        }

        public override bool ProgrammableButtonsAreActive()
        {
            return true;
        }

        public override ProgrammableButtons GetInitialProgrammableRemoteButtons()
        {
            // Remote buttons start as an empty set with no functions added.
            if (programmableRemoteButtons == null)
                programmableRemoteButtons = new ProgrammableButtons();
            return programmableRemoteButtons;
        }

        public override bool SetProgrammableRemoteButtons(ProgrammableButtons progButtons)
        {
            if (progButtons == null)
                return false;
            // As with the arm buttons, this copies into the instance that
            // GetInitialProgrammableRemoteButtons created.
            programmableRemoteButtons.Set(progButtons);
            return true;
        }

        // internal functions used in other methods, defined in AddIn
        public ProgrammableButton GetMeasureButton()
        {
            // An empty button is returned before any set exists; with the defaults, the
            // Measure/Stop lookup yields button 2 with hitType 0.
            if (programmableButtons == null)
                return new ProgrammableButton();
            return programmableButtons.GetButtonAssociatedWithFunctionName("Measure/Stop");
        }

        //---------------------------------

        //Acquisition specifications..
        //----------------------------

        // We the instrument capability, 
        // return the list of AcquisitionActions the instrument
        // can provide, with the given type being the AcquisitionAction type
        public override ActionProfiles GetAcquisitionProfiles()
        {
            // Because this instrument can do automatic surface sampling/scanning,
            //  here I instantiate an surface-sampling/scanning action to define the default parameters
            //  for the action of scanning..

            if (acProfiles == null)
                acProfiles = new ActionProfiles();
            // Spatial Scan is added only once, so repeated calls return the same profile set and
            // keep values the host set earlier.
            if (!acProfiles.HasActionByName("Spatial Scan"))
            {
                InstrumentAction scanAction = new InstrumentAction(InstrumentAction.AcType.SurfacePoints);
                scanAction.name = "Spatial Scan";
                // A single length parameter named Increment is created with the values 3, 0.1 and
                // 200.
                InstrumentActionParameter param = new ActionParamDoubleWithRange
                    ("Increment", 3, 0.1, 200, InstrumentActionParameter.UnitType.length);
                scanAction.parameters.Add(param);
                acProfiles.acs.Add(scanAction);
            }
            return acProfiles;
        }

        // Given the caller's team profile with (if the parameters are the same
        //   as the instrument's defined parameters) new values, set the instruments values.
        // Parameters checked for in the requirements profile that the instrument does not
        //   know about, will simply be ignored.

        public override bool SetAcquisitionProfiles(ActionProfiles acquisitionProfiles)
        {
            // If GetAcquisitionProfiles has not run yet, this new set is empty and no incoming
            // action can match.
            if (acProfiles == null)
                acProfiles = new ActionProfiles();
            // wasMat becomes true once any parameter is copied; actions with unknown names or with
            // no parameters leave it false, so a profile with only unknown actions returns false.
            bool wasMat = false;
            foreach (InstrumentAction act in acquisitionProfiles.acs)
            {
                if (acProfiles.HasActionByName(act.name))
                {
                    foreach (InstrumentActionParameter param in act.parameters)
                    {
                        // Each incoming parameter is looked up by name in the stored action of the
                        // same name, and SetEqualTo copies its value.
                        acProfiles.GetActionByName(act.name).GetParameterByName(param.name).SetEqualTo(param);
                        wasMat = true;
                    }
                }
            }
            return wasMat;
        }

        // return the current acquisition profile active
        public override string GetCurrentAcquisitionProfile()
        {
            // Always reports Single Point, and SetCurrentAcquisitionProfile accepts any name
            // without storing it.
            return "Single Point";
        }

        public override bool SetCurrentAcquisitionProfile(string acProfileName)
        {
            return true;
        }

        public override bool InstrumentActionButtonPress(InstrumentAction profile, out InstrumentAction updatedProfile)
        {
            updatedProfile = null;
            return false;
        }

        //Acquisition..
        //----------
        public override bool Measure(string acquisition)
        {
            // Point measurement is refused while the scanner is on.
            if (parent.scannerOn) // didn't we know this already
                return false;

            parent.probeMeasureCommandActive = true; // notifies getendstop..
            // Succeeds when the parent reports no end-stop hit; the flag stays set until
            // StopMeasure or OnMeasurement clears it.
            return !parent.GetEndStopHit();  // will flush any previously stored point
        }

        public override bool StopMeasure(string acquisition)
        {
            if (parent.scannerOn)
                return false;

            parent.probeMeasureCommandActive = false;  // stops getendstop..
            parent.SendHUDStatusMsg(hudStatusType.measureStopped);
            return true;
        }

        //-----

        //----

        //All Queries..
        //-------------
        public override bool QueryPosition(out InstrumentAction pos)
        {
            pos = null;
            return false;
        }

        //-----

        //Handling Graphical View information and transformation
        //-------------------------------------------------------------
        public override bool HasGraphicViewCameraTransform()
        {
            return true;
        }

        // Return the graphical transform for the camera..
        public override NTransform GetGraphicViewCameraTransform()
        {
            NTransform ret = new NTransform();

            // The probe view camera sits 50 units back on the z axis with the default rotation;
            // the scanner view uses 18.
            NVector tr = new NVector(0.0, 0.0, -50.0);
            ret.SetTranslation(tr);

            NAngleVector ro = new NAngleVector();
            ret.SetRotation(ro);

            return ret;
        }


        //Methods specific for Event Handling
        //-----------------------
        public override void RegisterProbeEventHandler(ProbeHostEventHandlers handler)
        {
            _hostProbingEventHandlers = handler;
        }

        // Methods we will call below
        public void OnTipChange(double radiusMM, string name, bool isTargetSelectable, TargetAttributes targAtt)
        {
            // Tip changes are neither logged nor forwarded until a host handler is registered.
            if (_hostProbingEventHandlers == null) return;
            logger.Debug("tip name: " + name + "type: " + targAtt.targType.ToString());
            _hostProbingEventHandlers.OnTipChange(radiusMM, name, isTargetSelectable, targAtt);
        }

        public void OnMeasurement(Measurement meas)
        {
            // The measure flag is cleared before the handler check, so a delivered measurement
            // ends the Measure command even when no host is registered.
            parent.probeMeasureCommandActive = false;
            if (_hostProbingEventHandlers == null) return;
            _hostProbingEventHandlers.OnMeasurement(meas);
        }

        //---------------------
        public void OnButtonEvent(ProgrammableButton button)
        {
            if (_hostProbingEventHandlers == null) return;
            _hostProbingEventHandlers.OnButtonEvent(button);
        }
        //---------------------
        public void OnPointScanStarted()
        {
            if (_hostProbingEventHandlers == null) return;
            _hostProbingEventHandlers.OnPointScanStarted();
        }

        public void OnPointScanStopped()
        {
            if (_hostProbingEventHandlers == null) return;
            _hostProbingEventHandlers.OnPointScanStopped();
        }

        //---------------------
        public void OnProbingStarted()
        {
            // Probing start and stop map to the host's OnPointProbingStarted and
            // OnPointProbingStopped handlers.
            if (_hostProbingEventHandlers == null) return;
            _hostProbingEventHandlers.OnPointProbingStarted();
        }

        public void OnProbingStopped()
        {
            if (_hostProbingEventHandlers == null) return;
            _hostProbingEventHandlers.OnPointProbingStopped();
        }

    }
}
