/*
 * A service event that bundles measurement info with a list of points. It overrides the
 * IServiceEventVisitor Accept so visitors receive it typed as MeasurementCloudEvent.
 */
using System.Collections.Generic;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data.Measurements;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
[System.Serializable]
public class MeasurementCloudEvent
    : ServiceEvent
{
    /// <summary>
    /// Info is an interface type, so Newtonsoft.Json can build it from JSON only when type
    /// information or a converter names the concrete class.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    public MeasurementCloudEvent (IMeasurementInfo info, List<Point> points)
    {
        Info = info;
        Points = points;
    }

        public IMeasurementInfo Info { get; set; }
        public List<Point> Points { get; set; }


        public override void Accept(IServiceEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
