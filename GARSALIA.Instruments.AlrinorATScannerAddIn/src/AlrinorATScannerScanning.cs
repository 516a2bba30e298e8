/*
 * Presents the Alrinor ATScanner to the host as a scanner add-in and relays the instrument's
 * scanning events back to it. The host hands over its callback set through
 * RegisterScannerEventHandler, and the On methods forward switch, scan start and stop, measurement
 * and update events to that set. Most command overrides here report false, so only the fixed
 * descriptions, capability flags and the camera transform carry values.
 */
using GARSALIA.Instruments;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;
using TrackerPilot.WizardRemoteControl;



namespace GARSALIA.Instruments.AlrinorATScannerAddIn
{
    class AlrinorATScannerScanning : GARSALIA.Instruments.AddInView.ScannerAddInView
    {
        /// <summary>
        /// Set by RegisterScannerEventHandler; while it is null every forwarding method returns
        /// without doing anything, so events raised before registration are lost.
        /// </summary>
        protected GARSALIA.Instruments.AddInView.ScannerHostEventHandlers _hostScanningEventHandlers = null;
        protected AlrinorATScannerAddIn parent = null;

        /// <summary>
        /// Always false at this level; being virtual, a derived class can supply a real connection
        /// state.
        /// </summary>
        public virtual bool ConnectedToScanner { get { 
                return false; 
        } }

        public void SetParent(AlrinorATScannerAddIn _parent)
        {
            parent = _parent;
        }

        public ScannerHostEventHandlers GetScannerHostEventHandlers()
        {
            return _hostScanningEventHandlers;
        }

        
        public override string GetScannerName()
        {
            return "Alrinor ATScanner Scanning Interface";
        }

        public override bool InstrumentHasScannerSwitch()
        {
            return true;
        }

        public override InstrumentAction GetGARSALIAFilterParameters()
        {
            // The action carries only its type and a display name, with no filter settings
            // attached.
            InstrumentAction action = new InstrumentAction(InstrumentAction.AcType.GARSALIALineScanFilter);
            action.name = "Alrinor ATScanner Scanner Parameters";

            return action;
        }

        /// <summary>
        /// Reports false, so the host sees the filter parameters as not applied.
        /// </summary>
        public override bool SetGARSALIAFilterParameters(InstrumentAction lineScanFilter)
        {
            return false;
        }

        public override bool SetScanRegion(InstrumentAction region)
        {
            return false;
        }

        public override void RegisterScannerEventHandler(ScannerHostEventHandlers handler)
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
            return true;
        }

        public override bool BeginScan()
        {
            return false;
        }

        public override bool EndScan()
        {
            return false;
        }

        public override bool HasGraphicViewCameraTransform()
        {
            return true;
        }

        public override NTransform GetGraphicViewCameraTransform()
        {
            // A fresh transform is built on each call, so a caller changing the returned object
            // does not affect later calls.
            NTransform camTransform = new NTransform();
            NVector camTranslation = new NVector(0, 0, -96);
            camTransform.SetTranslation(camTranslation);
            // The rotation is left as a default-constructed angle vector, so only the translation
            // is set explicitly.
            NAngleVector camRotation = new NAngleVector();
            camTransform.SetRotation(camRotation);

            return camTransform;
        }

        public void OnScannerSwitchedOn()
        {
            // Same guard as the null-conditional calls below: without a registered handler the
            // event is dropped.
            if (_hostScanningEventHandlers == null)
                return;
            _hostScanningEventHandlers.OnScannerSwitchedOn();
        }
        public void OnScannerSwitchedOff()
        {
            _hostScanningEventHandlers?.OnScannerSwitchedOff();
        }

        public void OnScanStarted()
        {
            _hostScanningEventHandlers?.OnScanStarted();
        }

        public void OnScanStopped()
        {
            _hostScanningEventHandlers?.OnScanStopped();
        }

        /// <summary>
        /// Measurements go to the host's OnMeasurement callback, whose name differs from this
        /// method's.
        /// </summary>
        public void OnData(Measurement data)
        {
            _hostScanningEventHandlers?.OnMeasurement(data);
        }
        public void OnUpdate(Measurement data)
        {
            _hostScanningEventHandlers?.OnUpdate(data);
        }
    }
}
