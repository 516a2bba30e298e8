/*
 * Holds observations under a target: observations are collected from child toys, including those
 * inside containers, and the parent supplies the target.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// This class corresponds to instrument observations
    /// </summary>
    [Serializable()]
    public class ObservationBucket : MetrologyBuildingToy
    {
        public List<Observation> GetObservations()
        {
            return GetSpecificChildToysAndDrillContainers<Observation>();
        }

        public TargetToy GetTarget()
        {
            // Yields null when the parent is absent or not a TargetToy.
            return GetParent() as TargetToy;
        }

    }
}
