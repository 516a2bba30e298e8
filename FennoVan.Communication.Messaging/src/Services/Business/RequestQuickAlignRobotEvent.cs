/*
 * Requests a quick robot alignment from pairs of transforms for the robot given as ActOnItemId;
 * Poses starts as an empty list that callers fill.
 */
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using System;
using System.Collections.Generic;

namespace FennoVan.Communication.Messaging.Services.Business
{
    public class RequestQuickAlignRobotEvent : BusinessEvent
    {
        public RequestQuickAlignRobotEvent(BfKey robot) : base(robot)
        {
        }

        public List<Tuple<Transform, Transform>> Poses { get; set; } =
            new List<Tuple<Transform, Transform>>();
    }
}
