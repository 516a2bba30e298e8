/*
 * MotionInvalidError subtype keyed by the motion, inheriting its Category.Other.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.MotionErrors
{
    [Serializable]
    public class MotionInvalidCollidedError : MotionInvalidError
    {
        public MotionInvalidCollidedError(BfKey motionId) : base(motionId) { }
    }
}
