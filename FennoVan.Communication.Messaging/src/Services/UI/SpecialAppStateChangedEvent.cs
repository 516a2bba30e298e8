/*
 * A service event wrapping one SpecialAppState, fixed at construction through a getter-only
 * property.
 */
using FennoVan.Communication.Interfaces;

namespace FennoVan.Communication.Messaging.Services.UI
{
    [System.Serializable]
    public class SpecialAppStateChangedEvent : ServiceEvent
    {
        public SpecialAppStateChangedEvent(SpecialAppState state)
        {
            SpecialAppState = state;
        }

        public SpecialAppState SpecialAppState { get; }
    }
}
