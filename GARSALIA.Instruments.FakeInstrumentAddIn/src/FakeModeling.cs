/*
 * Gives the host's modeling wrapper a fixed model file name and keeps a reference to the owning
 * add-in, which SetParent supplies.
 */
using GARSALIA.Instruments.AddInView;

namespace GARSALIA.Instruments.FakeInstrumentAddIn
{
    internal class FakeModeling : InstrumentModelingAddInViewWrapper
    {
        private FakeInstrumentAddIn parent;

        public FakeModeling() : base() { }

        public void SetParent(FakeInstrumentAddIn _parent)
        {
            this.parent = _parent;
        }

        public override string GetModelFileName()
        {
            return "FakeInstrumentAddIn.lst";
        }
    }
}
