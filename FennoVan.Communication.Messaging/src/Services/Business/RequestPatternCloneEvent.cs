/*
 * Requests pattern copies of an item. The count, offsets, axis, rotation flag, coordinate choice
 * and rotation point all come from setters and start at their type defaults, such as zero copies.
 */
using System;
using FennoVan.Core.Data.Modelling.Joints;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestPatternCloneEvent : BusinessEvent
    {
        [JsonConstructor]
        public RequestPatternCloneEvent(BfKey actOnItemId) : base(actOnItemId)
        {
        }

        public bool Rotate { get; set; }

        public int NumCopies { get; set; }

        public double TranslationOffset { get; set; }

        public double RotationOffset { get; set; }

        public Axis Axis { get; set; }

        public bool InWorldCoordiantes { get; set; }

        public Transform AbsoluteRotationPoint { get; set; }
    }
}
