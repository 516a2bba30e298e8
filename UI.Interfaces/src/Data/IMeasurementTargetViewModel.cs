/*
 * A toy view model for a measurement target, exposing HUD augment presence, a measurement limit,
 * its projection plane view model, tolerance state and an icon resource.
 */
using GARSALIA.Data.Metrology;

namespace UI.Interfaces.Data {
    public interface IMeasurementTargetViewModel : IToyViewModel {
        bool HasHudAugment { get; }
        int MeasurementLimit { get; }
        IToyViewModel ProjectionPlaneVm { get; }
        MeasurementTargetToleranceState ToleranceState { get; }
        string MeasurementTypeIconResource { get; }
    }
}
