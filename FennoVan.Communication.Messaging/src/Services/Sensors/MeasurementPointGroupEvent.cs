/*
 * Carries a group of measurement points together with their measurement info.
 */
using LanreFen.FennoVan.Core.Data.Measurements;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
    [System.Serializable]
    public class MeasurementPointGroupEvent : ServiceEvent
    {
        /// <summary>
        /// This property is get-only, so Json.NET writes it through JsonProperty and restores it
        /// through the constructor.
        /// </summary>
        [JsonProperty]
        public IMeasurementInfo Info { get; }

        [JsonProperty]
        public System.Collections.Generic.List<MeasurementPoint> Points { get; }

        [JsonConstructor]
        public MeasurementPointGroupEvent(IMeasurementInfo info, System.Collections.Generic.List<MeasurementPoint> points)
        {
            Info     = info;
            Points = points;
        }

        /// <summary>
        /// Calls the visitor's overload for this exact type.
        /// </summary>
        public override void Accept(Interfaces.IServiceEventVisitor visitor) { visitor.Visit(this); }
    }
}
