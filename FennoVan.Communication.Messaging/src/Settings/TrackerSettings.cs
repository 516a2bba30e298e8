/*
 * Declares tracker settings: a list of predefined reflectors and one configurable action per
 * button, A to D, for both release and double press. Actions come from the TrackerButtonAction
 * enum, whose Description attributes carry display text.
 */
using FennoVan.Core.Data.Tools.Tracker;
using System.Collections.Generic;
using System.ComponentModel;

namespace FennoVan.Communication.Messaging.Settings
{
    /// <summary>
    /// Settings for Tracker button actions.
    /// </summary>
    public interface ITrackerSettings
    {
        /// <summary>
        /// Predefined reflectors; meant to hold the properties of the various reflectors that may be used during measurements.
        /// </summary>
        List<PredefinedReflector> PredefinedReflectors { get; set; }

        /// <summary>
        /// Up actions, one per button; the double-press set below mirrors them.
        /// </summary>
        TrackerButtonAction AButtonUpAction { get; set; }
        TrackerButtonAction BButtonUpAction { get; set; }
        TrackerButtonAction CButtonUpAction { get; set; }
        TrackerButtonAction DButtonUpAction { get; set; }

        TrackerButtonAction AButtonDoubleAction { get; set; }
        TrackerButtonAction BButtonDoubleAction { get; set; }
        TrackerButtonAction CButtonDoubleAction { get; set; }
        TrackerButtonAction DButtonDoubleAction { get; set; }
    }

    /// <summary>
    /// None is zero, so an unset action is None.
    /// </summary>
    public enum TrackerButtonAction
    {
        /// <summary>
        /// Each Description holds a spaced display name that reflection-based code can read.
        /// </summary>
        [Description("None")]
        None,

        [Description("Start Measurement")]
        StartMeasurement,

        [Description("Stop Measurement")]
        StopMeasurement,

        [Description("Delete Last Point")]
        DeleteLastPoint,

        [Description("New Smart Feature")]
        NewSmartFeature,

        [Description("Next Smart Feature")]
        NextSmartFeature,

        [Description("Previous Smart Feature")]
        PreviousSmartFeature
    }
}
