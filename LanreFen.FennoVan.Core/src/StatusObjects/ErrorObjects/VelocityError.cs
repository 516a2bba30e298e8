/*
 * Simulation-category error keyed by the joint that records a velocity and a limit; no comparison
 * between them is done here.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects
{
    [Serializable]
    public class VelocityError : Error
    {
        public VelocityError(BfKey jointId, double velocity, double limit) : base(jointId, Category.Simulation)
        {
            Velocity = velocity;
            Limit = limit;
        }

        public double Velocity { get; }

        public double Limit { get; }
    }
}
