/*
 * Hardware-category error keyed by the given id that also carries a read-only message.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.RobotErrors
{
    [Serializable]
    public class RobotSafetyError : Error
    {
        public RobotSafetyError(BfKey id, string message) : base(id, Category.Hardware)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
