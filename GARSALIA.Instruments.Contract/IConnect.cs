/*
 * Defines the add-in pipeline contracts for an instrument: IConnect is the root a host connects
 * through, IConnectionHostEventHandlers carries connection events back to the host, and IOnlyMaf
 * is a separate root for the isolation test add-in. Each interface extends IContract, so its
 * members cross the isolation boundary through the System.AddIn pipeline. The host hands its
 * handler object to the add-in through RegisterConnectionEventHandler, and connection events then
 * arrive on that object. The probing, scanning, driving, weather, level, modeling and remote-GUI
 * contracts are reached through the Get...Interface methods.
 */
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.Contract
{
    /// <summary>
    /// Root contract of an instrument add-in: connection, settings, and the sub-contracts it offers
    /// (null when the instrument has none).
    /// </summary>
    [AddInContract]
    public interface IConnect : IContract
    {
        bool Alive { get; }
        /// <summary>
        /// The nullable result gives the caller a third answer, null, besides true and false.
        /// </summary>
        bool? RequestHeartbeat();
        void AcceptIsolationForExceptionHandling(int level, string dllDir, string addInDir);
        void ShutdownAppSpaceDispatcher();
        ConnectionAttributes GetConnectionParameters(string forThisModelID);
        List<ConnectionAttributes> GetDiscoverableConnectionParameters(string forThisModelID);
        /// <summary>
        /// Success is the return value, while the attributes used and the resulting status come
        /// back through the two out parameters.
        /// </summary>
        bool Connect(ConnectionAttributes inputConnectionAttributes, out ConnectionAttributes connectedConnectionAttributes, out StatusChangedEventArgs conStatus);
        bool Reinitialize();
        void RequestModelUpdate();
        void RegisterConnectionEventHandler(IConnectionHostEventHandlers handlerHostObj);
        UnitsProfile GetInstrumentUnitsProfile();
        bool GetSystemInfo(out List<string> sysInfo);
        bool SetAutomationMode(bool on);
        bool HasSettingsToShow(out List<string> settingsNames);
        bool ShowSettings(string settingsName, out InstrumentAction results);
        void ApplyUIwithOkButton(InstrumentAction settings, bool closedWithOK);
        bool HasHomeCommand();
        bool Home();
        bool Disconnect();
        ImageTransferWrapper GetBitmap();
        IProbe GetProbingInterface();
        IScanner GetScanningInterface();
        IDrive GetDrivingInterface();
        IWeatherStation GetWeatherStationInterface();
        ILevel GetLevelInterface();
        IModel GetModelingInterface();
        IRemoteGui GetRemoteGuiInterface();
        INativeHandleContract GetAddInUI();
    }

    /// <summary>
    /// Host callbacks for connection events.
    /// </summary>
    public interface IConnectionHostEventHandlers : IContract
    {
        void OnStatusChangedHandler(StatusChangedEventArgs args);
        void OnPowerSourceInfo(PowerSource ps);
        void OnConnectionAttributesChanged(ConnectionAttributes attributes);
        void OnPopUIwithOkButton(InstrumentAction contents, string okButtonLabel);
        void OnUpdate(Measurement data);
        void OnNextFeature();
        /// <summary>
        /// When a caller going through the contract omits requireShutdown, the default of false
        /// comes from this declaration.
        /// </summary>
        void OnFailureNoticeFromAddin(string header, string body, bool requireShutdown = false);
        void OnHeartbeat(bool beat);
    }

    /// <summary>
    /// Root contract of the isolation test add-in.
    /// </summary>
    [AddInContract]
    public interface IOnlyMaf : IContract
    {
        bool Alive { get; }
        void AcceptIsolationForExceptionHandling(int level);
        bool EasyExceptions { get; }
        void ThrowException();
        void ThrowThreadedException();
        void ActivatePoison();
    }
}
