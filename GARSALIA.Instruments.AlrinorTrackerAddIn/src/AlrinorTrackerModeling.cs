using System.AddIn;
using GARSALIA.Core;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInView;
using LMF.Tracker;

namespace GARSALIA.Instruments.AlrinorTrackerAddIn
{
    /// <summary>
    /// This is an optional add in view. Not every instrument will need custom instrument modeling. In order to utilize this add in view, the instrument vendor must
    /// create an assembly that wraps their modeling functionality with a class that derives from InstrumentModelingAddInViewWrapper
    /// </summary>
    class AlrinorTrackerModeling : InstrumentModelingAddInViewWrapper
    {
        private AlrinorTrackerAddIn parent = null;
        /// <summary>
        /// The parent is not set here, so SetParent must be called after construction.
        /// </summary>
        public AlrinorTrackerModeling() : base()
        {
        }

        public void SetParent(AlrinorTrackerAddIn _parent)
        {
            parent = _parent;
        }

        /// <summary>
        /// Get the name of the model file (unqualified, relative to the instrument).
        /// </summary>
        public override string GetModelFileName()
        {
            // A fixed name is returned for every model. It is unqualified and resolved relative to
            // the instrument.
            return "AlrinorTrackerAddIn.lst";
        }
    }
}
