/*
 * Requests showing an item's mesh in the given MeshMode; ActOnItemId holds the item key.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestShowMeshEvent : BusinessEvent
    {
        public MeshMode Mode { get; set; }

        public RequestShowMeshEvent(BfKey actOnItemId, MeshMode mode) : base(actOnItemId)
        {
            Mode = mode;
        }
    }
}
