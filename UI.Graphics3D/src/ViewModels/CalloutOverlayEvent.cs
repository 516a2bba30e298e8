namespace UI.Graphics3D.ViewModels
{
    /// <summary>
    /// Presents messages from a callout overlay
    /// (or graphics view with a callout overlay)
    /// to whatever.
    /// </summary>
    public enum CalloutOverlayEvent
    {
        /// <summary>
        /// When a callout is updated or set
        /// Note: this is more like a responsive/subjective event vs an imperative
        /// </summary>
        CalloutsUpdated
    }
}
