/*
 * Requests a new workspace of the given type; no item key is involved, so ActOnItemId is null.
 */
using FennoVan.Core.Data;
using System;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestAddWorkspaceEvent : BusinessEvent
    {
        [JsonConstructor]
        public RequestAddWorkspaceEvent(WorkspaceType type) : base(null)
        {
            Type = type;
        }

        public WorkspaceType Type
        {
            get;
            set;
        }
    }
}
