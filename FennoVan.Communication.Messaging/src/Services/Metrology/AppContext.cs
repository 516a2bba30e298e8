namespace FennoVan.Communication.Messaging.Services.Metrology
{
    /// <summary>
    /// Determines from which application the load or save event came.
    /// </summary>
    public enum AppContext
    {
        /// <summary>
        /// Tells whether a load or save came from the main application or the metrology
        /// application.
        /// </summary>
        FennoVan,
        Metrology
    }
}
