/*
 * A tolerance-bearing toy view model that also exposes bindable tolerance and colorization
 * settings.
 */
namespace UI.Interfaces.Data {
    public interface IProvideColorizationSettingsViewModel : IHaveLinearToleranceValue {
        IToleranceSettingsBindable ToleranceSettingsBindable { get; }
    }
}
