/*
 * Hardware-category error keyed by the given id, with no extra data.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.RobotErrors
{
    [Serializable]
    public class RobotOverrideProgramInManualModeError : Error
    {
        public RobotOverrideProgramInManualModeError(BfKey id) : base(id, Category.Hardware) { }
    }
}
