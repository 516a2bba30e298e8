/*
 * A display formatter that also exposes unit events and a call to restore default units.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;

namespace UI.Interfaces.Data {
    public interface IFacadeUnitsProfile : IDisplayFormatter {
        EventManager<UnitsEvents> EventManager { get; }
        void RestoreDefaults();
    }
}
