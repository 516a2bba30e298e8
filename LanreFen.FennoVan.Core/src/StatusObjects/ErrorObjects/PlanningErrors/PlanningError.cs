/*
 * Planning-category base error with an optional object key and a read-only message, both null when
 * omitted.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.PlanningErrors
{
    [Serializable]
    public class PlanningError : Error
    {
        public readonly string Message;
        
        public PlanningError(BfKey objectKey = null, string message = null) : base(objectKey, Category.Planning)
        {
            Message = message;
        }
    }
}
