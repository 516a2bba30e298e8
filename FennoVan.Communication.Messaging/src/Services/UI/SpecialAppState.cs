/*
 * Immutable record of a special-mode change: the mode it started from, the mode it was heading to,
 * and whether the change was canceled.
 */
namespace FennoVan.Communication.Messaging.Services.UI
{
    public class SpecialAppState
    {
        public SpecialAppState(SpecialMode from, SpecialMode to, bool wasCanceled)
        {
            ChangingFrom = from;
            ChangingTo = to;
            // WasAccepted is always the negation of WasCanceled, so exactly one of the two is
            // true.
            WasAccepted = !wasCanceled;
            WasCanceled = wasCanceled;
        }

        public SpecialMode ChangingFrom { get; }
        public SpecialMode ChangingTo { get; }
        public bool WasCanceled { get; }
        public bool WasAccepted { get; }
    }
}
