/*
 * Two drag messages: one carries the snap and copy modifier flags, and the other carries new drag
 * restrictions together with an offset transform and a disc flag.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Dragging
{
    [System.Serializable]
    public class DragModifiersChangedEvent : ServiceEvent, IDragModifiers
    {
        public bool DragSnap { get; set; }

        public bool DragCopy { get; set; }
    }

    [System.Serializable]
    public class DragRestrictionsChangedEvent : ServiceEvent
    {
        /// <summary>
        /// Defaults to identity, so the restrictions-only constructor leaves no offset applied.
        /// </summary>
        public Transform Offset { get; set; } = Transform.Identity;

        public DragRestrictionsChangedEvent(Transform offset, DragRestrictions restrictions, bool useDiscs = false)
        {
            Restrictions = restrictions;
            Offset = offset;
            this.UseDiscs = useDiscs;
        }

        /// <summary>
        /// Offset stays at identity and UseDiscs stays false here.
        /// </summary>
        public DragRestrictionsChangedEvent(DragRestrictions restrictions)
        {
            Restrictions = restrictions;
        }

        public DragRestrictions Restrictions { get; set; }

        public bool UseDiscs { get; set; }
    }
}
