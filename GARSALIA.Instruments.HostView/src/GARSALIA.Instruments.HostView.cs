using System;
using System.Windows;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.HostView
{
    /// <summary>
    /// Implements both host view interfaces, making this the single entry point from which the
    /// probe, scanner, drive, weather, GUI, model and level views are obtained.
    /// </summary>
    public abstract class InstrumentConnectHostView : GARSALIA.Instruments.AddInFramework.IGarsaliaMainHostView, GARSALIA.Instruments.AddInFramework.IGarsaliaMinorHostView
    {
        /// <summary>
        /// Holds the heartbeat interval in milliseconds for subclasses; this base class never sets
        /// it, so it stays at its default unless a subclass assigns it.
        /// </summary>
        protected int HeartbeatMilliseconds;
        #region Interface from Host to Instrument Interface

        /// Access HeartBeat
        public abstract bool HeartbeatStatus { get; set; }

        /// <summary>
        /// Check if facade is alive by pinging the AddInView
        /// </summary>
        public abstract bool Alive { get; }

        /// <summary>
        /// The callback is how the add-in side pushes notices to the application; register it
        /// before any other call that may need to report something.
        /// </summary>
        public abstract void InitializeAddInToHostCommunication(Action<GARSALIA.Instruments.AddInFramework.HostViewNoticeToApp> msgPush);

        /// <summary>
        /// Initializes Addin heartBeat with time interval (in milliseconds)
        /// If you do not want the Host HeartBeatCheckTimer to run set to -1
        /// 
        /// </summary>
        public abstract void InitializeHeartbeat(int heartBeat);

        // use the procNo to prefix any appSpace dictates
        // setup the dispatcher on this thread
        public abstract void InitializeIsolationSafeguards(int id, string dllDir, string addInDir = "");

        /// <summary>
        /// Pairs with InitializeIsolationSafeguards, which sets up the dispatcher; call this when
        /// the instrument is torn down.
        /// </summary>
        public abstract void ShutdownAppSpaceDispatcher();

        /// <summary>
        /// Returns the stored connection settings for one model ID;
        /// GetDiscoverableConnectionParameters returns every candidate found for that model.
        /// </summary>
        public abstract ConnectionAttributes GetConnectionParameters(string forThisModelID);

        public abstract List<ConnectionAttributes> GetDiscoverableConnectionParameters(string forThisModelID);

        /// <summary>
        /// Connect host to the instrument via the specified connection attributes
        /// </summary>
        public abstract bool Connect(ConnectionAttributes connectInputConnectionAttributes,
                            out ConnectionAttributes connectedConnectionAttributes,
                            out StatusChangedEventArgs conStatus);

        /// <summary>
        /// Register the handler before calling Connect, or status and power events raised while
        /// connecting have no receiver.
        /// </summary>
        public abstract void RegisterConnectionEventHandler(InstrumentConnectionHostEventHandlers handler);

        public abstract bool Reinitialize();

        // Until Projection is ready
        public abstract void RequestModelUpdate();

        public abstract UnitsProfile GetInstrumentUnitsProfile();

        public abstract bool GetSystemInfo(out List<string> sysInfo);

        public abstract bool SetAutomationMode(bool on);

        public abstract bool HasSettingsToShow(out List<string> settingsNames);

        /// <summary>
        /// The returned settings are passed back through ApplyUIwithOkButton, together with whether
        /// the dialog closed with OK.
        /// </summary>
        public abstract bool ShowSettings(string settingsName, out InstrumentAction results);

        public abstract void ApplyUIwithOkButton(InstrumentAction settings, bool closedWithOK);

        /// <summary>
        /// Check this before calling Home, because not every instrument supports a home command.
        /// </summary>
        public abstract bool HasHomeCommand();

        public abstract bool Home();

        public abstract bool Disconnect();

        public abstract ImageTransferWrapper GetBitmap();

        /// <summary>
        /// Each of these getters returns a view for one capability; an instrument without that
        /// capability may return null, so check the result first.
        /// </summary>
        public abstract ProbeHostView GetProbingInterface();

        public abstract ScannerHostView GetScanningInterface();

        public abstract DriveHostView GetDrivingInterface();

        public abstract WeatherStationHostView GetWeatherStationInterface();

        public abstract RemoteGuiHostView GetRemoteGuiInterface();

        public abstract ModelHostView GetModelingInterface();

        public abstract LevelHostView GetLevelInterface();

        public abstract FrameworkElement GetAddInUI();
        #endregion // Interface from Host to Instrument Interface
    }

    /// <summary>
    /// Event handling from Instrument to Host
    /// </summary>
    public abstract class InstrumentConnectionHostEventHandlers
    {
        /// <summary>
        /// Implementations receive calls that come from the add-in side, so they may run outside
        /// the UI thread.
        /// </summary>
        public abstract void OnStatusChangedHandler(StatusChangedEventArgs args);

        public abstract void OnPowerSourceInfo(PowerSource ps);

        public abstract void OnConnectionAttributesChanged(ConnectionAttributes attributes);

        public abstract void OnPopUIwithOkButton(InstrumentAction contents, string okButtonLabel);

        public abstract void OnUpdate(Measurement data);

        public abstract void OnNextFeature();

        /// <summary>
        /// When requireShutdown is true, the host is expected to close the connection rather than
        /// simply display the notice.
        /// </summary>
        public abstract void OnFailureNoticeFromAddin(string header, string body, bool requireShutdown = false);

        // why not use the heartbeatClk private, that is because the IoT interface does not use the
        // heartbeat utility inside AddInFramework.
        public abstract void OnHeartbeat(bool beat);
    }
}
