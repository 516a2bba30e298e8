/*
 * A single callback for objects that must update when the UI culture changes.
 */
namespace UI.Interfaces.Data {
    public interface ICultureChanged {
        void OnCultureChanged();
    }
}
