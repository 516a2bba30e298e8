using System.AddIn.Pipeline;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.AddInView
{
    /// <summary>
    /// Scanning capability of an instrument.
    /// </summary>
    [AddInBase]
    public abstract class ScannerAddInView
    {
        /// <summary>
        /// Always need to be able to ask if add in running
        /// </summary>
        public bool Alive { get { return true; } }
        protected InstrumentAction GARSALIALineScanFilter;

        /// <summary>
        /// This method is required as users will be asked to confirm or choose the type of scanner that is
        /// attached.  Not much use for non-scanning instruments.
        /// </summary>
        /// <returns></returns>
        public abstract string GetScannerName();

        public abstract bool InstrumentHasScannerSwitch();

        /// <summary>
        /// This is a template that the view will throw up when we detect that the line filter should be used
        /// </summary>
        /// <returns>The default GARSALIALineScanFilter</returns>
        public abstract InstrumentAction GetGARSALIAFilterParameters();

        public abstract bool SetGARSALIAFilterParameters(InstrumentAction lineScanFilter);

        public abstract bool SetScanRegion(InstrumentAction region);

        public abstract void ChangeSettings();

        /// <summary>
        /// This method is required for +every+ instrument, as it defines the scanner's only background data shouted via host event handlers.
        /// </summary>
        /// <returns></returns>
        public abstract bool MeasureScannerPosition();

        /// <summary>
        /// The host should check this before calling BeginScan or EndScan.
        /// </summary>
        public abstract bool CanAcceptBeginEndScanCommands();

        public abstract bool BeginScan();

        public abstract bool EndScan();

        public abstract bool HasGraphicViewCameraTransform();

        public abstract NTransform GetGraphicViewCameraTransform();

        /// <summary>
        /// Base class must be C# facing UI, during construction you supply required events;
        /// otherwise we run a pretty serious risk of losing events that were fired on/before Connect().
        /// </summary>
        /// <param name="handler"></param>
        public abstract void RegisterScannerEventHandler(ScannerHostEventHandlers handler);


    }
}
