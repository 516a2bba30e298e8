namespace FennoVan.Communication.Messaging.Services.Sensors
{
    /// <summary>
    /// Which button the action belongs to.
    /// </summary>
    public enum AlrinorRemoteButton
    {
        /// <summary>
        /// The four buttons on the remote, matching the A to D button actions in ITrackerSettings.
        /// </summary>
        A, B, C, D
    }

    /// <summary>
    /// The action triggering a Fennovan event.
    /// </summary>
    public enum AlrinorRemoteAction
    {
        /// <summary>
        /// None comes last, so it is not the zero default; an uninitialized value reads as Down.
        /// </summary>
        Down, Up, Double, None
    }
}
