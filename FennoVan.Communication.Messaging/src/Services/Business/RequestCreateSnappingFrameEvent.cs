/*
 * Requests creating a snapping frame on an item at an absolute transform; the snapping mode
 * defaults to AbsoluteSnappingPoint when omitted.
 */
using FennoVan.Core.Data.Primitives;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using System;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestCreateSnappingFrameEvent : BusinessEvent
    {
        /// <summary>
        /// ActOnItemId takes the item key; RequestId stays null.
        /// </summary>
        public RequestCreateSnappingFrameEvent(BfKey actOnItemId, Transform absoluteTransform, SnappingMode mode = SnappingMode.AbsoluteSnappingPoint) 
            : base(actOnItemId)
        {
            AbsoluteTransform = absoluteTransform;
            Mode = mode;
        }

        public Transform AbsoluteTransform
        {
            get;
            set;
        }

        public SnappingMode Mode
        {
            get;
            set;
        }
    }
}
