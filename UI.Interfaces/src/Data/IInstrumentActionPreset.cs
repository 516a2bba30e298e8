/*
 * Pairs a settable instrument action with a settable name.
 */
using GARSALIA.Instruments;

namespace UI.Interfaces.Data {
    public interface IInstrumentActionPreset {
        InstrumentAction InstrumentAction { get; set; }
        string Name { get; set; }
    }
}
