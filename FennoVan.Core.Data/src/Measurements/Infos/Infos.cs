/*
 * Describes measurements: a base record with time, type, 6D flag and text; a tracker variant
 * adding offsets; and a weather record with default ambient conditions.
 */
using System;
using LanreFen.FennoVan.Core.Data.Measurements;
using Newtonsoft.Json;

namespace FennoVan.Core.Data.Measurements.Infos;

[Serializable]
public class MeasurementInfo
{
    public DateTime Time { get; set; }
    public MeasurementType Type { get; set; }
    public bool Is6D { get; set; }
    public string Info { get; set; }
}

[Serializable]
public class WeatherInfo : IWeatherInfo
{
    /// <summary>
    /// The defaults are 20 °C, a humidity fraction of 0.2 and 1013 mbar. An object built through
    /// the JSON constructor keeps these for any field that is missing from the input.
    /// </summary>
    public double Temperature { get; set; } = 20; // [°C]
    public double Humidity { get; set; } = 0.2; // [0 - 1]
    public double Pressure { get; set; } = 1013; // [mbar]

    [JsonConstructor]
    public WeatherInfo()
    {
    }

    /// <summary>
    /// Assigns all three values directly, with no range check.
    /// </summary>
    public WeatherInfo(double temperature, double humidity, double pressure)
    {
        Temperature = temperature;
        Humidity = humidity;
        Pressure = pressure;
    }
}

[Serializable]
public class TrackerMeasurementInfo : MeasurementInfo
{
    public double Offset { get; set; }
    public double RadialOffset { get; set; }
}
