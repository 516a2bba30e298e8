/*
 * Presents the arm add-in as a weather station that cannot take set commands: reads are delegated
 * to the parent add-in, and changes reach the host through the registered handler.
 */
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.HexagonRomerAbsoluteAddIn
{
    class HexagonRDSWeather : WeatherStationAddInView
    {
        private WeatherHostEventHandlers _hostWeatherEventHandlers = null;
        private HexagonRomerAbsoluteAddIn parent = null;

        public void SetParent(HexagonRomerAbsoluteAddIn _parent) { parent = _parent; }

        public override bool Connect()
        {
            return true;
        }

        public override bool ReadAndUpdateWeather()
        {
            // Without a parent no read is possible; otherwise the parent updates the weather and
            // this reports success.
            if (parent == null) return false;
            parent.UpdateWeather();
            return true;
        }

        public override bool SetWeather(WeatherStationData weather)
        {
            return false;
        }

        public override bool CanAcceptSetWeatherCommand()
        {
            return false;
        }

        public override bool SendsWeatherChangedEvents()
        {
            return true;
        }

        public override void RegisterWeatherEventHandler(WeatherHostEventHandlers handler)
        {
            _hostWeatherEventHandlers = handler;
        }

        public void OnWeatherConditionsChanged(WeatherStationData weather)
        {
            // Changes are dropped until RegisterWeatherEventHandler has stored a handler.
            if (_hostWeatherEventHandlers == null) return;
            _hostWeatherEventHandlers.OnEnvironmentalConditionsChanged(weather);
        }
    }
}
