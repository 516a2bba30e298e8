/*
 * Planning-category error keyed by the object, with no extra data.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects
{
    [Serializable]
    public class WrongToolTypeError : Error
    {
        public WrongToolTypeError(BfKey objectKey) : base(objectKey, Category.Planning) { }
    }
}
