namespace FennoVan.Communication.Interfaces
{
    /// <summary>
    /// Visitor of the watchdog process: the lifecycle service events (initialize, load, exit, clean up).
    /// </summary>
    public interface IWatchdogServiceEventVisitor : IServiceEventVisitor
    {
    }
}
