/*
 * MotionInvalidError subtype keyed by the motion, inheriting its Category.Other.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.MotionErrors
{
    [Serializable]
    public class MotionInvalidToolMissmatchError : MotionInvalidError
    {
        public MotionInvalidToolMissmatchError(BfKey motionId) : base(motionId) { }
    }
}
