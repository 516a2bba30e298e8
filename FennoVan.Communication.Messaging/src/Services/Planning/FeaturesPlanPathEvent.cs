/*
 * Planning event asking for a path that covers a list of features, using a given machine, sensor
 * and tool together with feature planning settings.
 */
using System;
using System.Collections.Generic;
using FennoVan.Communication.Messaging.Services;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Interfaces.Settings;

namespace FennoVan.Communication.Messaging.Services.Planning
{
    [Serializable]
    public class FeaturesPlanPathEvent : ServiceEvent, IPlanningEvent
    {
        /// <summary>
        /// All five arguments are stored by reference without checks, so the caller and this event
        /// share the features list and the settings object.
        /// </summary>
        public FeaturesPlanPathEvent(List<BfKey> features, BfKey machine, BfKey sensor, BfKey tool,
          IFeaturePlanningSettings settings) {
            Features = features;
            Machine = machine;
            Sensor = sensor;
            Tool = tool;
            this.Settings = settings;
    }

        public List<BfKey> Features { get; set; }
        public BfKey Machine { get; set; }
        public BfKey Sensor { get; set; }
        public BfKey Tool { get; set; }
        public IFeaturePlanningSettings Settings { get; set; }
    }
}
