using System;

namespace FennoVan.Communication.Messaging.Services.Planning.SafeMotion
{
    /// <summary>
    /// An Event related to a Safe Motion.
    /// </summary>
    [Serializable]
    public abstract class SafeMotionEvent : ServiceEvent
    {
        /// <summary>
        /// All safe-motion events share this id, so a request and its completion can be paired.
        /// </summary>
        protected SafeMotionEvent(Guid safeMotionId)
        {
            this.SafeMotionId = safeMotionId;
        }

        public Guid SafeMotionId { get; set; }
    }
}
