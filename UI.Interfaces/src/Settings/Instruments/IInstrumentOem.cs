using System.Collections.Generic;

namespace UI.Interfaces.Settings.Instruments
{
    /// <summary>An instrument maker from the instrument catalogue, with the add-ins offered for it.</summary>
    public interface IInstrumentOem
    {
        string Name { get; }
        string Logo { get; }
        List<IInstrumentAddInInfo> AvailableAddinInfo { get; }
        void Init(string name, string logo);
    }
}
