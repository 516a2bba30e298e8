/*
 * Planning-category error keyed by the object, optionally wrapping an inner Error passed to the
 * base.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.MotionErrors
{
    [Serializable]
    public class MotionUpdateFailedError : Error
    {
        public MotionUpdateFailedError(BfKey objectKey) : base(objectKey, Category.Planning) { }
        public MotionUpdateFailedError(BfKey objectKey, Error inner) : base(objectKey, inner, Category.Planning) { }
    }
}
