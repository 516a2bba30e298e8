namespace UI.Interfaces.Data
{
    /// <summary>
    /// Something that can be hidden or shown.
    /// </summary>
    public interface IVisible : IRefreshable
    {
        /// <summary>
        /// Gets an indicator of "hidden" or "shown" status.
        /// </summary>
        bool IsVisible { get; }
    }
}
