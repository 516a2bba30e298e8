/*
 * Holds the two pieces of state that scanner views share: the parent add-in and the host's scanner
 * event handlers. Both start as null. SetParent and RegisterScannerEventHandler fill them in, and
 * derived classes read them through the protected fields. Apart from those setters, every member
 * here returns a fixed answer. The base does report a scanner switch and a camera transform, so
 * derived classes inherit those two capabilities unless they override them.
 */
using GARSALIA.Core;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.AlrinorTrackerAddIn
{
    /// <summary>
    /// Default scanner view that reports no connection and refuses scan, region, filter and
    /// position commands; derived classes override what they support.
    /// </summary>
    internal class AlrinorTrackerScanningBase : ScannerAddInView
    {
        /// <summary>
        /// Null until RegisterScannerEventHandler runs, so code that raises host events must check
        /// for null first.
        /// </summary>
        protected ScannerHostEventHandlers _hostScanningEventHandlers;
        /// <summary>
        /// Null until SetParent runs; derived classes that call into the add-in depend on that call
        /// coming first.
        /// </summary>
        protected AlrinorTrackerAddIn parent;
        public virtual bool ConnectedToScanner
        {
            get
            {
                return false;
            }
        }
        public void SetParent(AlrinorTrackerAddIn _parent)
        {
            parent = _parent;
        }

        public ScannerHostEventHandlers GetScannerHostEventHandlers()
        {
            return _hostScanningEventHandlers;
        }

        /// <summary>
        /// Returns false with an error message so callers without a derived implementation get a
        /// failure, not an exception.
        /// </summary>
        public virtual bool ConnectToPhoenix(out string errMsg)
        {
            errMsg = "Base class ConnectToPhoenix called";
            return false;
        }
        public virtual bool ConnectToTScan(out string errMsg)
        {
            errMsg = "Base class ConnectToPhoenix called";
            return false;
        }

        public override string GetScannerName()
        {
            return "Base Alrinor Scanner Interface";
        }


        public override bool InstrumentHasScannerSwitch()
        {
            return true;
        }


        /// <summary>
        /// Builds a new parameter-free action on every call, so nothing set on the returned object
        /// is kept between calls.
        /// </summary>
        public override InstrumentAction GetGARSALIAFilterParameters()
        {
            return new InstrumentAction(InstrumentAction.AcType.GARSALIALineScanFilter) { name = "Alrinor Tracker BASE Scanner Parameters" };
        }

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

        /// <summary>
        /// Deliberately does nothing, so a settings request on a scanner without its own override
        /// has no effect.
        /// </summary>
        public override void ChangeSettings()
        {
        }


        public override bool MeasureScannerPosition()
        {
            return false;
        }

        /// <summary>
        /// Returning false signals the host not to send BeginScan or EndScan, which also return
        /// false here.
        /// </summary>
        public override bool CanAcceptBeginEndScanCommands()
        {
            return false;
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
        { return true; }

        /// <summary>
        /// Places the graphic view camera 18 units back along negative Z with no rotation.
        /// </summary>
        public override NTransform GetGraphicViewCameraTransform()
        {
            NTransform t = new NTransform();
            NVector transPos = new NVector(0, 0, -18);
            t.SetTranslation(transPos);
            NAngleVector rotPos = new NAngleVector();
            t.SetRotation(rotPos);
            return t;
        }

    }
}
