/*
 * Event reporting that the safe motion with the given id has finished, recording either success or
 * the error that ended it.
 */
using System;
using FennoVan.Core.Data.Programs.Motions;
using LanreFen.FennoVan.Core.Framework;
using LanreFen.FennoVan.Core.StatusObjects.ErrorObjects;

namespace FennoVan.Communication.Messaging.Services.Planning.SafeMotion
{
    /// <summary>
    /// An event to notify the completion of a safe motion.
    /// </summary>
    [Serializable]
    public class SafeMotionCompletedEvent : SafeMotionEvent
    {
        public SafeMotionCompletedEvent(Guid safeMotionId, Error error = null) : base(safeMotionId)
        {
            // No error means success. Assigning either true or an Error to Success relies on
            // implicit conversions from both types.
            if (error == null)
            {
                this.Success = true;
            }
            else
            {
                this.Success = error;
            }
        }

        public Success Success { get; set; }
    }
}
