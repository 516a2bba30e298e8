using System.Collections.Generic;
using System.Windows.Input;

using UI.Interfaces.Commands;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;

using GARSALIA.Backplane;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments;

namespace UI.Interfaces.InstrumentInterfaces
{
    /// <summary>
    /// IFacade independent set of actions an instrument viewmodel can invoke.
    /// </summary>
    public interface ILiveInstrument
    {
        /// <summary>
        /// Indicates if the instrument is to be shown on the instrument HUD.
        /// </summary>
        bool PrimaryHudModel { get; set; }

        /// <summary>
        /// Gets the Toy's measurement protocol.
        /// </summary>
        IMeasurementController MeasurementController { get; }

        /// <summary>
        /// Gets the identifying string from the binary plugin of the instrument.
        /// </summary>
        string InstrumentAddInIdentifier { get; }  

        /// <summary>
        /// Gets the connecte instrument's <see cref="UnitsProfile"/>.
        /// </summary>
        UnitsProfile InstUnits { get; }

        /// <summary>
        /// Gets the radial offset presently applied to new measurements.
        /// </summary>
        double CurrentRadialOffset { get; }

        /// <summary>
        /// Gets the orthogonal offset presently applied to new measurements.
        /// </summary>
        double CurrentPlanarOffset { get; }

        /// <summary>
        /// Gets the state of the instrument.
        /// </summary>
        InstrumentState CurrentState { get; }

        /// <summary>
        /// Gets the type of automation presently in use.
        /// </summary>
        InstrumentMeasurementType MeasureMode { get; }

        /// <summary>
        /// Gets the Transform of the probing camera (IInstrumentCamera::GarsaliaToolCenterCamera).
        /// </summary>
        NTransform ProbingCameraTransform { get; }

        /// <summary>
        /// Gets the Transform of the scannning camera (IInstrumentCamera::GarsaliaScanCenterCamera).
        /// </summary>
        NTransform ScanningCameraTransform { get; }

        /// <summary>
        /// Enqueue a new packet to this instrument's queue.
        /// </summary>
        /// <param name="pak">The packet received.</param>
        void EnqueueNewPacket(InstPak pak);

        #region COMMAND HANDLERS

        /// <summary>
        /// User command to manually initiate a point instead of taking what comes form the plugin.
        /// </summary>
        /// <remarks>Same result as receiving a 1:BP from connected instrument backplane code.</remarks>
        /// <returns>True if successful, false otherwise.</returns>
        bool SendLastUpdateAsMeasurement();

        /// <summary>
        /// Remove the last processed probe update.
        /// </summary>
        /// <returns>True if successful, false otherwise.</returns>
        bool OnProbeUpdateProcessingCompleted();
        
        /// <summary>
        /// Called from the "Prepare" button to get the primitive instrument actions
        /// into the correct context.
        /// </summary>
        /// <returns><c>true</c> always.</returns>
        bool PrepareInstrumentForDrivenMeasurement();

        /// <summary>
        /// Stops measurement search operations
        /// </summary>
        /// <returns><c>false</c> always.</returns>
        bool CancelSearchForTarget();

        /// <summary>
        /// Stops the instrument from waiting on the plugin to find some measurement target.
        /// </summary>
        /// <returns><c>true</c> always.</returns>
        bool CancelWaitingForTarget();        

        /// <summary>
        /// Causes the instrument driven actions to cease, then tell the instrument driver to move the
        /// CCR to the home location.
        /// </summary>
        void SendInstrumentToHomePosition();

        /// <summary>
        /// Call the settings to be edited via the instrument API.
        /// </summary>
        /// <param name="setting">Name of the setting.</param>
        /// <param name="act">Out value of action completed.</param>
        void ShowSettings(string setting, out InstrumentAction act);       
        
        /// <summary>
        /// Switch to the next acquisition profile.
        /// </summary>
        void CycleAcquisitionProfiles();

        /// <summary>
        /// Switch to a new target.
        /// </summary>
        void CycleTargets();

        /// <summary>
        /// Switch to a new Tool.
        /// </summary>
        void CycleTooling();     

        #endregion //COMMAND HANDLERS

        #region PROPRETIES BOUND FROM MeasurementController IMPLEMENTATION

