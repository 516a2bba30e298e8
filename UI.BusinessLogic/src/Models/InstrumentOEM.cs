/*
 * Exported through System.Composition as an IInstrumentOem. It is created empty, gets its name and
 * logo later through Init, and its add-in list starts empty for callers to fill.
 */
using System.Collections.Generic;
using System.Composition;
using UI.Interfaces.Settings.Instruments;

namespace UI.BusinessLogic.Models
{
    [Export(typeof(IInstrumentOem))]
    public class InstrumentOEM : IInstrumentOem
    {
        public string Name { get; private set; }
        public string Logo { get; private set; }
        public List<IInstrumentAddInInfo> AvailableAddinInfo { get; }


        public InstrumentOEM()
        {
            AvailableAddinInfo = new List<IInstrumentAddInInfo>();
        }

        public void Init(string name, string logo)
        {
            Name = name;
            Logo = logo;
        }
    }
}
