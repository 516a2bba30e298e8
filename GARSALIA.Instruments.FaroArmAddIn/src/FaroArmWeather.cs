/*
 * Reports the arm's temperature to the host as a weather station that can be read but not set.
 * ReadAndUpdateWeather takes the parent's last temperature and passes it to the parent's
 * OnWeatherConditionsUpdate. OnWeatherConditionsChanged forwards full weather data to the handler
 * registered through RegisterWeatherEventHandler.
 */
using GARSALIA.Core;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInView;

namespace GARSALIA.Instruments.FaroArmAddIn
{
    class FaroArmWeather : WeatherStationAddInView
    {
        private WeatherHostEventHandlers _hostWeatherEventHandlers;
        private FaroArmAddIn parent = null;

        //Methods specific to the FaroArm AddIn
        //---------------------------

        public void SetParent(FaroArmAddIn _parent)
        {
            parent = _parent;
        }

        //Base Abstract Instrument Methods
        //--------------------------------

        //--Qc Methods::

        public override bool Connect()
        {
            // Connecting takes no work and always succeeds.
            return true;
        }
        public override bool ReadAndUpdateWeather()
        {
            if (parent == null) return false;  // probably not necessary but..
            double temperature = parent.GetLastTemperature();
            // A reading of exactly -42.0 counts as no valid temperature, so nothing is forwarded
            // and false is returned.
            if (temperature == -42.0) return false;
            parent.OnWeatherConditionsUpdate(temperature);
            return true;
        }
        public override bool SetWeather(WeatherStationData weather)
        {
            // Setting weather is refused, consistent with CanAcceptSetWeatherCommand returning
            // false.
            return false;
        }

        //Query
        public override bool CanAcceptSetWeatherCommand()
        {
            return false;
        }
        //-----
        //Events
        public override bool SendsWeatherChangedEvents()
        {
            return true;
        }
        //------

        //Events
        //-----------------------
        public override void RegisterWeatherEventHandler(WeatherHostEventHandlers handler)
        {
            _hostWeatherEventHandlers = handler;
        }

        //---------------------
        public void OnWeatherConditionsChanged(WeatherStationData weather)
        {
            // Changes are dropped while no handler is registered.
            if (_hostWeatherEventHandlers == null) return;
            _hostWeatherEventHandlers.OnEnvironmentalConditionsChanged(weather);
        }

    }
}
