using System.Collections.Generic;
using System.Collections.Concurrent;

using GARSALIA.Core; 
using GARSALIA.Data;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Any Metro Toy that can be measured should inherit this interface.
    /// IMeasurementTarget is a common interface between PlayMeasurementTarget and GeometryConstruction 
    /// along with any other Toy that can be measured. Alter GetMeasuredToys to add to a list of Toys measured and displayed 
    /// in a measurement dynamic window as one toy in a drawing.
    /// </summary>
    public interface IMeasurementTarget
    {
        /// <summary>
        /// Gives the toy that is actually measured, possibly the implementer itself.
        /// </summary>
        MetrologyBuildingToy GetMeasurementTarget();
        /// <summary>
        /// Pass the recursion guard on when one target contains another, so circular links end
        /// instead of recursing forever.
        /// </summary>
        IList<MetrologyBuildingToy> GetMeasuredToys(RecursionSafety circularSafety = null);
        /// <summary>
        /// Number of measurements now recorded for the target.
        /// </summary>
        int GetMeasurementCount();

        /// <summary>
        /// This is used by the PlayMeasurementTarget.ToLegacyMeasurementMetaData method
        /// to know if it is supposed to set a value to IsCloud... actually not entirely
        /// sure why PlayMeasurementTarget needs that. But this property is to answer to 
        /// the PlayMeasurementTarget about what to return in that situation.
        /// </summary>
        bool SinglePointMeasurement { get; }

        /// <summary>
        /// This class will answer based on whether it can use targets in 
        /// measurement. Certainly not every construction can use targets
        /// (project points construction comes to mind).
        /// </summary>
        bool CanUseTargets { get; } 

        /// <summary>
        /// Implying can use cloud if it can use points, so it would
        /// not need to redefine this method for that sake.
        /// </summary>
        bool CanUseClouds { get; }
    }
}
