/*
 * Hardware-category error keyed by the given id, no extra data.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.RobotErrors
{
    [Serializable]
    public class RobotInErrorStateError : Error
    {
        public RobotInErrorStateError(BfKey id) : base(id, Category.Hardware) { }
    }
}
