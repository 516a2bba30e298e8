namespace FennoVan.Communication.Messaging.Services.Reporting
{
    /// <summary>
    /// An enum to specify what type of measurement the user wants when not using the tracker target.
    /// </summary>
    public enum MeasurementMode
    {
        /// <summary>
        /// Used only when measuring without the tracker target.
        /// </summary>
        Distance,
        Angle,
        Feature,
        FreePoint
    }
}
