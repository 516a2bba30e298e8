/*
 * Presents an add-in's probe view to the host as the IProbe contract. Members forward to the view
 * for the probe name, tip radius, targets, programmable buttons, acquisition profiles, measure and
 * stop commands, and the graphic-view camera transform. Every member except Alive is wrapped in a
 * try/catch that logs at debug level and rethrows a flattened Exception carrying only the message
 * and one stack trace. Host event handlers arrive as contracts and are wrapped in
 * HostProbeEventHandlersContractToViewAddInAdapter before registration; that wrapper is where
 * probe start and stop events are filtered.
 */
using System;
using System.AddIn.Pipeline;
using GARSALIA.Core;
using GARSALIA.Instruments.Contract;
using GARSALIA.Logging;
using GARSALIA.Instruments.AddInView;

namespace GARSALIA.Instruments.AddInSideAdapter
{
    /// <summary>
    /// Instances are also created directly by
    /// InstrumentConnectViewToContractAdapter.GetProbingInterface, which passes null through
    /// instead of building one when there is no probe view.
    /// </summary>
    [AddInAdapter]
    public class ProbeViewToContractAdapter : ContractBase, IProbe
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(ProbeViewToContractAdapter));
        private readonly ProbeAddInView _view;

        protected NVector approachPoint;
        protected double minimumApproachVectorLength;
        protected NUnitVector approachVector;
        protected ActionProfiles acProfiles;

        /// <summary>
        /// Answered by the view without exception wrapping, so a failure here reaches the host
        /// unflattened.
        /// </summary>
        public bool Alive { get { return _view.Alive; } }

        public ProbeViewToContractAdapter(
            ProbeAddInView view
            )
        {
            // _view is never reassigned, and every member dereferences it, so a null view fails on
            // the first call rather than here.
            _view = view;
        }

        public string GetProbeName()
        {
            try
            {
                // Each member below follows this shape: forward, log under a ProbeView-prefixed
                // name on failure, then rethrow the flattened form so the host sees the message
                // and a trace instead of the original exception type.
                return _view.GetProbeName();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.GetProbeName", e);
                throw SerializableException(e);
            }
        }

        public double GetTipRad()
        {
            try
            {
                // The radius comes back as the view reports it; no unit conversion or range check
                // happens in this adapter.
                return _view.GetTipRad();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.GetTipRad", e);
                throw SerializableException(e);
            }
        }

        public bool GetCurrentTarget(out double radiusMM, out string name, out bool isTargetSelectable, out TargetAttributes targAtt)
        {
            try
            {
                // All four out values come straight from the view. When the view throws, the host
                // gets only the rethrown exception.
                return _view.GetCurrentTarget(out radiusMM, out name, out isTargetSelectable, out targAtt);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.GetCurrentTarget", e);
                throw SerializableException(e);
            }
        }

        public bool GetLastSelectedSelectableTarget(out double radiusMM, out string name, out TargetAttributes targAtt)
        {
            try
            {
                // Same pass-through as GetCurrentTarget, without the selectable flag.
                return _view.GetLastSelectedSelectableTarget(out radiusMM, out name, out targAtt);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.GetLastSelectedSelectableTarget", e);
                throw SerializableException(e);
            }
        }

        public SelectableTargets GetSelectableTargets()
        {
            try
            {
                return _view.GetSelectableTargets();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.GetSelectableTargets", e);
                throw SerializableException(e);
            }
        }

        public bool SelectTarget(string name)
        {
            try
            {
                // The target name goes to the view unchanged, and success or failure is reported
                // by the view's boolean result.
                return _view.SelectTarget(name);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.SelectTarget", e);
                throw SerializableException(e);
            }
        }

        public bool CanAcceptMeasureStopMeasureCommands()
        {
            try
            {
                // Reports whether the view accepts Measure and StopMeasure commands. This adapter
                // does not consult it before forwarding those calls.
                return _view.CanAcceptMeasureStopMeasureCommands();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.CanAcceptMeasureStopMeasureCommands", e);
                throw SerializableException(e);
            }
        }

        public ProgrammableButtons GetInitialProgrammableButtons()
        {
            try
            {
                // Two sets of buttons are handled separately: the ones here and the remote ones
                // below each have their own get and set pair on the view.
                return _view.GetInitialProgrammableButtons();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.GetInitialProgrammableButtons", e);
                throw SerializableException(e);
            }
        }

        public bool SetProgrammableButtons(ProgrammableButtons progButtons)
        {
            try
            {
                // The buttons object is handed to the view as received from the host; the adapter
                // keeps no copy.
                return _view.SetProgrammableButtons(progButtons);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.SetProgrammableButtons", e);
                throw SerializableException(e);
            }
        }

        public bool ProgrammableButtonsAreActive()
        {
            try
            {
                return _view.ProgrammableButtonsAreActive();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.ProgrammableButtonsAreActive", e);
                throw SerializableException(e);
            }
        }

        public ProgrammableButtons GetInitialProgrammableRemoteButtons()
        {
            try
            {
                return _view.GetInitialProgrammableRemoteButtons();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.GetInitialProgrammableRemoteButtons", e);
                throw SerializableException(e);
            }
        }

        public bool SetProgrammableRemoteButtons(ProgrammableButtons progButtons)
        {
            try
            {
                return _view.SetProgrammableRemoteButtons(progButtons);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.SetProgrammableRemoteButtons", e);
                throw SerializableException(e);
            }
        }

        public ActionProfiles GetAcquisitionProfiles()
        {
            try
            {
                // Acquisition profiles and the current profile name are read and set only through
                // the view; the adapter keeps no profile state of its own.
                return _view.GetAcquisitionProfiles();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.GetAcquisitionProfiles", e);
                throw SerializableException(e);
            }
        }

        public bool SetAcquisitionProfiles(ActionProfiles acquisitionProfiles)
        {
            try
            {
                return _view.SetAcquisitionProfiles(acquisitionProfiles);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.SetAcquisitionProfiles", e);
                throw SerializableException(e);
            }
        }

        public string GetCurrentAcquisitionProfile()
        {
            try
            {
                return _view.GetCurrentAcquisitionProfile();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.GetCurrentAcquisitionProfile", e);
                throw SerializableException(e);
            }
        }

        public bool SetCurrentAcquisitionProfile(string acProfileName)
        {
            try
            {
                return _view.SetCurrentAcquisitionProfile(acProfileName);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.SetCurrentAcquisitionProfile", e);
                throw SerializableException(e);
            }
        }

        public bool InstrumentActionButtonPress(InstrumentAction profile, out InstrumentAction updatedProfile)
        {
            try
            {
                // The debug message names this call ProfileButtonPress, so that is the text to
                // search for in the logs. updatedProfile is assigned only on a normal return from
                // the view.
                return _view.InstrumentActionButtonPress(profile, out updatedProfile);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.ProfileButtonPress", e);
                throw SerializableException(e);
            }
        }

        public bool Measure(string acquisition)
        {
            try
            {
                // The acquisition string is passed unchanged; choosing or validating it is left to
                // the view. StopMeasure below is an independent forward, and no measuring state is
                // kept here.
                return _view.Measure(acquisition);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.Measure", e);
                throw SerializableException(e);
            }
        }

        public bool StopMeasure(string acquisition)
        {
            try
            {
                return _view.StopMeasure(acquisition);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.StopMeasure", e);
                throw SerializableException(e);
            }
        }

        public bool HasGraphicViewCameraTransform()
        {
            try
            {
                // HasGraphicViewCameraTransform and GetGraphicViewCameraTransform are forwarded
                // independently; the getter is not gated on the check.
                return _view.HasGraphicViewCameraTransform();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.HasGraphicViewCameraTransform", e);
                throw SerializableException(e);
            }
        }

        public NTransform GetGraphicViewCameraTransform()
        {
            try
            {
                return _view.GetGraphicViewCameraTransform();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.GetGraphicViewCameraTransform", e);
                throw SerializableException(e);
            }
        }

        public void RegisterProbeEventHandler(IProbeEventHandler handlerHostObj)
        {
            try
            {
                // Each registration builds a new wrapper with its own start flags, so start and
                // stop filtering is not shared between registrations.
                _view.RegisterProbeEventHandler(new HostProbeEventHandlersContractToViewAddInAdapter(handlerHostObj));
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ProbeView.RegisterProbeEventHandler", e);
                throw SerializableException(e);
            }
        }

        // Even MafIsolation instruments are using exceptions to communicate with host.
        // Unfortunately, these exceptions are not serializable. They are wrapped up and a null object is returned to the calling process (APPSPACE)
        // Until a fully serializable MafExceptionType is designed, cobbling together an exception object based on the inner msg and StackTrace of the caught exception
        Exception SerializableException(Exception e)
        {
            // Example: an exception with message "Tip lost" and no inner exception becomes "Tip
            // lost " followed by its own trace. With an inner exception that has a trace, that
            // inner trace is used instead.
            return new Exception(e.Message + " " + (e.InnerException?.StackTrace ?? e.StackTrace));
        }

    } // ProbeViewToContractAdapter
}
