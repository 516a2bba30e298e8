/*
 * Requests giving an item a new projection plane; the item is ActOnItemId and the plane travels as
 * a separate key.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using System;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestSetProjectionPlane : BusinessEvent
    {
        public RequestSetProjectionPlane(BfKey actOnItemId, BfKey newProjectionPlane) : base(actOnItemId)
        {
            NewProjectionPlane = newProjectionPlane;
        }

        public BfKey NewProjectionPlane { get; set; }
    }
}
