namespace UI.Interfaces.Graphics
{
    /// <summary>
    /// List of events raised by the individual views of a graphics pane and capturable
    /// in the VM through the event manager.
    /// </summary>
    public enum GraphicsPaneEvent
    {
        /// <summary>
        /// Camera position changed
        /// </summary>
        CameraChanged,

        /// <summary>
        /// Mouse moved over an graphic object.
        /// </summary>
        OnMouseOver,

        /// <summary>
        /// Mouse left an object.
        /// </summary>
        OnMouseLeave,

        /// <summary>
        /// WPF menu requested
        /// </summary>
        RequestContextMenu,

        /// <summary>
        /// Graphics pane should dispose all its resources
        /// </summary>
        Dispose
    }
}
