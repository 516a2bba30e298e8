namespace FennoVan.Communication.Messaging.Services.Business
{
    /// <summary>
    /// Defines the file type format for export, regular import and CAD import services.
    /// </summary>
    public enum GraphicsFileType
    {
        /// <summary>
        /// Only member, so it is also the default value.
        /// </summary>
        STL
    }
}
