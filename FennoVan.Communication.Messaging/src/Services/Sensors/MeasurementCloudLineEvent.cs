/*
 * A service event that bundles measurement info with lines of points, where each line is its own
 * list.
 */
using System.Collections.Generic;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data.Measurements;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
[System.Serializable]
public class MeasurementCloudLineEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public MeasurementCloudLineEvent (IMeasurementInfo info, List<List<Point>> lines)
    {
        Info = info;
        Lines = lines;
    }

        public  IMeasurementInfo Info { get; set; }
        public List<List<Point>> Lines { get; set; }


        /// <summary>
        /// The cast binds the call to the ServiceEvent-typed Visit overload, so this event reaches
        /// visitors as a generic service event, unlike MeasurementCloudEvent.
        /// </summary>
        public override void Accept(IServiceEventVisitor visitor)
        {
            visitor.Visit((ServiceEvent)this);
        }
    }
}
