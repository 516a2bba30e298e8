/*
 * MotionInvalidError subtype keyed by the motion id, inheriting its Category.Other.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.MotionErrors
{
    [Serializable]
    public class MotionInvalidJointCountMissmatchError : MotionInvalidError
    {
        public MotionInvalidJointCountMissmatchError(BfKey motionId) : base(motionId) { }
    }
}
