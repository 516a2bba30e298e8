/*
 * Prism pub/sub event that delivers a ThingsChangedPayload to its subscribers.
 */
using Prism.Events;
using UI.BusinessLogic.ViewModels.Base;

namespace UI.BusinessLogic
{
    public class ThingsChangedEvent : PubSubEvent<ThingsChangedPayload>
    {
        public ThingsChangedEvent() { }
    }
}
