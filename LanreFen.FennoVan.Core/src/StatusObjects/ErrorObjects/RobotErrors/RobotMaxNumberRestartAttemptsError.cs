/*
 * Hardware-category error keyed by the given id, with no extra data.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.RobotErrors
{
    [Serializable]
    public class RobotMaxNumberRestartAttemptsError : Error
    {
        public RobotMaxNumberRestartAttemptsError(BfKey id) : base(id, Category.Hardware) { }
    }
}
