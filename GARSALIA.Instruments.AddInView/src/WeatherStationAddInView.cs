/*
 * Abstract contract a weather station add-in implements: connect, read or set weather data, and
 * say whether it accepts set commands or raises change events through the registered handler.
 */
using System.AddIn.Pipeline;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.AddInView
{
    [AddInBase]
    public abstract class WeatherStationAddInView
    {
        /// <summary>
        /// Always need to be able to ask if add in running
        /// </summary>
        public bool Alive { get { return true; } }
        public abstract bool Connect();

        public abstract bool ReadAndUpdateWeather();

        public abstract bool SetWeather(WeatherStationData weather);

        public abstract bool CanAcceptSetWeatherCommand();

        public abstract bool SendsWeatherChangedEvents();

        public abstract void RegisterWeatherEventHandler(WeatherHostEventHandlers handler);
    }
}
