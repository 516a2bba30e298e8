/*
 * Error keyed by the motion id with Category.Other, which its subclasses inherit.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.MotionErrors
{
    [Serializable]
    public class MotionInvalidError : Error
    {
        public MotionInvalidError(BfKey motionId) : base(motionId, Category.Other) { }
    }
}
