/*
 * Two-member enum: Point is 0 and Ball is 1, by declaration order.
 */
namespace UI.Settings.SettingsModels
{
    public enum RetroProbe
    {
        Point,
        Ball
    }
}
