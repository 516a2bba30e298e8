/*
 * A toy view model narrowed to an Instrument toy, with its instrument type.
 */
using GARSALIA.Data.Metrology;
using UI.Interfaces.Settings.Instruments;

namespace UI.Interfaces.Data {
    public interface IInstrumentToyViewModelBase : IToyViewModel {
        Instrument Toy { get; }
        InstType Type { get; }
    }
}
