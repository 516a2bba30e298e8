using GARSALIA.Core;
using System;
using System.Security.Permissions;

namespace GARSALIA.Instruments
{ // Depth on the newer DXXX level sensors can only be measured up to 1.5mm at time because of its measuring range 
  // With a 3rd party sensor we are able to measure more than 1.5mm but with a lower resolution
  // Level Meas will have in its results value X and Y, in this way we can distinguish between the two sensors  
  [Serializable()]
    public class LevelData
    {
        /// <summary>
        /// The default is an empty string, never null.
        /// </summary>
        public String sourceName { get; set; }
        public bool isInternal { get; set; }
        public double levelX { get; set; }
        /// <summary>
        /// This stays null when the source reports only one axis, which is how the two sensor kinds
        /// are told apart.
        /// </summary>
        public double? levelY { get; set; }

        // true if mean of the level samples are inside the range specified by SensorRange
        public bool inRange { get; set; }

        // true if the mean of the level samples exceeds the level alert threshold
        public bool thresholdExceeded { get; set; }

        public LevelData()
        {
            sourceName = "";
            isInternal = true;
            levelX = 0;
            levelY = null;
            inRange = true;
            thresholdExceeded = false;
        }
    }
}
