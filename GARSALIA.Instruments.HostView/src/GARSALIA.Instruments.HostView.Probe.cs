using System;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.HostView
{
    #region Probing - From Host to Probe Interface

    /// <summary>
    /// The protected fields give subclasses a place to cache the approach settings and the
    /// acquisition profiles between calls.
    /// </summary>
    public abstract class ProbeHostView : GARSALIA.Instruments.AddInFramework.IGarsaliaMinorHostView
    {
        protected NVector approachPoint;
        /// <summary>
        /// A length of 0.0 means no minimum approach distance has been set.
        /// </summary>
        protected double minimumApproachVectorLength = 0.0;
        protected NUnitVector approachVector = null;
        protected ActionProfiles acProfiles = null;

        /// <summary>
        /// Check if facade is alive by pinging the ViewAddIn
        /// </summary>
        public abstract bool Alive { get; }

        public abstract void InitializeAddInToHostCommunication(Action<GARSALIA.Instruments.AddInFramework.HostViewNoticeToApp> msgPush);

        /// <summary>
        /// Tip radius values passed through this interface are in millimetres, as the radiusMM
        /// parameter names show.
        /// </summary>
        public abstract string GetProbeName();

        public abstract double GetTipRad();

        /// <summary>
        /// isTargetSelectable tells whether this target can be changed through SelectTarget by
        /// name.
        /// </summary>
        public abstract bool GetCurrentTarget(out double radius, out string name, out bool isTargetSelectable,
                                                out TargetAttributes targAtt);

        public abstract bool GetLastSelectedSelectableTarget(out double radiusMM, out string name,
                                                                out TargetAttributes targAtt);

        public abstract SelectableTargets GetSelectableTargets();

        /// <summary>
        /// Use only names taken from GetSelectableTargets.
        /// </summary>
        public abstract bool SelectTarget(string name);

        // The IoT interface starts the measure and stop commands when it receives the button down and up
        // sense.  These commands should be rejected.
        public abstract bool CanAcceptMeasureStopMeasureCommands();

        // Look for the default set of probe side buttons:
        public abstract ProgrammableButtons GetInitialProgrammableButtons();

        /// <summary>
        /// Call ProgrammableButtonsAreActive to learn whether the button layout that was set is
        /// actually in effect.
        /// </summary>
        public abstract bool SetProgrammableButtons(ProgrammableButtons progButtons);

        public abstract bool ProgrammableButtonsAreActive();

        // Look for the default set of remote side buttons:
        public abstract ProgrammableButtons GetInitialProgrammableRemoteButtons();

        public abstract bool SetProgrammableRemoteButtons(ProgrammableButtons progButtons);

        /// <summary>
        /// The active profile must be one of the profile names held by this probe; see
        /// SetCurrentAcquisitionProfile.
        /// </summary>
        public abstract ActionProfiles GetAcquisitionProfiles();

        // returns false when the profile passed in has an invalid name.
        public abstract bool SetAcquisitionProfiles(ActionProfiles acquisitionProfiles);

        public abstract string GetCurrentAcquisitionProfile();

        // returns false if the name is not contained in this probe's list of profiles.
        public abstract bool SetCurrentAcquisitionProfile(string acProfileName);

        // Query the probing interface to determine if it would like to push any information
        // back to the established profile.  At this time, the desired profile is what has been
        // previously established using one of the following two calls, SetCurrentAcquisitionProfile or
        // SetAcquisitionProfiles.
        // The IoT interface should stop the existing Probe interface and pass in the updated profile
        // during its start measure.  The Probe interface should not change profiles during a measurement cycle.
        // Returns true when an updated profile is available.  
        // The incoming InstrumentAction may be altered,
        //     false = the profile information is not required, this does not imply that the incoming InstrumentAction is referenced.
        //     true = the incoming InstrumentAction is not referenced and only the outgoing InstrumentAction
        //            is valid
        public abstract bool InstrumentActionButtonPress(InstrumentAction profile,
                                                out InstrumentAction updatedProfile);

        /// <summary>
        /// Measure and StopMeasure take the same acquisition name and are called as a pair; check
        /// CanAcceptMeasureStopMeasureCommands first.
        /// </summary>
        public abstract bool Measure(string acquisition);

        public abstract bool StopMeasure(string acquisition);

        public abstract bool HasGraphicViewCameraTransform();

        /// <summary>
        /// Only valid when HasGraphicViewCameraTransform returns true.
        /// </summary>
        public abstract NTransform GetGraphicViewCameraTransform();

        public abstract void RegisterProbeEventHandler(ProbeHostEventHandlers handler);

    }

    /// <summary>
    /// Event handling from Probe to Host
    /// </summary>
    public abstract class ProbeHostEventHandlers
    {
        /// <summary>
        /// Raised when a probe side button or remote button is pressed, using the layout that was
        /// last set.
        /// </summary>
        public abstract void OnButtonEvent(ProgrammableButton button);

        public abstract void OnMeasurement(Measurement data);

        /// <summary>
        /// Uses the same values that GetCurrentTarget returns, so the host can update its copy
        /// without asking again.
        /// </summary>
        public abstract void OnTipChange(double radiusMM, string name, bool isTargetSelectable, TargetAttributes targAtt);

        /// <summary>
        /// Implement to sync NRP GUI changes to host GUI
        /// </summary>
        public abstract void OnMeasureProfileChange(string name);

        // The following four events were generated to support visual camera frame alignment.
        // The intent is to support the communication between the visual display stream available
        // with the probe and the NRP where we want to be able to support overlays of the more
        // accurate probe measurements where probe scanning and probing is active.
        public abstract void OnPointScanStarted();
        /// <summary>
        /// Each Started event is matched by a Stopped event; the host uses these pairs to line up
        /// overlays with the video stream.
        /// </summary>
        public abstract void OnPointScanStopped();
        public abstract void OnPointProbingStarted();
        public abstract void OnPointProbingStopped();
    }

    #endregion // Probing
}
