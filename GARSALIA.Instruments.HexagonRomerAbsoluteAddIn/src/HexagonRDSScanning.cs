/*
 * Connects the arm's scanner to the host's scanner add-in view. The host registers its event
 * handlers, queries capability flags and reads a filter action, while the parent add-in pushes
 * scanner state and measurement data back through the event-firing methods. SetParent must run
 * before SetGARSALIAFilterParameters or GetGraphicViewCameraTransform, since both dereference the
 * parent without a null check. BeginScan, EndScan, SetScanRegion and MeasureScannerPosition all
 * return false. The filter action lives in the inherited GARSALIALineScanFilter field and is
 * created on first request.
 */
using System;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Core;
using GARSALIA.Instruments;
using GARSALIA.Logging;
using Romer.RDS_API;

namespace GARSALIA.Instruments.HexagonRomerAbsoluteAddIn
{
    class HexagonRDSScanning : ScannerAddInView
    {
        private static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("HexagonRomerAbsoluteScanning");

        /// <summary>
        /// Stays null until RegisterScannerEventHandler runs; a second registration replaces the
        /// first handler rather than adding to it.
        /// </summary>
        private ScannerHostEventHandlers _hostScanningEventHandlers = null;
        /// <summary>
        /// Set by SetParent; read both for filter settings and for the current probe type when
        /// placing the camera.
        /// </summary>
        private HexagonRomerAbsoluteAddIn parent = null;

        public void SetParent(HexagonRomerAbsoluteAddIn _parent) { parent = _parent; }

        public override string GetScannerName()
        {
            // No scanner name is reported.
            return "";
        }

        public override Boolean InstrumentHasScannerSwitch()
        {
            return true;
        }

        public override InstrumentAction GetGARSALIAFilterParameters()
        {
            // Built only on the first request; later calls return the same instance, so its name
            // is set just once.
            if (GARSALIALineScanFilter == null)
            {
                GARSALIALineScanFilter = new InstrumentAction(InstrumentAction.AcType.GARSALIALineScanFilter);
                GARSALIALineScanFilter.name = "Hexagon RDS Scanner Parameters";
            }
            return GARSALIALineScanFilter;
        }

        public override Boolean SetGARSALIAFilterParameters(InstrumentAction lineScanFilter)
        {
            // The passed filter is ignored; the parent applies its own settings and true is always
            // returned.
            parent.SetGARSALIAFilterParameters();
            return true;
        }

        public override Boolean SetScanRegion(InstrumentAction region)
        {
            return false;
        }

        override public void RegisterScannerEventHandler(ScannerHostEventHandlers handler)
        {
            _hostScanningEventHandlers = handler;
        }

        public override void ChangeSettings()
        {
        }

        public override bool MeasureScannerPosition()
        {
            return false;
        }


        public override bool CanAcceptBeginEndScanCommands()
        {
            // Scans are started and stopped from the arm, so begin and end commands from the host
            // are refused.
            return false;
        }

        /// <summary>
        /// Returns false, which matches CanAcceptBeginEndScanCommands reporting that these commands
        /// are not accepted.
        /// </summary>
        public override bool BeginScan()
        {
            return false;
        }

        public override bool EndScan()
        {
            return false;
        }

        public override Boolean HasGraphicViewCameraTransform()
        {
            return true;
        }

        public override NTransform GetGraphicViewCameraTransform()
        {
            NTransform tra = new NTransform();
            // Default camera offset is 18 units back along -Z.
            NVector trans = new NVector(0.0, 0.0, -18.0);
			
			// An SVP probe moves the camera a further 12 units back, to -30.
			if(parent.currentProbeType == cRDS_API.eProbeType.SVP)
				trans.z = trans.z - 12.0;

            tra.SetTranslation(trans);
            NAngleVector rot = new NAngleVector();
            tra.SetRotation(rot);
            return tra;
        }

        #region Event Firing

        public void OnScannerSwitchedOn()
        {
            // Each event is dropped silently until the host has registered its handler.
            if (_hostScanningEventHandlers != null) _hostScanningEventHandlers.OnScannerSwitchedOn();
        }

        public void OnScannerSwitchedOff()
        {
            if (_hostScanningEventHandlers != null) _hostScanningEventHandlers.OnScannerSwitchedOff();
        }

        public void OnScanStarted()
        {
            if (_hostScanningEventHandlers != null) _hostScanningEventHandlers.OnScanStarted();
        }

        public void OnScanStopped()
        {
            if (_hostScanningEventHandlers != null) _hostScanningEventHandlers.OnScanStopped();
        }

        /// <summary>
        /// Scan data goes to the host's OnMeasurement handler, while OnUpdate below uses the host's
        /// separate update handler; callers must pick the matching method.
        /// </summary>
        public void OnData(Measurement data)
        {
            if (_hostScanningEventHandlers != null) _hostScanningEventHandlers.OnMeasurement(data);
        }

        public void OnUpdate(Measurement data)
        {
            if (_hostScanningEventHandlers != null) _hostScanningEventHandlers.OnUpdate(data);
        }

        #endregion
    }
}
