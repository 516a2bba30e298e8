/*
 * Requests showing the collision tree of the item identified by ActOnItemId.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using System;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestShowCollisionTreeEvent : BusinessEvent
    {
        public RequestShowCollisionTreeEvent(BfKey actOnItemId) : base(actOnItemId)
        {
        }
    }
}
