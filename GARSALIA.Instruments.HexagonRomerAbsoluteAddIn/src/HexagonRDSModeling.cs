/*
 * Exposes the arm add-in to the host's modeling interface, holding a parent add-in reference set
 * after construction and reporting a fixed model list file name.
 */
using GARSALIA.Instruments.AddInView;

namespace GARSALIA.Instruments.HexagonRomerAbsoluteAddIn
{
    class HexagonRDSModeling : InstrumentModelingAddInViewWrapper
    {
        private HexagonRomerAbsoluteAddIn parent = null;

        public HexagonRDSModeling()
        {
        }

        public void SetParent(HexagonRomerAbsoluteAddIn _parent) { parent = _parent; }

        public override string GetModelFileName()
        {
            return "HexagonRomerAbsoluteAddIn.lst";
        }


    }
}
