/*
 * Presents an add-in's scanner view to the host as the IScanner contract. Members forward to the
 * view for the scanner name and switch, filter parameters, scan region, settings, position
 * measurement, begin and end scan, and the camera transform. Each member is wrapped so that a
 * failure is logged at debug level and rethrown as a flattened Exception. Host scanner event
 * handlers are wrapped in HostScannerEventHandlersContractToViewAddInAdapter, which forwards
 * events to the host without filtering.
 */
using System;
using System.AddIn.Pipeline;
using GARSALIA.Core;
using GARSALIA.Instruments.Contract;
using GARSALIA.Logging;
using GARSALIA.Instruments.AddInView;

namespace GARSALIA.Instruments.AddInSideAdapter
{
    /// <summary>
    /// Also constructed by InstrumentConnectViewToContractAdapter.GetScanningInterface, which
    /// returns null instead when there is no scanner view.
    /// </summary>
    [AddInAdapter]
    public class ScannerViewToContractAdapter :
        ContractBase, IScanner
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(ScannerViewToContractAdapter));

        private readonly ScannerAddInView _view;
        /// <summary>
        /// The only member not wrapped in a try/catch; an exception from the view's Alive reaches
        /// the host unflattened.
        /// </summary>
        public bool Alive { get { return _view.Alive; } }

        public ScannerViewToContractAdapter(
            ScannerAddInView view
            )
        {
            this._view = view;
        }

        public string GetScannerName()
        {
            try
            {
                // Every member below follows this shape: forward, log with a ScannerView-prefixed
                // name on failure, and rethrow the flattened form so the host sees the message and
                // a trace, not the original type.
                return _view.GetScannerName();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ScannerView.GetScannerName", e);
                throw SerializableException(e);
            }
        }

        public bool InstrumentHasScannerSwitch()
        {
            try
            {
                return _view.InstrumentHasScannerSwitch();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ScannerView.InstrumentHasScannerSwitch", e);
                throw SerializableException(e);
            }
        }

        public InstrumentAction GetGARSALIAFilterParameters()
        {
            try
            {
                return _view.GetGARSALIAFilterParameters();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ScannerView.GetGARSALIAFilterParameters", e);
                throw SerializableException(e);
            }
        }

        public bool SetGARSALIAFilterParameters(InstrumentAction lineScanFilter)
        {
            try
            {
                // The filter travels as an InstrumentAction, and the boolean result comes from the
                // view; this adapter inspects neither.
                return _view.SetGARSALIAFilterParameters(lineScanFilter);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ScannerView.SetGARSALIAFilterParameters", e);
                throw SerializableException(e);
            }
        }

        public bool SetScanRegion(InstrumentAction region)
        {
            try
            {
                // The region is forwarded as received; any bounds or validity check belongs to the
                // view.
                return _view.SetScanRegion(region);
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ScannerView.SetScanRegion", e);
                throw SerializableException(e);
            }
        }

        public void ChangeSettings()
        {
            try
            {
                // ChangeSettings returns nothing, so the host learns of a failure only through the
                // rethrown exception.
                _view.ChangeSettings();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ScannerView.ChangeSettings", e);
                throw SerializableException(e);
            }
        }

        public bool MeasureScannerPosition()
        {
            try
            {
                return _view.MeasureScannerPosition();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ScannerView.MeasureScannerPosition", e);
                throw SerializableException(e);
            }
        }

        public bool CanAcceptBeginEndScanCommands()
        {
            try
            {
                // Not checked before BeginScan or EndScan; each of those forwards on its own.
                return _view.CanAcceptBeginEndScanCommands();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ScannerView.CanAcceptBeginEndScanCommands", e);
                throw SerializableException(e);
            }
        }

        public bool BeginScan()
        {
            try
            {
                // The adapter keeps no scan state, so unbalanced BeginScan and EndScan calls reach
                // the view exactly as the host makes them.
                return _view.BeginScan();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ScannerView.BeginScan", e);
                throw SerializableException(e);
            }
        }

        public bool EndScan()
        {
            try
            {
                return _view.EndScan();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ScannerView.EndScan", e);
                throw SerializableException(e);
            }
        }

        public bool HasGraphicViewCameraTransform()
        {
            try
            {
                return _view.HasGraphicViewCameraTransform();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ScannerView.HasGraphicViewCameraTransform", e);
                throw SerializableException(e);
            }
        }

        public NTransform GetGraphicViewCameraTransform()
        {
            try
            {
                return _view.GetGraphicViewCameraTransform();
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ScannerView.GetGraphicViewCameraTransform", e);
                throw SerializableException(e);
            }
        }

        public void RegisterScannerEventHandler(IScannerEventHandler handlerHostObj)
        {
            try
            {
                // Each registration wraps the host contract anew, and the wrapper holds a lifetime
                // token on it for as long as the view keeps the wrapper.
                _view.RegisterScannerEventHandler(new HostScannerEventHandlersContractToViewAddInAdapter(handlerHostObj));
            }
            catch (Exception e)
            {
                logger.Debug("ERROR in ScannerView.RegisterScannerEventHandler", e);
                throw SerializableException(e);
            }
        }

        // Even MafIsolation instruments are using exceptions to communicate with host.
        // Unfortunately, these exceptions are not serializable. They are wrapped up and a null object is returned to the calling process (APPSPACE)
        // Until a fully serializable MafExceptionType is designed, cobbling together an exception object based on the inner msg and StackTrace of the caught exception
        Exception SerializableException(Exception e)
        {
            // If the trace used is null, as on an exception created but never thrown, it
            // concatenates as empty, which leaves the message followed by a single space.
            return new Exception(e.Message + " " + (e.InnerException?.StackTrace ?? e.StackTrace));
        }
    }
}
