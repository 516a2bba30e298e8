namespace FennoVan.Communication.Messaging
{
    /// <summary>
    /// All different components that can send an event to FennoVan. Mostly just used for filtering at a later point.
    /// </summary>
    [System.Serializable]
    public enum SenderComponent
    {
        /// <summary>
        /// Default value, used when the sender cannot be determined.
        /// </summary>
        Unknown,
        Model,
        Alignment,
        Graphics,
        Planning,
        Business,
        Selection,
        Snapping,
        Validation,
        Ui,
        /// <summary>
        /// Undo and Redo are separate senders, so filters can tell the two directions apart.
        /// </summary>
        Undo,
        Redo, 
        Measurement, 
        Updater,
        Dragging,
        Simulation,
        Execution,
        External,
        /// <summary>
        /// The host application itself, as opposed to External senders.
        /// </summary>
        FennoVan,
        Metrology
    }
}
