/*
 * A service event carrying measurement info and a single MeasurementPoint. Both are marked for
 * JSON and are passed through the annotated constructor.
 */
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data.Measurements;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
[System.Serializable]
public class MeasurementPointEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public MeasurementPointEvent (IMeasurementInfo info, MeasurementPoint point)
    {
        Info = info;
        Point = point;
    }

    [Newtonsoft.Json.JsonProperty]
        public IMeasurementInfo Info { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public MeasurementPoint Point { get; set; }
        
        /// <summary>
        /// Passing this typed as MeasurementPointEvent lets overload resolution pick a Visit
        /// overload for that type if the visitor declares one.
        /// </summary>
        public override void Accept(IServiceEventVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
