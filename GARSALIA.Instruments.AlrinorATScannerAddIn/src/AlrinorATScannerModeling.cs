/*
 * Modeling add-in that keeps a reference to its owning add-in and reports the model file name.
 */
using GARSALIA.Instruments.AddInView;
using GARSALIA.Instruments.AddInFramework;
using System.AddIn.Pipeline;
using GARSALIA.Core;
using LMF.Tracker;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.AlrinorATScannerAddIn
{
    internal class AlrinorATScannerModeling : InstrumentModelingAddInViewWrapper
    {
        private AlrinorATScannerAddIn parent;

        public AlrinorATScannerModeling()
        {
        }

        public void SetParent(AlrinorATScannerAddIn _parent)
        {
            parent = _parent;
        }

        public override string GetModelFileName()
        {
            // Returns a fixed file name with no directory part.
            return (@"AlrinorATScannerAddIn.lst");
        }
    }
}
