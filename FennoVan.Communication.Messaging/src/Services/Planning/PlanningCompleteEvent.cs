/*
 * Signals that planning has finished and carries the planning event it answers in a readonly
 * field.
 */
namespace FennoVan.Communication.Messaging.Services.Planning
{
    [System.Serializable]
    public class PlanningCompleteEvent : ServiceEvent, IPlanningEvent
    {
        public readonly IPlanningEvent PlanningEvent;

        public PlanningCompleteEvent(IPlanningEvent planningEvent)
        {
            PlanningEvent = planningEvent;
        }
    }
}
