/*
 * Gives the host's modeling view the model file name APITrackerAddIn.lst and keeps the owning
 * add-in passed to SetParent.
 */
using GARSALIA.Core;
using GARSALIA.Instruments;
using GARSALIA.Logging;
using GARSALIA.Instruments.AddInView;

namespace GARSALIA.Instruments.APITrackerAddIn
{
    class APITrackerModeling : InstrumentModelingAddInViewWrapper
    {
        private APITrackerAddIn parent;
        public APITrackerModeling() { }

        public void SetParent(APITrackerAddIn _parent)
        {
            parent = _parent;
        }
        public override string GetModelFileName()
        {
            return "APITrackerAddIn.lst";
        }
    }
}
