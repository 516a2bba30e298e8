/*
 * A toy view model whose tolerance is read through a property but written through a separate
 * method.
 */
using GARSALIA.Core;

namespace UI.Interfaces.Data {
    public interface IHaveLinearToleranceValue : IToyViewModel {
        ToleranceDouble GetToleranceDouble { get; }
        void SetToleranceDouble(ToleranceDouble newTolerance);
    }
}
