/*
 * Settings message for tracker reflectors and button mappings. Each of the four buttons has an
 * action on release and an action on double press. It is filled with defaults or copied from an
 * ITrackerSettings.
 */
using System;
using FennoVan.Core.Data.Tools.Tracker;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Settings
{
    [Serializable]
    public class TrackerSettingsChangedEvent : Messaging.Settings.SettingsChangedEvent, ITrackerSettings
    {
        /// <summary>
        /// This starts as an empty list, not null, when built with the parameterless constructor.
        /// </summary>
        public List<PredefinedReflector> PredefinedReflectors { get; set; } = new List<PredefinedReflector>();

        /// <summary>
        /// The release actions default to four distinct actions. The double-press actions are left
        /// at the enum's default value.
        /// </summary>
        public TrackerButtonAction AButtonUpAction { get; set; } = TrackerButtonAction.StartMeasurement;
        public TrackerButtonAction AButtonDoubleAction { get; set; }

        public TrackerButtonAction BButtonUpAction { get; set; } = TrackerButtonAction.StopMeasurement;
        public TrackerButtonAction BButtonDoubleAction { get; set; }

        public TrackerButtonAction CButtonUpAction { get; set; } = TrackerButtonAction.DeleteLastPoint;
        public TrackerButtonAction CButtonDoubleAction { get; set; }

        public TrackerButtonAction DButtonUpAction { get; set; } = TrackerButtonAction.NewSmartFeature;
        public TrackerButtonAction DButtonDoubleAction { get; set; }

        [JsonConstructor]
        public TrackerSettingsChangedEvent() { }

        public TrackerSettingsChangedEvent(ITrackerSettings settings)
        {
            // ToList copies the sequence into a new list, so adding or removing here leaves the
            // source collection unchanged. A null source list makes ToList throw.
            PredefinedReflectors = settings.PredefinedReflectors.ToList();
            AButtonUpAction = settings.AButtonUpAction;
            AButtonDoubleAction = settings.AButtonDoubleAction;
            BButtonUpAction = settings.BButtonUpAction;
            BButtonDoubleAction = settings.BButtonDoubleAction;
            CButtonUpAction = settings.CButtonUpAction;
            CButtonDoubleAction = settings.CButtonDoubleAction;
            DButtonUpAction = settings.DButtonUpAction;
            DButtonDoubleAction = settings.DButtonDoubleAction;
        }
    }
}
