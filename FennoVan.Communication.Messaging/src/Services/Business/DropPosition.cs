namespace FennoVan.Communication.Messaging.Services.Business
{
    /// <summary>
    /// Defines whether an item will be dropped inside another one.
    /// </summary>
    public enum DropPosition
    {
        /// <summary>
        /// Before and After place the item next to the target at the same level; Inside makes it a
        /// child.
        /// </summary>
        Inside, Before, After
    }
}
