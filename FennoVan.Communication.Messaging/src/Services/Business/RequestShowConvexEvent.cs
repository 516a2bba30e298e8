/*
 * Requests a convex display of an item in the given ConvexMode; ActOnItemId holds the item key.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestShowConvexEvent : BusinessEvent
    {
        public ConvexMode Mode { get; set; }

        public RequestShowConvexEvent(BfKey actOnItemId, ConvexMode mode) : base(actOnItemId)
        {
            Mode = mode;
        }
    }
}
