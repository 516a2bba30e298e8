namespace FennoVan.Communication.Messaging.Services.Business
{
    /// <summary>
    /// Serializable because it travels inside events; renaming or reordering members changes stored
    /// values.
    /// </summary>
    [System.Serializable]
    public enum ChangeAllAction
    {
        /// <summary>
        /// Show all items.
        /// </summary>
        Show,

        /// <summary>
        /// Hide all items.
        /// </summary>
        Hide,

        /// <summary>
        /// Delete all items.
        /// </summary>
        Delete
    }
}