        /// <summary>
        /// Gets a value indicating if the measure button state is able to respond.
        /// </summary>
        bool MeasureButtonIsEnabled { get; }

        /// <summary>
        /// Gets an indicator of the status of the scanning services of this instrument.
        /// </summary>
        bool ScanningIsInActive { get; }

        /// <summary>
        /// Gets an indicator of if this instrument has plugin settings.
        /// </summary>
        bool HasAddinSettings { get; }

        /// <summary>
        /// Gets a list of settings this instrument has.
        /// </summary>
        List<string> AddInSettings { get; }

        /// <summary>
        /// Gets a value indicating if the attached instrument plugin has scanning capacity.
        /// </summary>
        bool HasScanning { get; }

        /// <summary>
        /// Gets a value indicating if the plugin has a SCAN SWITCH button.
        /// </summary>
        bool HasScannerSwitch { get; }

        /// <summary>
        /// Gets a value indicating if the STATUS property of the instrument informs the UI that things
        /// are ready to go.
        /// </summary>
        bool CanAcceptBeginEndScanCommands { get; }

        /// <summary>
        /// Gets the status of the instrument related to scanning.
        /// </summary>
        ScanMode ScannerStatus { get; }

        /// <summary>
        /// Gets an indicator of whether the HOME operation should be displayed.
        /// </summary>
        bool CanGoToHome { get; }

        /// <summary>
        /// Gets an indicator of whether the DRIVE TO operation should be displayed.
        /// </summary>
        bool CanDriveToPoint { get; }

        /// <summary>
        /// Gets an indicator of whether the battery is charging.
        /// </summary>
        bool IsBatteryCharging { get; }

        /// <summary>
        /// Gets an integer between 0-100 indicating the state of the battery. 
        /// </summary>
        int BatteryStateOfCharge { get; }

        /// <summary>
        /// Gets an indicator of whether the battery icon should show.
        /// </summary>
        bool ShowBatteryIcon { get; }

        /// <summary>
        /// Gets an indicator of if the MP can select measurement settings.
        /// </summary>
        bool CanSelectAcqProfile { get; }

        /// <summary>
        /// Gets a value indicating if the measure button may be clicked based on the
        /// instrument's current state or intention.
        /// </summary>
        bool PerformingMeasurement { get; }

        /// <summary>
        /// Gets an indicator of the readiness for automatic actions.
        /// </summary>
        bool ReadyToMeasure { get; }
        
        /// <summary>
        /// Gets a count of the API metrology points that have flown.
        /// </summary>
        ulong ScanBufferPointCount { get; }

        /// <summary>
        /// Gets an incoming stream of points from ScanBufferMgr::GarsaliaScanBuffer
        /// </summary>
        ScanBuffer IncomingScanBuffer { get; }

        /// <summary>
        /// Gets a command to open the tooling manager.
        /// </summary>
        ICommand ShowToolingManager { get; }

        /// <summary>
        /// Update the resident UMAC data with the new content supplied by the instrument.
        /// </summary>
        /// <param name="a">The new settings for select action profile.</param>
        void UpdateActionProfile(InstrumentAction a);
 
        /// <summary>
        /// Allows setting the instrument action binding to current selection.
        /// </summary>
        /// <param name="curPro">The profile to set</param>
        void SetCurrentActionProfile(InstrumentAction curPro);

        /// <summary>
        /// For standard action buttons, send commands and take notifications of metrology driven instrument actions.
        /// </summary>
        /// <param name="actionIn">An action originating from the BACKPLANE that will travel up to the plugin.</param>
        /// <param name="actionOut">The status of the action from the plugin to the UI.</param>
        /// <returns><c>true</c> if successful, <c>false</c> otherwise.</returns>
        bool InstrumentActionButtonPress(InstrumentAction actionIn, out InstrumentAction actionOut);

        #endregion //PROPRETIES BOUND FROM MeasurementController IMPLEMENTATION
        /// <summary>
        /// Gets the facade of this instrument
        /// </summary>
        IFacade Facade { get; }

        /// <summary>
        /// Gets an object that implements <c>IProjectionPlaneSelector</c>.
        /// </summary>
        IProjectionPlaneSelector ProjectionPlaneSelector { get; }
    }
}
