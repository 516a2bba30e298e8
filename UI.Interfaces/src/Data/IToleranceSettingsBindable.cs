/*
 * A refreshable binding for tolerance and colorizer settings. Restore takes the facade, the
 * settings provider and a delegate that yields the colorized toy view model.
 */
using GARSALIA.Core;

namespace UI.Interfaces.Data {
    public interface IToleranceSettingsBindable : IRefreshable {
        ToleranceDouble Tolerance { get; }
        IColorizerBindable ColorizerBindable { get; }
        Colorizer Colorizer { get; }
        IProvideColorizationSettingsViewModel SettingsProvider { get; }
        void Restore(IFacade facade, IProvideColorizationSettingsViewModel colorizationSettingsProvider,
                     System.Func<IColorizedToyVm> getColorizedToyVm);
        IColorizedToyVm ColorizedOutputToyVm { get; }
    }
}
