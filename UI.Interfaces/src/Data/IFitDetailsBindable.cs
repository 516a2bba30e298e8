/*
 * Binds fit details to a facade and an errors refreshable; the dialog flag is write-only.
 */
namespace UI.Interfaces.Data {
    public interface IFitDetailsBindable {
        IFacade Facade { get; }
        IRefreshable Errors { get; }
        bool ClosedErrorChartDialog { set; }
    }
}
