using System;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;

namespace GARSALIA.Instruments.HostView
{
    #region Weather - From Host to WeatherStation Interface

    /// <summary>
    /// The weather station is connected through its own Connect method, separately from the
    /// instrument connection.
    /// </summary>
    public abstract class WeatherStationHostView : GARSALIA.Instruments.AddInFramework.IGarsaliaMinorHostView
    {
        /// <summary>
        /// Check if facade is alive by pinging the ViewAddIn
        /// </summary>
        public abstract bool Alive { get; }

        public abstract void InitializeAddInToHostCommunication(System.Action<GARSALIA.Instruments.AddInFramework.HostViewNoticeToApp> msgPush);

        /// <summary>
        /// Connect the WeatherStation
        /// </summary>
        /// <returns></returns>
        public abstract bool Connect();

        /// <summary>
        /// Reads sensors and updates the weather station data
        /// </summary>
        /// <returns></returns>
        public abstract bool ReadAndUpdateWeather();

        /// <summary>
        /// Initialize the weather station with the given parameters.
        /// </summary>
        public abstract bool SetWeather(WeatherStationData weather);

        /// <summary>
        /// Check this first; some stations only measure conditions and do not accept values set by
        /// the host.
        /// </summary>
        public abstract bool CanAcceptSetWeatherCommand();

        /// <summary>
        /// When this returns false, the host must poll ReadAndUpdateWeather, because
        /// OnEnvironmentalConditionsChanged will not be raised.
        /// </summary>
        public abstract bool SendsWeatherChangedEvents();

        public abstract void RegisterWeatherEventHandler(WeatherHostEventHandlers handler);
    }


    /// <summary>
    /// Event handling from Instrument to Host
    /// </summary>
    public abstract class WeatherHostEventHandlers
    {
        /// <summary>
        /// Raised only by stations whose SendsWeatherChangedEvents returns true.
        /// </summary>
        public abstract void OnEnvironmentalConditionsChanged(WeatherStationData weather);
    }

    #endregion // Weather

}
