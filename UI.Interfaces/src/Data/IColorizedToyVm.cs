/*
 * A colorization settings provider that also supplies a list of double values used for color.
 */
using System.Collections.Generic;

namespace UI.Interfaces.Data {
    public interface IColorizedToyVm : IProvideColorizationSettingsViewModel {
        List<double> GetValuesForColor();
    }
}
