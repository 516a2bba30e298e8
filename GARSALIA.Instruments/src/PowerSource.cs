/*
 * Holds a public list of PowerObject entries, starting with the one passed to the constructor.
 */
using System;
using System.Collections.Generic;

namespace GARSALIA.Instruments
{
    /// <summary>
    /// Holder class for power objects
    /// </summary>
    [Serializable]
    public class PowerSource
    {
        public PowerSource(PowerObject powerObject)
        {
            // The field initializer has already created the list.
            PowerObjects.Add(powerObject);
        }
        public List<PowerObject> PowerObjects = new List<PowerObject>();
    }
}
