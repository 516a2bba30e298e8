namespace FennoVan.Communication.Messaging.Services.Planning
{
    /// <summary>
    /// Marks the events that ask for or report a planning run.
    /// </summary>
    public interface IPlanningEvent
    {
    }
}
