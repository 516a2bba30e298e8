using System;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.HostView
{
    #region Levelling - From Host to Level Interface

    /// <summary>
    /// Levelling is split into two parts: a single measurement (MeasureLevel) and continuous
    /// monitoring (StartLevelMonitor).
    /// </summary>
    public abstract class LevelHostView : GARSALIA.Instruments.AddInFramework.IGarsaliaMinorHostView
    {
        /// <summary>
        /// Check if facade is alive by pinging the ViewAddIn
        /// </summary>
        public abstract bool Alive { get; }

        public abstract void InitializeAddInToHostCommunication(System.Action<GARSALIA.Instruments.AddInFramework.HostViewNoticeToApp> msgPush);

        /// <summary>
        /// connects even if not at home
        /// </summary>
        public abstract bool Connect();

        /// <summary>
        /// Returns the display name used for this level.
        /// </summary>
        public abstract string GetLevelName();

        /// <summary>
        /// Some instruments do not have mechanical capabilities
        /// </summary>
        /// <returns></returns>
        public abstract bool CanMeasureLevel(out InstrumentAction measureLevelParams);

        /// <summary>
        /// Call CanMeasureLevel first, since some instruments cannot measure level.
        /// </summary>
        public abstract InstrumentAction GetLevelMeasureParameters();

        /// <summary>
        /// Set MeasureLevels parameters
        /// </summary>
        /// <returns>success</returns>
        public abstract bool SetLevelMeasureParameters(InstrumentAction driveToPointParameters);

        /// <summary>
        /// Warning: Instruments are Leveled before the mechanical drive is started
        /// </summary>
        /// <param name="measureLevelParams">Optional, can be null, can be more than required</param>
        /// <returns>success response</returns>
        public abstract bool MeasureLevel(InstrumentAction measureLevelParams);

        /// <summary>
        /// Stops a MeasureLevel that is still running; AbortLevelMonitor stops continuous
        /// monitoring instead.
        /// </summary>
        public abstract bool AbortMeasureLevel();
        /// <summary>
        /// Call this before StartLevelMonitor, and use the parameters it returns as the starting
        /// point.
        /// </summary>
        public abstract bool CanMonitorLevel(out InstrumentAction monitorLevelParams);

        public abstract InstrumentAction GetLevelMonitorParameters();
        /// <summary>
        /// The parameter name is reused from driving, but here it holds the level monitor
        /// parameters.
        /// </summary>
        public abstract bool SetLevelMonitorParameters(InstrumentAction driveToPointParameters);

        // Note: Freescan instruments will deviate from the the Returned LevelData by
        // either deferring to the NTransform passed in or by calling the update process
        // themselves.
        public abstract bool StartLevelMonitor(InstrumentAction monitorLevelParams);
        /// <summary>
        /// Stops the monitor started by StartLevelMonitor.
        /// </summary>
        public abstract bool AbortLevelMonitor();

        /// <summary>
        /// Check this first; the level compensation calls below apply only when it returns true.
        /// </summary>
        public abstract bool HasLevelCompensation(string forThisModelID);
        public abstract bool IsLevelCompOn();

        // With CanLevel capability, allow the user to turn on and of instrument leveling
        // return false when the turnCompOnOrOff is equal to the existing capability
        public abstract bool ToggleLevelCompensation(bool on);

        /// <summary>
        /// When this returns false, the host must poll ReadLevel, because OnLevelChanged will not
        /// be raised.
        /// </summary>
        public abstract bool SendsLevelChangedEvents();

        // reads back the leveling measure
        public abstract bool ReadLevel(out double levelX, out double levelY);

        public abstract void RegisterLevelEventHandler(LevelHostEventHandlers handler);
    }


    /// <summary>
    /// Event handling from Instrument to Host
    /// </summary>
    public abstract class LevelHostEventHandlers
    {
        /// <summary>
        /// OnLevelChanged carries monitoring updates, while OnLevelMeasurement carries the result
        /// of MeasureLevel as a transform.
        /// </summary>
        public abstract void OnLevelChanged(LevelData levelData);
        public abstract void OnLevelMeasurement(NTransform levelMeas);
    }

    #endregion // Levelling
}
