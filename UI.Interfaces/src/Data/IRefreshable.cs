/*
 * A single refresh hook shared by the many refreshable contracts in this namespace.
 */
namespace UI.Interfaces.Data {
    public interface IRefreshable {
        void ProcessorRefresh();
    }
}
