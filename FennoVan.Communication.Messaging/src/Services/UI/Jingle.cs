/*
 * Eight sound cues, from CanContinue to Success; CanContinue is zero.
 */
namespace FennoVan.Communication.Messaging.Services.UI
{
    public enum Jingle
    {
        CanContinue,
        Measured,
        MeasuredFailed,
        Connected,
        Disconnected,
        Error,
        Blocked,
        Success
    }
}
