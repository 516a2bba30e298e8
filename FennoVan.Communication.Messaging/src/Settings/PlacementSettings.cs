/*
 * Two planning settings messages. The first extends feature planning with calibration pose
 * generation and backlash avoidance. The second carries the safe-path switch, which is on by
 * default.
 */
using LanreFen.FennoVan.Core.Interfaces.Settings;
using LanreFen.FennoVan.Core.Math;
using System;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Settings
{
    [Serializable]
    public class CalibrationPlanningSettingsChangedEvent : Messaging.Settings.FeaturePlanningSettingsChangedEvent, ICalibrationPlanningSettings
    {
        /// <summary>
        /// Thirty poses are generated by default, and backlash avoidance starts off with an offset
        /// of BfMath.D2R applied to 2.
        /// </summary>
        public int NumPosesToAutoGenerate { get; set; } = 30;
        public bool UseBacklashAvoidance { get; set; }
        public double BacklashAvoidanceOffset { get; set; } = BfMath.D2R(2);

        [JsonConstructor]
        public CalibrationPlanningSettingsChangedEvent(){}

        /// <summary>
        /// The base constructor copies the feature planning fields first, and this body then adds
        /// the calibration fields.
        /// </summary>
        public CalibrationPlanningSettingsChangedEvent(ICalibrationPlanningSettings settings) : base(settings)
        {
            NumPosesToAutoGenerate = settings.NumPosesToAutoGenerate;
            UseBacklashAvoidance = settings.UseBacklashAvoidance;
            BacklashAvoidanceOffset = settings.BacklashAvoidanceOffset;
        }
    }

    [Serializable]
    public class PlanningSettingsChangedEvent : Messaging.Settings.SettingsChangedEvent, IPlanningSettings
    {
        public bool EnableSafePaths { get; set; } = true;

        [JsonConstructor]
        public PlanningSettingsChangedEvent() { }

        public PlanningSettingsChangedEvent(IPlanningSettings settings)
        {
            EnableSafePaths = settings.EnableSafePaths;
        }
    }
}
