using System.AddIn.Pipeline;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.AddInView
{
    /// <summary>
    /// Probing capability of an instrument, including targets, buttons, acquisition profiles and
    /// measure commands.
    /// </summary>
    [AddInBase]
    public abstract class ProbeAddInView
    {
        protected NVector approachPoint;
        protected double minimumApproachVectorLength;
        protected NUnitVector approachVector;

        /// <summary>
        /// Always need to be able to ask if add in running
        /// </summary>
        public bool Alive { get { return true; } }


        /// <summary>
        /// Name of the connected probe
        /// </summary>
        /// <returns></returns>
        public abstract string GetProbeName();

        public abstract double GetTipRad();
        /// <summary>
        /// Returns the tip radius in millimetres together with its target attributes. The bool
        /// reports whether a current target exists.
        /// </summary>
        public abstract bool GetCurrentTarget(out double radiusMM, out string name, out bool isTargetSelectable, out TargetAttributes targAtt);
        public abstract bool GetLastSelectedSelectableTarget(out double radiusMM, out string name, out TargetAttributes targAtt);
        public abstract SelectableTargets GetSelectableTargets();
        public abstract bool SelectTarget(string name);

        /// <summary>
        /// The host should check this before calling Measure or StopMeasure.
        /// </summary>
        public abstract bool CanAcceptMeasureStopMeasureCommands();

        public abstract ProgrammableButtons GetInitialProgrammableButtons();

        public abstract bool SetProgrammableButtons(ProgrammableButtons progButtons);

        public abstract bool ProgrammableButtonsAreActive();

        public abstract ProgrammableButtons GetInitialProgrammableRemoteButtons();

        public abstract bool SetProgrammableRemoteButtons(ProgrammableButtons progButtons);

        /// <summary>
        /// This method is required for +every+ instrument, as it defines the probe's only background data shouted via host event handlers.
        /// </summary>
        /// <returns></returns>
        public abstract ActionProfiles GetAcquisitionProfiles();

        /// <summary>
        /// This method is required to allow remote updates to the dynamically configured
        /// </summary>
        /// <returns></returns>
        public abstract bool SetAcquisitionProfiles(ActionProfiles acquisitionProfiles);

        /// <summary>
        /// This method is required for any background data acquisition selecting an acquisition method appropriate to this instrument.
        /// </summary>
        /// <returns></returns>
        public abstract string GetCurrentAcquisitionProfile();

        /// <summary>
        /// This method is required for any background data acquisition to set the acquisition method.
        /// </summary>
        /// <returns></returns>
        public abstract bool SetCurrentAcquisitionProfile(string acProfileName);

        /// <summary>
        /// Backing store shared by GetAcquisitionProfiles and SetAcquisitionProfiles in derived
        /// classes.
        /// </summary>
        protected ActionProfiles acProfiles = new ActionProfiles();

        /// <summary>
        /// If requesting a point, there should be a temporary pop up dialog handling the timeout with the 'add cancel button' indicated in 
        /// ActionProfile.Details.TimeoutToAddCancelButtonms or TimeoutToShowNoValuePopupMs - these are added to x,y,z at the point-request time.
        /// When the point is recorded, the returned InstrumentAction object is applied to the location where it was pressed to make the request.
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="updatedProfile"></param>
        /// <returns></returns>
        public abstract bool InstrumentActionButtonPress(InstrumentAction profile, out InstrumentAction updatedProfile);

        /// <summary>
        /// This method may not be meaningfully implemented by every instrument
        /// </summary>
        /// <param name="acquisition"></param>
        /// <returns></returns>
        public abstract bool Measure(string acquisition);

        public abstract bool StopMeasure(string acquisition);

        public abstract bool QueryPosition(out InstrumentAction pos);

        /// <summary>
        /// GetGraphicViewCameraTransform is only meaningful when this returns true.
        /// </summary>
        public abstract bool HasGraphicViewCameraTransform();

        public abstract NTransform GetGraphicViewCameraTransform();

        /// <summary>
        /// Base class must be C# facing UI, during construction you supply required probingEvents;
        /// otherwise we run a pretty serious risk of losing probingEvents that were fired on/before Connect().
        /// Null removes the probingEvents.
        /// </summary>
        /// <param name="handler"></param>
        public abstract void RegisterProbeEventHandler(ProbeHostEventHandlers handler);
    }
}
