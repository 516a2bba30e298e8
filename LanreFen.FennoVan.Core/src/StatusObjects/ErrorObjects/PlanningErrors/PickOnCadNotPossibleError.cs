/*
 * PlanningError with a null key whose Message is composed from a pose type and a failure type.
 * Each message table is indexed by its enum's integer value, so entries must follow the enum
 * order. Example: ModifiedPoses with NoInverseKinematics gives "on modified poses: no inverse
 * kinematics". OriginalPose with Empty gives "on original pose.".
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.PlanningErrors
{
    [Serializable]
    public class PickOnCadNotPossibleError : PlanningError
    {
        public enum PickOnCadErrorType
        {
            Empty,
            NoInverseKinematics,
            CostNotValid
        }

        public enum PickOnCadPoseType
        {
            OriginalPose,
            ModifiedPoses
        }

        private static readonly string[] ErrorTypeToMessage = new[]{
            string.Empty,
            "no inverse kinematics",
            "cost not valid (collision, sensor not visible or occlusion)"
        };

        private static readonly string[] PoseTypeToMessage = new[]{
            "original pose",
            "modified poses"
        };

        public PickOnCadNotPossibleError(PickOnCadPoseType poseType, PickOnCadErrorType errorType) : base(null, ComposeMessage(poseType, errorType)) { }

        private static string ComposeMessage(PickOnCadPoseType pose, PickOnCadErrorType error)
        {
            return $"on {PoseTypeToMessage[(int)pose]}" + (error.Equals(PickOnCadErrorType.Empty) ? "." : $": {ErrorTypeToMessage[(int)error]}");
        }
    }
}
