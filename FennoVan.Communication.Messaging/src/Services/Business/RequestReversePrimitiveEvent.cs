/*
 * Requests reversing the primitive identified by ActOnItemId; RequestId stays null and no other
 * data is carried.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using System;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestReversePrimitiveEvent : BusinessEvent
    {
        public RequestReversePrimitiveEvent(BfKey actOnItemId) : base(actOnItemId)
        {
        }
    }
}
