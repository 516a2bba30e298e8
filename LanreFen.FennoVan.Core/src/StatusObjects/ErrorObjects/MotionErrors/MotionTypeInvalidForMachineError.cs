/*
 * Planning-category error with a null key and no extra data.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.MotionErrors
{
    [Serializable]
    public class MotionTypeInvalidForMachineError : Error
    {
        public MotionTypeInvalidForMachineError() : base(null, Category.Planning) { }
    }
}
