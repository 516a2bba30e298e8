/*
 * Requests flipping the motion whose key becomes ActOnItemId.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestFlipMotionEvent : BusinessEvent
    {
        public RequestFlipMotionEvent(BfKey motionId) : base(motionId)
        {

        }
    }
}
