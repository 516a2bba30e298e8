/*
 * Requests setting the activation of the item identified by ActOnItemId to the value of the
 * Activate flag.
 */
using FennoVan.Core.Data.Tools;
using LanreFen.FennoVan.Core.Data;
using System;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestChangeToolActivationEvent : BusinessEvent
    {
        public RequestChangeToolActivationEvent(BfKey actOnItemId, bool activate): base(actOnItemId)
        {
            Activate = activate;
        }

        public bool Activate
        {
            get;
            set;
        }
    }
}
