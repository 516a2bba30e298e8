/*
 * A refreshable item exposing the colorization settings providers it is bound to.
 */
using System.Collections.Generic;

namespace UI.Interfaces.Data {
    public interface IColorizerBindable : IRefreshable {
        List<IProvideColorizationSettingsViewModel> SettingsProviders { get; }
    }
}
