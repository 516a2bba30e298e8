/*
 * Planning-category error keyed by the machine id, with no extra data.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects
{
    [Serializable]
    public class WrongMotionTypeError : Error
    {
        public WrongMotionTypeError(BfKey machineId) : base(machineId, Category.Planning) { }
    }
}
