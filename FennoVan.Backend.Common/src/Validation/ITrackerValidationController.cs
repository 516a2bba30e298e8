/*
 * Validation counterpart of the tracker controller: initialize, lock-on and point-at return error
 * lists, plus checks for an occupied lock-on tool and the locked flag.
 */
using FennoVan.Backend.Common.Controller;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.StatusObjects.ErrorObjects;
using System.Collections.Generic;

namespace FennoVan.Backend.Common.Validation
{
    public interface ITrackerValidationController : ISensorValidationController, IMachineController
    {
        List<Error> InitializeTracker();

        List<Error> LockOnTarget(BfKey target);

        List<Error> PointAt(Point point);

        bool CheckIfLockOnToolIsOccupied(BfKey target);

        bool IsLocked { get; }
    }
}
