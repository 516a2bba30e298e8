/*
 * Settings message for feature planning: path connection, feature grouping, debug help, and the
 * scan overlap and margin. CalibrationPlanningSettingsChangedEvent derives from it and reuses its
 * copying constructor.
 */
using FennoVan.Communication.Messaging;
using LanreFen.FennoVan.Core.Interfaces.Settings;
using System;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Settings
{
    [Serializable]
    public class FeaturePlanningSettingsChangedEvent : Messaging.Settings.SettingsChangedEvent, IFeaturePlanningSettings
    {
        public bool ConnectPaths { get; set; } = true;
        public bool GroupFeatures { get; set; }
        public bool DebugHelp { get; set; }
        public double MinScanPatchOverlap { get; set; } = 2.0;

        public double ScanMargin { get; set; } = 5;

        /// <summary>
        /// Json.NET uses this constructor when deserializing. The initializer defaults apply first,
        /// and the properties present in the JSON then overwrite them.
        /// </summary>
        [JsonConstructor]
        public FeaturePlanningSettingsChangedEvent(){}

        public FeaturePlanningSettingsChangedEvent(IFeaturePlanningSettings settings)
        {
            ConnectPaths = settings.ConnectPaths;
            GroupFeatures = settings.GroupFeatures;
            DebugHelp = settings.DebugHelp;
            MinScanPatchOverlap = settings.MinScanPatchOverlap;
            ScanMargin = settings.ScanMargin;
        }
    }
}
