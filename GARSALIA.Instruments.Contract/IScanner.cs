/*
 * Scanning contract: the add-in names its scanner, takes filter and scan-region settings as
 * InstrumentAction, and begins or ends a scan on command. Scan data, switch changes and start/stop
 * changes reach the host through the registered IScannerEventHandler, which has separate
 * OnMeasurement and OnUpdate calls for Measurement data.
 */
using System.AddIn.Contract;
using GARSALIA.Core;

namespace GARSALIA.Instruments.Contract
{
    public interface IScanner : IContract
    {
        bool Alive { get; }
        string GetScannerName();
        bool InstrumentHasScannerSwitch();
        InstrumentAction GetGARSALIAFilterParameters();
        bool SetGARSALIAFilterParameters(InstrumentAction lineScanFilter);
        bool SetScanRegion(InstrumentAction region);
        void ChangeSettings();
        bool MeasureScannerPosition();
        bool CanAcceptBeginEndScanCommands();
        bool BeginScan();
        bool EndScan();
        bool HasGraphicViewCameraTransform();
        NTransform GetGraphicViewCameraTransform();
        void RegisterScannerEventHandler(IScannerEventHandler handlerHostObj);
    }

    public interface IScannerEventHandler : IContract
    {
        void OnScannerSwitchedOn();
        void OnScannerSwitchedOff();
        void OnScanStarted();
        void OnScanStopped();
        void OnMeasurement(Measurement data);
        void OnUpdate(Measurement data);
    }
}
