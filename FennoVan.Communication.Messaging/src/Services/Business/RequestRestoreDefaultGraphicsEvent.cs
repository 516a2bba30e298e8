/*
 * Requests restoring the default graphics of the item identified by ActOnItemId; it carries
 * nothing else.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestRestoreDefaultGraphicsEvent : BusinessEvent
    {
        public RequestRestoreDefaultGraphicsEvent(BfKey actOnItemId) : base(actOnItemId)
        {
        }
    }
}
