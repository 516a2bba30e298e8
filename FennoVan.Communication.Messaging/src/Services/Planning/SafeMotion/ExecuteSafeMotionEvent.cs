using System;
using System.Collections.Generic;
using FennoVan.Core.Data.Programs.Motions;

namespace FennoVan.Communication.Messaging.Services.Planning.SafeMotion
{
    /// <summary>
    /// An event to request the execution of a safe motion.
    /// </summary>
    [Serializable]
    public class ExecuteSafeMotionEvent : SafeMotionEvent
    {
        /// <summary>
        /// The path is stored as given and is not copied. The id ties this request to the
        /// completion event that answers it.
        /// </summary>
        public ExecuteSafeMotionEvent(Guid safeMotionId, List<Motion> path) : base(safeMotionId)
        {
            this.Path = path;
        }

        public List<Motion> Path { get; set; }
    }
}
