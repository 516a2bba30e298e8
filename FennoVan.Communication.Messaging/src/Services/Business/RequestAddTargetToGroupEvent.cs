/*
 * Requests adding a target at a given position to a group, whose key becomes ActOnItemId. The
 * reflector type, tooling type and physical parent are optional, depending on the overload.
 */
using FennoVan.Core.Data.Tools.Tracker;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using System;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestAddTargetToGroupEvent : BusinessEvent
    {
        /// <summary>
        /// Leaves ReflectorType and ToolingType at their type's default and PhysicalParent unset.
        /// </summary>
        public RequestAddTargetToGroupEvent(BfKey group, Transform targetPosition) : base(group)
        {
            TargetPosition = targetPosition;
        }

        public RequestAddTargetToGroupEvent(BfKey group, Transform targetPosition, ReflectorType type, ToolingType toolingType) : base(group)
        {
            TargetPosition = targetPosition;
            ReflectorType = type;
            ToolingType = toolingType;
        }

        /// <summary>
        /// The physical parent comes before the reflector type here, unlike the order of the
        /// properties.
        /// </summary>
        public RequestAddTargetToGroupEvent(BfKey group, Transform targetPosition, BfKey physicalParent, ReflectorType type, ToolingType toolingType) : base(group)
        {
            TargetPosition = targetPosition;
            ReflectorType = type;
            ToolingType = toolingType;
            PhysicalParent = physicalParent;
        }

        public Transform TargetPosition { get; set; }
        public ReflectorType ReflectorType { get; set; }
        public ToolingType ToolingType { get; set; }
        public BfKey PhysicalParent { get; set; }
    }
}
