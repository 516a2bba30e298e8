/*
 * Two application themes; Dark is zero, so it is the default.
 */
namespace FennoVan.Communication.Messaging.Settings
{
    public enum AppTheme
    {
        Dark,
        Light
    }
}
