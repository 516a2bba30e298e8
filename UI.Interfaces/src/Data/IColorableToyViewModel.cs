/*
 * A read-only flag for view models, reporting whether a special color is in use.
 */
namespace UI.Interfaces.Data {
    public interface IColorableToyViewModel {
        bool UsingSpecialColor { get; }
    }
}
