namespace FennoVan.Communication.Messaging.Settings
{
    /// <summary>
    /// Not derived from IBaseSettings, unlike most of the other settings interfaces.
    /// </summary>
    public interface IImportSettings
    {
        /// <summary>
        /// Property which holds the value for the checkbox "rename item" in importdilaog
        /// </summary>
        bool AutoRename { get; set; }
    }
}
