/*
 * Supplies the model file name FaroTrackerAddIn.lst to the modeling base class, and SetParent only
 * stores the owning add-in.
 */
using GARSALIA.Instruments.AddInView;

namespace GARSALIA.Instruments.FaroTrackerAddIn
{
    class FaroTrackerModeling : InstrumentModelingAddInViewWrapper
    {
        private FaroTrackerAddIn parent;

        public void SetParent(FaroTrackerAddIn _parent)
        {
            parent = _parent;
        }

        public override string GetModelFileName()
        {
            return "FaroTrackerAddIn.lst";
        }
    }
}
