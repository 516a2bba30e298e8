/*
 * Requests a joint coupling of the given type on an item. The coupled joint, ratio, offsets and
 * Reverse come only from setters and start at null, zero or false.
 */
using System;
using FennoVan.Core.Data.Modelling.Joints.Couplings;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestAddJoinCouplingEvent : BusinessEvent
    {
        [JsonConstructor]
        public RequestAddJoinCouplingEvent(BfKey actOnItemId, CouplingTypes dataType) : base(actOnItemId)
        {
            // The constructor argument named dataType fills the Type property.
            Type = dataType;
        }

        public CouplingTypes Type
        {
            get;
            set;
        }

        public BfKey JonitToCouple { get; set; }

        public double Ratio { get; set; }

        public double AttachOffset { get; set; }

        public double TargetOffset { get; set; }

        public bool Reverse { get; set; }
    }
}
