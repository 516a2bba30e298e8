/*
 * Adapts the Romer arm add-in to the host's probing interface, reading probe name, diameter and
 * type from the parent add-in set through SetParent. The host pulls probe, target, button and
 * acquisition-profile settings through the overrides and pushes changes back through the Set
 * methods. Measure and StopMeasure toggle the parent's probeMeasureCommandActive flag, and
 * OnMeasurement clears it again. The On* methods relay arm events to the host handler stored by
 * RegisterProbeEventHandler and do nothing until one is registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Core;
using GARSALIA.Instruments;

namespace GARSALIA.Instruments.HexagonRomerAbsoluteAddIn
{
    class HexagonRDSProbing : ProbeAddInView
    {
        private static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("HexagonRDSProbing");
        /// <summary>
        /// Host callbacks, null until RegisterProbeEventHandler runs; each event method checks it
        /// before forwarding.
        /// </summary>
        ProbeHostEventHandlers _hostProbingEventHandlers = null;
        private HexagonRomerAbsoluteAddIn parent = null;

    /// <summary>
    /// Local arm button layout, built lazily by GetInitialProgrammableButtons and updated in place
    /// by SetProgrammableButtons.
    /// </summary>
    public ProgrammableButtons programmableButtons;
        public ProgrammableButtons programmableRemoteButtons;

        public void SetParent(HexagonRomerAbsoluteAddIn _parent) { parent = _parent; }

        public override string GetProbeName()
        {
            // A failing parent lookup is logged at debug level and the placeholder "None Set" is
            // returned instead of throwing.
            string probeName = "None Set";
            try
            {
                probeName = parent.GetProbeName();
            }
            catch (Exception ex)
            {
                logger.Debug(ex.Message);
            }
            return probeName;
        }

        public override double GetTipRad()
        {
            // Converts the parent's diameter to a radius, so a 6 mm diameter gives 3.
            return parent.GetProbeDiameter() / 2;
        }

        public override bool GetCurrentTarget(out double radiusMM, out string name, out bool isTargetSelectable, out TargetAttributes targAtt)
        {
            // When parent is null the whole null-conditional expression is null and the radius
            // falls back to 6; otherwise it is half the reported diameter.
            radiusMM = parent?.GetProbeDiameter() / 2 ?? 6;
            name = parent?.GetProbeName() ?? "None Set";
            isTargetSelectable = false;
            targAtt = new TargetAttributes();
            // A name containing "RS" or an SG1, SG2 or SG3 probe type selects the line-scanner
            // target; SVP and all other types use the default probe target.
            if (name.Contains("RS") || parent.currentProbeType==Romer.RDS_API.cRDS_API.eProbeType.SG1|| parent.currentProbeType == Romer.RDS_API.cRDS_API.eProbeType.SG2 || parent.currentProbeType == Romer.RDS_API.cRDS_API.eProbeType.SG3)
                targAtt.targType = targetType.tt_lineScanner_hexarmscanner;
            else if(parent.currentProbeType == Romer.RDS_API.cRDS_API.eProbeType.SVP)
                targAtt.targType = targetType.tt_probe_default;
            else
                targAtt.targType = targetType.tt_probe_default;
            return true;
        }

        /// <summary>
        /// No selectable targets exist, so this reports none and leaves the outputs empty.
        /// </summary>
        public override bool GetLastSelectedSelectableTarget(out double radiusMM, out string name, out TargetAttributes targAtt)
        {
            radiusMM = 0;
            name = null;
            targAtt = null;
            return false;
        }

        public override SelectableTargets GetSelectableTargets()
        {
            return new SelectableTargets();
        }

        public override Boolean SelectTarget(string name)
        {
            return false;
        }

        public override Boolean CanAcceptMeasureStopMeasureCommands()
        {
            return true;
        }

        public override ProgrammableButtons GetInitialProgrammableButtons()
        {
            // A button set named "Not Set" is discarded so it is replaced by the default layout
            // below.
            if (programmableButtons != null && programmableButtons.name == "Not Set") programmableButtons = null;
            if ((programmableButtons == null) || (programmableButtons?.name == "Not Set"))
            {
                // Six entries: a short click and a long hold for each of buttons 1 to 3.
                Dictionary<string, ProgrammableButton> buttonDictionary = new Dictionary<string, ProgrammableButton>() {
                    { "1",new ProgrammableButton(){buttonNum = 1, hitType = (int)GARSALIA.Instruments.ProgrammableButton.eButtonHitType.shortClick } },
                    { "1L",new ProgrammableButton(){buttonNum = 1, hitType = (int)GARSALIA.Instruments.ProgrammableButton.eButtonHitType.longHold } },
                    { "2",new ProgrammableButton(){buttonNum = 2, hitType = (int)GARSALIA.Instruments.ProgrammableButton.eButtonHitType.shortClick } },
                    { "2L",new ProgrammableButton(){buttonNum = 2, hitType = (int)GARSALIA.Instruments.ProgrammableButton.eButtonHitType.longHold } },
                    { "3",new ProgrammableButton(){buttonNum = 3, hitType = (int)GARSALIA.Instruments.ProgrammableButton.eButtonHitType.shortClick } },
                    { "3L",new ProgrammableButton(){buttonNum = 3, hitType = (int)GARSALIA.Instruments.ProgrammableButton.eButtonHitType.longHold } },
                };
                // Four functions are registered and four buttons mapped; "2L" and "3L" get no
                // function here.
                programmableButtons = new ProgrammableButtons("Arm Buttons", buttonDictionary);
                programmableButtons.AddFunction("Measure/Stop");
                programmableButtons.AddFunction("Delete Last Pt");
                programmableButtons.AddFunction("Next/Confirm");
                programmableButtons.AddFunction("Delete Last Feature");
                // With these defaults, a short click on button 2 is Measure/Stop, button 1 deletes
                // the last point, button 3 is Next/Confirm, and holding button 1 deletes the last
                // feature.
                programmableButtons.SetButtonFunction(buttonDictionary["1"], "Delete Last Pt");
                programmableButtons.SetButtonFunction(buttonDictionary["2"], "Measure/Stop");
                programmableButtons.SetButtonFunction(buttonDictionary["3"], "Next/Confirm");
                programmableButtons.SetButtonFunction(buttonDictionary["1L"], "Delete Last Feature");
            }
            return programmableButtons;
        }

        public override bool SetProgrammableButtons(ProgrammableButtons progButtons)
        {
            if (progButtons == null) return false;
            // Copies into the existing layout, so GetInitialProgrammableButtons must have built it
            // first.
            programmableButtons.Set(progButtons);
            return true;
        }

        public override bool ProgrammableButtonsAreActive()
        {
            return true;
        }

        public override ProgrammableButtons GetInitialProgrammableRemoteButtons()
        {
            // Remote buttons start as an empty set with no default mapping.
            if (programmableRemoteButtons == null)
            {
                programmableRemoteButtons = new ProgrammableButtons();
            }
            return programmableRemoteButtons;
        }

        public override bool SetProgrammableRemoteButtons(ProgrammableButtons progButtons)
        {
            if (progButtons == null) return false;
            programmableRemoteButtons.Set(progButtons);
            return true;
        }

        /// <summary>
        /// Returns the ProgrammableButton that is associated with the Measure/Stop function on the ScanArm.
        /// </summary>
        /// <returns></returns>
        public ProgrammableButton GetMeasureButton()
        {
            if (programmableButtons == null)
            {
                // Without a layout an empty button is returned rather than null.
                return new ProgrammableButton();
            }
            // With the default layout this is the short click of button 2.
            return programmableButtons.GetButtonAssociatedWithFunctionName("Measure/Stop");
        }

        public override ActionProfiles GetAcquisitionProfiles()
        {
            // acProfiles is created on first use and then kept, so later calls see the same
            // profiles.
            if (acProfiles == null)
            {
                acProfiles = new ActionProfiles();
            }
            // The name check adds "Spatial Scan" once, so repeated calls do not duplicate it.
            if (!acProfiles.HasActionByName("Spatial Scan"))
            {
                InstrumentAction ac = new InstrumentAction(InstrumentAction.AcType.AutoScan);
                ac.name = "Spatial Scan";
                // The increment is a length parameter built with the numbers 3, 0.1 and 200.
                ActionParamDoubleWithRange incrementParam = new ActionParamDoubleWithRange("Increment", 3, 0.1, 200, InstrumentActionParameter.UnitType.length);
                ac.parameters.Add(incrementParam);
                acProfiles.acs.Add(ac);
            }
            return acProfiles;
        }

        public override bool SetAcquisitionProfiles(ActionProfiles acquisitionProfiles)
        {
            if (acProfiles == null)
            {
                acProfiles = new ActionProfiles();
            }
            bool retVal = false;
            // Only actions already known by name are updated; unknown incoming actions are
            // ignored.
            foreach (InstrumentAction ac in acquisitionProfiles.acs)
            {
                if (acProfiles.HasActionByName(ac.name))
                {
                    foreach (InstrumentActionParameter param in ac.parameters)
                    {
                        // Each incoming parameter is matched by name within the stored action and
                        // copied onto it.
                        acProfiles.GetActionByName(ac.name).GetParameterByName(param.name).SetEqualTo(param);
                        retVal = true;
                    }
                }
            }
            // True once any parameter was copied; an input whose actions are all unknown, or have
            // no parameters, returns false.
            return retVal;
        }

        public override string GetCurrentAcquisitionProfile()
        {
            // The profile is fixed, and SetCurrentAcquisitionProfile accepts any name without
            // changing it.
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

        public override bool Measure(string acquisition)
        {
            // Point measuring is refused while the parent's scanner is on.
            if (parent.scannerOn) return false;
            // The command flag is set before the encoder limit check, which then decides the
            // result.
            parent.probeMeasureCommandActive = true;

            if (parent.IsEncoderOverLimit()) return false;

            return true;
        }

        public override bool StopMeasure(string acquisition)
        {
            if (parent.scannerOn) return false;
            // Clears the command flag and reports the stop on the HUD, unless the scanner is on.
            parent.probeMeasureCommandActive = false;
            parent.SendHUDStatusMsg(hudStatusType.measureStopped);
            return true;
        }

        public override bool QueryPosition(out InstrumentAction pos)
        {
            pos = null;
            return false;
        }

        public override Boolean HasGraphicViewCameraTransform()
        {
            return true;
        }

        public override NTransform GetGraphicViewCameraTransform()
        {
            NTransform tra = new NTransform();
            // The camera sits 50 units back along negative Z with a default-constructed rotation.
            NVector trans = new NVector(0.0, 0.0, -50.0);
            tra.SetTranslation(trans);
            NAngleVector rot = new NAngleVector();
            tra.SetRotation(rot);
            return tra;
        }

        

        public override void RegisterProbeEventHandler(ProbeHostEventHandlers handler)
        {
            // Replaces any earlier handler; only the last registered one receives events.
            _hostProbingEventHandlers = handler;
        }

        #region Event Firing

        public void OnTipChange(double radiusMM, string name, Boolean isTargetSelectable, TargetAttributes targAtt)
        {
            if (_hostProbingEventHandlers == null) return;
            // Logs the tip name and target type before forwarding.
            logger.Debug("tip name: " + name + "type: "+ targAtt.targType.ToString());
            _hostProbingEventHandlers.OnTipChange(radiusMM, name, isTargetSelectable, targAtt);
        }

        public void OnMeasurement(Measurement meas)
        {
            // The flag is cleared before the handler check, so it resets even when no host is
            // registered.
            parent.probeMeasureCommandActive = false;
            if (_hostProbingEventHandlers == null)
                return;
            _hostProbingEventHandlers.OnMeasurement(meas);
        }




        
	public void OnButtonEvent(ProgrammableButton button)
	{
		if (_hostProbingEventHandlers != null) _hostProbingEventHandlers.OnButtonEvent(button);
	}

        public void OnPointScanStarted()
        {
            if (_hostProbingEventHandlers != null) _hostProbingEventHandlers.OnPointScanStarted();
        }

        public void OnPointScanStopped()
        {
            if (_hostProbingEventHandlers != null) _hostProbingEventHandlers.OnPointScanStopped();
        }

        public void OnProbingStarted()
        {
            if (_hostProbingEventHandlers != null) _hostProbingEventHandlers.OnPointProbingStarted();
        }

        public void OnProbingStopped()
        {
            if (_hostProbingEventHandlers != null)_hostProbingEventHandlers.OnPointProbingStopped();
        }

        #endregion
    }
}
