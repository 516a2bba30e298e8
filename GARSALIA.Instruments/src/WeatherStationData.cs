/*
 * Groups four WeatherStationValue readings with a source name and type. The constructor gives each
 * reading a fresh invalid value, sets an empty name and st_internal, so no reading is null until a
 * caller replaces the public fields.
 */
using System;

namespace GARSALIA.Instruments
{
    [Serializable]
    public class WeatherStationData
    {
        public enum weatherSourceType
        {
            st_internal, st_manual, st_external
        }

        public string sourceName { get; set; }
        public weatherSourceType sourceType;
        public WeatherStationValue temperature;
        public WeatherStationValue pressure;
        public WeatherStationValue humidity;
        public WeatherStationValue partTemperature;
        public WeatherStationData()
        {
            sourceName = "";
            sourceType = weatherSourceType.st_internal;
            temperature = new WeatherStationValue();
            pressure = new WeatherStationValue();
            humidity = new WeatherStationValue();
            partTemperature = new WeatherStationValue();
        }
    }
}
