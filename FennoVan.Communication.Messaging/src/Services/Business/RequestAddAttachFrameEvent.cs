/*
 * Business event carrying a Transform to be added as an attach frame on the item whose key is
 * passed to the base.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using System;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestAddAttachFrameEvent : BusinessEvent
    {
        public Transform Frame { get; set; }

        #region Constructors

        public RequestAddAttachFrameEvent(BfKey actOnItemId, Transform frame) : base(actOnItemId)
        {
            Frame = frame;
        }
        #endregion Constructors
    }
}
