namespace FennoVan.Backend.Common.Controller
{
    /// <summary>
    /// Defines methods to interact with the tracker manager.
    /// </summary>
    public interface ITrackerManager
    {
        /// <summary>
        /// Requests state updates from the trackers.
        /// </summary>
        void RequestStateUpdates();
    }
}
