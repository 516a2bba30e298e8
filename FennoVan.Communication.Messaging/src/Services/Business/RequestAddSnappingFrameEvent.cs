/*
 * Requests adding a snapping frame, given as a transform, to the item identified by ActOnItemId.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using System;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestAddSnappingFrameEvent : BusinessEvent
    {
        public RequestAddSnappingFrameEvent(BfKey actOnItemId, Transform frame) 
            : base(actOnItemId)
        {
            Frame = frame;
        }

        public Transform Frame
        {
            get;
            set;
        }
    }
}
