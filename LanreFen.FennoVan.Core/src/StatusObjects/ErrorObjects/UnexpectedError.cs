/*
 * General-category error with a null key that keeps the given text as UnexpectedMessage.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects
{
    [Serializable]
    public class UnexpectedError : Error
    {
        public UnexpectedError(string message) : base(null, Category.General)
        {
            UnexpectedMessage = message;
        }

        public string UnexpectedMessage { get; }
    }
}
