/*
 * Five program execution commands; Start is zero, so it is the default.
 */
namespace FennoVan.Communication.Messaging.Services.UI
{
    public enum ProgramExecutionCommandType
    {
        Start,
        Pause,
        Stop,
        StepThrough,
        Run
    }
}
