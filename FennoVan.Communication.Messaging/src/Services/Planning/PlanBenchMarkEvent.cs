/*
 * Planning request asking for a benchmark run on the machine identified by the given key.
 */
using FennoVan.Core.Data;
using Newtonsoft.Json;
using LanreFen.FennoVan.Core.Data;
using System;

namespace FennoVan.Communication.Messaging.Services.Planning
{
    [System.Serializable]
    public class PlanBenchMarkEvent : ServiceEvent, IPlanningEvent
    {

        public PlanBenchMarkEvent(BfKey machine)
        {
            Machine = machine;
        }

        public BfKey Machine { get; set; }

    }
}
