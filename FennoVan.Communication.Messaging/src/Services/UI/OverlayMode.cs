using System;

namespace FennoVan.Communication.Messaging.Services.UI
{
    /// <summary>
    /// Mode in which DataOverlay control operates.
    /// </summary>
    [Serializable]
    public enum OverlayMode
    {
        /// <summary>
        /// ItemProperties shows properties of an item; PlainText shows free text.
        /// </summary>
        ItemProperties,
        PlainText
    }
}
