/*
 * Probing contract: the add-in describes its probe tip and selectable targets, its local and
 * remote programmable buttons, and its acquisition profiles, and it starts or stops a measurement
 * by acquisition name. Results reach the host through the IProbeEventHandler given to
 * RegisterProbeEventHandler. These cover button presses, measurements, tip and profile changes,
 * and the start and stop of point scanning and point probing.
 */
using System.AddIn.Contract;
using GARSALIA.Core;

namespace GARSALIA.Instruments.Contract
{
    public interface IProbe : IContract
    {
        bool Alive { get; }
        string GetProbeName();
        double GetTipRad();
        /// <summary>
        /// The radius, name, selectability flag and attributes all come back through out
        /// parameters, and OnTipChange delivers the same four values as an event.
        /// </summary>
        bool GetCurrentTarget(out double radiusMM, out string name, out bool isTargetSelectable, out TargetAttributes targAtt);
        bool GetLastSelectedSelectableTarget(out double radiusMM, out string name, out TargetAttributes targAtt);
        SelectableTargets GetSelectableTargets();
        bool SelectTarget(string name);
        bool CanAcceptMeasureStopMeasureCommands();
        ProgrammableButtons GetInitialProgrammableButtons();
        bool SetProgrammableButtons(ProgrammableButtons progButtons);
        bool ProgrammableButtonsAreActive();
        ProgrammableButtons GetInitialProgrammableRemoteButtons();
        bool SetProgrammableRemoteButtons(ProgrammableButtons progButtons);
        ActionProfiles GetAcquisitionProfiles();
        bool SetAcquisitionProfiles(ActionProfiles acquisitionProfiles);
        string GetCurrentAcquisitionProfile();
        bool SetCurrentAcquisitionProfile(string acProfileName);
        bool InstrumentActionButtonPress(InstrumentAction profile, out InstrumentAction updatedProfile);
        bool Measure(string acquisition);
        bool StopMeasure(string acquisition);
        bool HasGraphicViewCameraTransform();
        NTransform GetGraphicViewCameraTransform();
        void RegisterProbeEventHandler(IProbeEventHandler handlerHostObj);
    }

    public interface IProbeEventHandler : IContract
    {
        void OnButtonEvent(ProgrammableButton button);
        void OnMeasurement(Measurement data);
        void OnTipChange(double radiusMM, string name, bool isTargetSelectable, TargetAttributes targAtt);
        void OnMeasureProfileChange(string name);
        void OnPointScanStarted();
        void OnPointScanStopped();
        void OnPointProbingStarted();
        void OnPointProbingStopped();
    }
}
