/*
 * Error keyed by the object, in the Modelling category unless the caller passes another.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects
{
    [Serializable]
    public class TessellationFailedError : Error
    {
        public TessellationFailedError(BfKey objectKey, Category category = Category.Modelling) : base(objectKey, category) { }
    }
}
