/*
 * A service event carrying a sensor key and the keys it is now associated with. The parameterless
 * JsonConstructor leaves both unset for the serializer to fill.
 */
using System.Collections.Generic;
using System.Linq;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
    /// <summary>
    ///     informs the presenters, that the association changed
    /// </summary>
    [System.Serializable]
    public class FeatureAssociationsChangedEvent
        : ServiceEvent
    {
        [Newtonsoft.Json.JsonConstructor]
        public FeatureAssociationsChangedEvent()
        {
        }

        /// <summary>
        /// ToList builds a new list from the params array, so later changes to the caller's array
        /// do not reach Associations. Passing no keys gives an empty list.
        /// </summary>
        public FeatureAssociationsChangedEvent(BfKey sensor, params BfKey[] toAssociateWith)
        {
            Sensor = sensor;
            Associations = toAssociateWith.ToList();
        }

        public BfKey Sensor { get; set; }
        public List<BfKey> Associations { get; set; }
    }
}
