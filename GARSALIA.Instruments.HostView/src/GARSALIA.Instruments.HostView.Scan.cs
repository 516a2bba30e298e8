using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.HostView
{
    #region Points - From Host to Probe Interface

    /// <summary>
    /// The protected filter field caches the line scan filter for subclasses to use.
    /// </summary>
    public abstract class ScannerHostView : GARSALIA.Instruments.AddInFramework.IGarsaliaMinorHostView
    {
        protected InstrumentAction GARSALIALineScanFilter;
        /// <summary>
        /// Check if facade is alive by pinging the AddInView
        /// </summary>
        public abstract bool Alive { get; }

        public abstract void InitializeAddInToHostCommunication(System.Action<GARSALIA.Instruments.AddInFramework.HostViewNoticeToApp> msgPush);

        public abstract string GetScannerName();

        /// <summary>
        /// When this returns true, OnScannerSwitchedOn and OnScannerSwitchedOff report changes to
        /// the physical switch.
        /// </summary>
        public abstract bool InstrumentHasScannerSwitch();

        public abstract InstrumentAction GetGARSALIAFilterParameters();

        /// <summary>
        /// Takes the same kind of object that GetGARSALIAFilterParameters returns; the result is
        /// false if the values are rejected.
        /// </summary>
        public abstract bool SetGARSALIAFilterParameters(InstrumentAction lineScanFilter);

        public abstract bool SetScanRegion(InstrumentAction region);

        // The IoT interface does not ask the probing instruments if they have a measurementProfile.
        // The request of a measurementProfile session presumes you would use a default profile
        // meaning there is no access to get many of its details.
        //
        // this is called append new instruments so they may show their Settings UI dialog.
        public abstract void ChangeSettings();

        // Noted that in the IoT interface; there is no method to determine if a Scanner instrument
        // can support a scanner position measure capability.  When an IoT instrument type is established;
        // this capability is not introduced as an implicit truth in the interface.
        //
        // User Measures Scanner Position:
        public abstract bool MeasureScannerPosition();

        // The IoT interface starts the Probing and/or Scanning when it receives the button down and up
        // senses.  These commands should be rejected.
        // return false when command is rejected.
        public abstract bool CanAcceptBeginEndScanCommands();

        /// <summary>
        /// Start scanning the points in the given mesh
        /// </summary>
        public abstract bool BeginScan();

        /// <summary>
        /// Stop scanning
        /// </summary>
        public abstract bool EndScan();

        // Use this with the stream of video
        public abstract bool HasGraphicViewCameraTransform();

        /// <summary>
        /// Only valid when HasGraphicViewCameraTransform returns true.
        /// </summary>
        public abstract NTransform GetGraphicViewCameraTransform();

        /// <summary>
        /// Register the handler before calling BeginScan, or the scan start event and the first
        /// measurements have no receiver.
        /// </summary>
        public abstract void RegisterScannerEventHandler(ScannerHostEventHandlers handler);

    }

    /// <summary>
    /// Event handling from Scanner to Host
    /// </summary>
    public abstract class ScannerHostEventHandlers
    {
        public abstract void OnScannerSwitchedOn();

        public abstract void OnScannerSwitchedOff();

        public abstract void OnScanStarted();

        public abstract void OnScanStopped();

        /// <summary>
        /// OnMeasurement carries recorded points, while OnUpdate carries live position updates.
        /// </summary>
        public abstract void OnMeasurement(Measurement data);

        public abstract void OnUpdate(Measurement data);
    }

    #endregion // Points

}
