/*
 * Requests showing an item's bounding box in one of three modes, exact, approximated or
 * partitioned, as defined by the nested BoxMode enum.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestShowBoundingBoxEvent : BusinessEvent
    {
        public enum BoxMode
        {
            Exact,
            Approximated,
            Partitioned
        }

        public RequestShowBoundingBoxEvent(BfKey actOnItemId, BoxMode mode): base(actOnItemId)
        {
            Mode = mode;
        }

        public BoxMode Mode { get; set; }
    }
}
