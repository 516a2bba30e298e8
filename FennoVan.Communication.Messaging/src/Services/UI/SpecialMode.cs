/*
 * Seven special modes; Normal is fifth, so zero means Alignment, not Normal.
 */
namespace FennoVan.Communication.Messaging.Services.UI
{
    public enum SpecialMode
    {
        Alignment,
        Reporting,
        Snapping,
        Feature,
        Normal,
        Wizard,
        Attaching
    }
}
