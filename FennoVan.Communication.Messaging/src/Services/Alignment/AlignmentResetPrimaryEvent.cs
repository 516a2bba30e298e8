using System;

namespace FennoVan.Communication.Messaging.Services.Alignment
{
    /// <summary>
    /// Event to reset the primary part of the current alignment process
    /// </summary>
    [Serializable]
    public class AlignmentResetPrimaryEvent : ServiceEvent
    {
        /// <summary>
        /// Carries no data. The type alone signals the reset.
        /// </summary>
        public AlignmentResetPrimaryEvent()
        {

        }
    }
}
