/*
 * Exposes the arm's line scanner to the host as a scanner view in which the host cannot drive the
 * scanner: the scanner switch, scan region, position measurement and begin/end scan calls all
 * report false. Filter settings are the one path into the arm, handed to the parent's
 * DoScannerSettings once SetParent has been called. The On* methods let the add-in push scanner
 * state changes and scan data to the handlers registered through RegisterScannerEventHandler.
 */
using GARSALIA.Core;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInView;

namespace GARSALIA.Instruments.FaroArmAddIn
{
    class FaroArmScanning : ScannerAddInView
    {
        /// <summary>
        /// Null until RegisterScannerEventHandler runs; every On* method drops its event while it
        /// is null.
        /// </summary>
        private ScannerHostEventHandlers _hostScanningEventHandlers;
        private FaroArmAddIn parent = null;
        //Methods Unique to Our Addin
        //--------------------------
        public void SetParent(FaroArmAddIn _parent)
        {
            parent = _parent;
        }

        //Base Class Methods

        public override string GetScannerName()
        {
            return "Faro Arm Scanner";
        }


        public override bool InstrumentHasScannerSwitch()
        {
            return false;
        }

        public override InstrumentAction GetGARSALIAFilterParameters()
        {
            // The filter action is created once with a fixed name and no parameters, and the same
            // instance is returned on later calls.
            if (GARSALIALineScanFilter == null)
            {
                GARSALIALineScanFilter = new InstrumentAction(InstrumentAction.AcType.GARSALIALineScanFilter);
                GARSALIALineScanFilter.name = "Faro Arm Scanner Parameters";
            }
            return GARSALIALineScanFilter;
        }

        public override bool SetGARSALIAFilterParameters(InstrumentAction lineScanFilter)
        {
            // The argument is not read; the result is whatever the parent's scanner settings call
            // returns, so the parent must be set.
            return parent.DoScannerSettings();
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

        // Queries
        public override bool MeasureScannerPosition()
        {
            return false;
        }


        public override bool CanAcceptBeginEndScanCommands()
        {
            return false;
        }

        /// <summary>
        /// Scans are not started or ended on request, in line with CanAcceptBeginEndScanCommands
        /// returning false.
        /// </summary>
        public override bool BeginScan()
        {
            return false;
        }
        public override bool EndScan()
        {
            return false;
        }
        //-------------------------

        //Graphical Transformation of View of Instrumentation Stuff..
        //-----------------------------------------------------------

        public override bool HasGraphicViewCameraTransform()
        {
            return true;
        }

        // Return the graphical transform for the camera..
        public override NTransform GetGraphicViewCameraTransform()
        {
            NTransform ret = new NTransform();

            // The scanner view camera sits 18 units back on z with the default rotation, closer
            // than the probe view's 50.
            NVector tr = new NVector(0.0, 0.0, -18.0);
            ret.SetTranslation(tr);

            NAngleVector ro = new NAngleVector();
            ret.SetRotation(ro);

            return ret;
        }
        //---------------------------------
        // Methods we will call
        public void OnScannerSwitchedOn()
        {
            if (_hostScanningEventHandlers == null) return;
            _hostScanningEventHandlers.OnScannerSwitchedOn();
        }

        public void OnScannerSwitchedOff()
        {
            if (_hostScanningEventHandlers == null) return;
            _hostScanningEventHandlers.OnScannerSwitchedOff();
        }
        //------------
        public void OnScanStarted()
        {
            if (_hostScanningEventHandlers == null) return;
            _hostScanningEventHandlers.OnScanStarted();
        }

        public void OnScanStopped()
        {
            if (_hostScanningEventHandlers == null) return;
            _hostScanningEventHandlers.OnScanStopped();
        }
        //--------------
        public void OnData(Measurement data)
        {
            // Scan data goes to the host's OnMeasurement handler, while OnUpdate below uses the
            // separate OnUpdate handler.
            if (_hostScanningEventHandlers == null) return;
            _hostScanningEventHandlers.OnMeasurement(data);
        }


        public void OnUpdate(Measurement data)
        {
            if (_hostScanningEventHandlers == null) return;
            _hostScanningEventHandlers.OnUpdate(data);
        }

    }
}
