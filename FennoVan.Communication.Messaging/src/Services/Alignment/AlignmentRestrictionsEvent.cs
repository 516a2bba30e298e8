/*
 * Carries two alignment restriction flags, SensorOnly and ObjectsOnly, both false until set
 * through their setters.
 */
using System;

namespace FennoVan.Communication.Messaging.Services.Alignment
{
    [Serializable]
    public class AlignmentRestrictionsEvent : ServiceEvent
    {
        public AlignmentRestrictionsEvent()
        {
        }

        public bool SensorOnly { get; set; }

        public bool ObjectsOnly { get; set; }
    }
}
