/*
 * A service event that links a sensor key to a list of other keys, with a ClearData flag that
 * neither constructor sets.
 */
using System.Collections.Generic;
using System.Linq;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
[System.Serializable]
public class AssociateMeasurementsEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public AssociateMeasurementsEvent () {
                
            }
        
        /// <summary>
        /// ToList copies the params array. For example, passing sensor, a and b gives a two-item
        /// list, while passing only sensor gives an empty one.
        /// </summary>
        public AssociateMeasurementsEvent(BfKey sensor, params BfKey[] toAssociateWith)
        {
            Sensor = sensor;
            Associations = toAssociateWith.ToList();
        }

        public BfKey Sensor {get; set;}
        public List<BfKey> Associations { get; set; }

        public bool ClearData { get; set; }
    }
}
