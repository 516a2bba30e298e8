/*
 * Requests a touch-up on an item with a machine and tool, optionally given as a joint set or an
 * absolute transform. Each public overload supplies at most one of the two.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;
using System;

namespace FennoVan.Communication.Messaging.Services.Business
{
    [Serializable]
    public class RequestTouchUpEvent : BusinessEvent
    {
        /// <summary>
        /// Callers outside the class cannot use this private constructor; Newtonsoft reaches it
        /// through the attribute and restores all four values.
        /// </summary>
        [JsonConstructor]
        private RequestTouchUpEvent(BfKey actOnItemId, BfKey machine, BfKey tool, 
            JointSet jointSet, Transform absoluteTransform):base(actOnItemId)
        {
            Machine = machine;
            Tool = tool;
            JointSet = jointSet;
            AbsoluteTransform = absoluteTransform;
        }

        public RequestTouchUpEvent(BfKey actOnItemId, BfKey machine, BfKey tool, JointSet jointSet)
            : base(actOnItemId)
        {
            Machine = machine;
            Tool = tool;
            JointSet = jointSet;
        }

        /// <summary>
        /// Leaves JointSet unset; the three-key overload below sets neither value.
        /// </summary>
        public RequestTouchUpEvent(BfKey actOnItemId, BfKey machine, BfKey tool, Transform absoluteTransform)
            : base(actOnItemId)
        {
            Machine = machine;
            Tool = tool;
            AbsoluteTransform = absoluteTransform;
        }

        public RequestTouchUpEvent(BfKey actOnItemId, BfKey machine, BfKey tool)
            : base(actOnItemId)
        {
            Machine = machine;
            Tool = tool;
        }

        public BfKey Machine { get; set; }

        public BfKey Tool { get; set; }

        public JointSet JointSet { get; set; }

        public Transform AbsoluteTransform { get; set; }
    }
}
