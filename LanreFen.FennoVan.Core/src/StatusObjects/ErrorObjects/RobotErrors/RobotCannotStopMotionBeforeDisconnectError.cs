/*
 * Hardware-category error keyed by the id it is given, with no extra data.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.RobotErrors
{
    [Serializable]
    public class RobotCannotStopMotionBeforeDisconnectError : Error
    {
        public RobotCannotStopMotionBeforeDisconnectError(BfKey id) : base(id, Category.Hardware) { }
    }
}
