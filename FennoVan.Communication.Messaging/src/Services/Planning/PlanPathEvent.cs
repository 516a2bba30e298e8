/*
 * Planning event asking for a path between two motions identified by key, on one machine, using
 * feature planning settings.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Interfaces.Settings;

namespace FennoVan.Communication.Messaging.Services.Planning
{
    [Serializable]
    public class PlanPathEvent : ServiceEvent, IPlanningEvent
    {
        /// <summary>
        /// It shares IPlanningEvent and the settings type with FeaturesPlanPathEvent, but it names
        /// a start and an end motion instead of features.
        /// </summary>
        public PlanPathEvent(BfKey startMotion, BfKey endMotion, BfKey machine,
          IFeaturePlanningSettings settings) {
            StartMotion = startMotion;
            EndMotion = endMotion;
            Machine = machine;
            this.Settings = settings;
    }

        public BfKey StartMotion { get; set; }
        public BfKey EndMotion { get; set; }
        public BfKey Machine { get; set; }
        public IFeaturePlanningSettings Settings { get; set; }
    }
}
