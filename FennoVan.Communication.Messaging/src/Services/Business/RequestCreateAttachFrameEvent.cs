/*
 * Business event asking for a new attach frame at an absolute transform on the given item, with an
 * AttachMode saying how it attaches.
 */
using LanreFen.FennoVan.Core.Data;
using FennoVan.Core.Data.Primitives;
using LanreFen.FennoVan.Core.Math;
using System;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestCreateAttachFrameEvent : BusinessEvent
    {
        /// <summary>
        /// Where the new attach frame should go
        /// </summary>
        public Transform AbsoluteTransform { get; set; }

        public AttachMode Mode { get; set; }

        #region Constructors

        /// <summary>
        /// Callers that leave out the mode argument get AttachMode.OriginOnly.
        /// </summary>
        public RequestCreateAttachFrameEvent(BfKey actOnItemId, Transform absoluteTransform, AttachMode mode = AttachMode.OriginOnly) : base(actOnItemId)
        {
            AbsoluteTransform = absoluteTransform;
            Mode = mode;
        }
        #endregion Constructors
    }
}
