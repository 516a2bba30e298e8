/*
 * Record of one validation step: timing, errors and warnings, plus a Previous link that forms a
 * per-thread chain built by ValidationInfoContainer.AddInfo.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.StatusObjects;
using System;
using System.Collections.Generic;

namespace LanreFen.FennoVan.Core.Services.Validation
{
    [Serializable]
    public class ValidationInfo
    {
        public string Name { get; set; }

        public TimeSpan StartTime { get; set; } = TimeSpan.Zero;

        public TimeSpan EndTime { get; set; } = TimeSpan.Zero;

        public List<StatusObject> Errors { get; set; } = new List<StatusObject>();

        public List<StatusObject> Warnings { get; set; } = new List<StatusObject>();

        /// <summary>
        /// Only errors count; warnings never make a task invalid.
        /// </summary>
        public bool IsTaskValid => Errors.Count == 0;

        public int ThreadId { get; set; }

        public bool IsPrecondition { get; set; }

        public ValidationInfo Previous { get; set; }

        public BfKey CommandId { get; set; }

        /// <summary>
        /// Walks from Previous, not from this record, to the nearest earlier MotionValidationInfo
        /// and returns its CommandId; if there is none, it returns false and null.
        /// </summary>
        public bool TryFindPreviousMotionId(out BfKey previousId)
        {
            previousId = null;

            var validator = Previous;
            while (validator != null)
            {
                if (validator is MotionValidationInfo info)
                {
                    previousId = info.CommandId;
                    return true;
                }
                validator = validator.Previous;
            }

            return false;
        }
    }
}
