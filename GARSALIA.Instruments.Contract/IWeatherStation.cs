/*
 * Weather contract: the host can read, update or set conditions as WeatherStationData, and changes
 * reach it through the IWeatherEventHandler given to RegisterWeatherEventHandler.
 */
using System.AddIn.Contract;

namespace GARSALIA.Instruments.Contract
{
    public interface IWeatherStation : IContract
    {
        bool Alive { get; }
        bool Connect();
        bool SendsWeatherChangedEvents();
        bool CanAcceptSetWeatherCommand();
        bool ReadAndUpdateWeather();
        bool SetWeather(WeatherStationData weather);
        void RegisterWeatherEventHandler(IWeatherEventHandler handlerHostObj);
    }

    public interface IWeatherEventHandler : IContract
    {
        void OnEnvironmentalConditionsChanged(WeatherStationData weather);
    }
}
