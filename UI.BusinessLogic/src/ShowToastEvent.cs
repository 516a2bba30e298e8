/*
 * Prism pub/sub event that delivers a ShowToastPayload to its subscribers.
 */
using Prism.Events;
using UI.BusinessLogic.ViewModels.Toasts;

namespace UI.BusinessLogic
{
    public class ShowToastEvent : PubSubEvent<ShowToastPayload>
    {
        public ShowToastEvent() { }
    }
}
