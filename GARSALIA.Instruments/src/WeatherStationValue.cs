/*
 * Pairs a reading with a validity flag. Setting Value marks it valid, SetInvalid clears only the
 * flag and keeps the last number, and a new instance starts invalid at 0.0.
 */
using System;

namespace GARSALIA.Instruments
{
    [Serializable]
    public class WeatherStationValue
    {
        public bool isValid { get; private set; }
        private double weatherValue;
        public double Value
        {
            get
            {
                return weatherValue;
            }
            set
            {
                weatherValue = value;
                isValid = true;
            }
        }
        public void SetInvalid()
        {
            isValid = false;
        }
        public WeatherStationValue()
        {
            isValid = false;
            weatherValue = 0.0;
        }
    }
}
