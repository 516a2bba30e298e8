/*
 * Exposes an add-in's weather station view to the host through the IWeatherStation contract. Each
 * member calls the matching WeatherStationAddInView method and returns its result unchanged.
 * Failures are logged at debug level and rethrown as base Exceptions holding only message and
 * stack text. RegisterWeatherEventHandler wraps the host's IWeatherEventHandler contract, so the
 * view can report changed conditions back to the host as WeatherStationData.
 */
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Instruments.Contract;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.AddInSideAdapter
{
    /// <summary>
    /// AddInAdapter marks this type for pipeline discovery. ContractBase lets it cross the
    /// isolation boundary as an IWeatherStation contract.
    /// </summary>
    [AddInAdapter]
    public class WeatherStationViewToContractAdapter : ContractBase, IWeatherStation
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("WeatherStationViewToContractAdapter");
        /// <summary>
        /// Every member forwards here. It is assigned once and never null-checked.
        /// </summary>
        private readonly WeatherStationAddInView _view;

        public bool Alive => _view.Alive;
        public WeatherStationViewToContractAdapter(WeatherStationAddInView view)
        {
            _view = view;
        }

        public bool Connect()
        {
            try
            {
                // The result is the view's. No connection state is kept here, so other calls reach
                // the view regardless of it.
                return _view.Connect();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in WeatherView.Connect", ex);
                throw SerializableException(ex);
            }
        }

        public bool SendsWeatherChangedEvents()
        {
            try
            {
                return _view.SendsWeatherChangedEvents();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in WeatherView.SendsWeatherChangedEvents", ex);
                throw SerializableException(ex);
            }
        }

        public bool CanAcceptSetWeatherCommand()
        {
            try
            {
                return _view.CanAcceptSetWeatherCommand();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in WeatherView.CanAcceptSetWeatherCommand", ex);
                throw SerializableException(ex);
            }
        }

        public bool ReadAndUpdateWeather()
        {
            try
            {
                // Whether an update also reaches a registered handler is decided by the view; the
                // adapter only passes back the flag.
                return _view.ReadAndUpdateWeather();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in WeatherView.ReadAndUpdateWeather", ex);
                throw SerializableException(ex);
            }
        }

        public bool SetWeather(WeatherStationData weather)
        {
            try
            {
                // The weather data goes to the view as given; any range checks happen there.
                return _view.SetWeather(weather);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in WeatherView.SetWeather", ex);
                throw SerializableException(ex);
            }
        }

        public void RegisterWeatherEventHandler(IWeatherEventHandler handlerHostObj)
        {
            try
            {
                // The host contract is wrapped in a view-typed adapter, with a new wrapper made on
                // each registration.
                _view.RegisterWeatherEventHandler(new HostWeatherEventHandlersContractToViewAddInAdapter(handlerHostObj));
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in WeatherView.RegisterWeatherEventHandler", ex);
                throw SerializableException(ex);
            }
        }

        private Exception SerializableException(Exception e)
        {
            // Builds a base Exception from the message and a stack trace: the inner exception's
            // when it has one, otherwise the exception's own. A null trace leaves the message
            // followed by a space.
            return new Exception(e.Message + " " + (e.InnerException?.StackTrace ?? e.StackTrace));
        }
    }

    /// <summary>
    /// Adapts the host's IWeatherEventHandler contract to the WeatherHostEventHandlers view the
    /// add-in calls. The override forwards the data to the contract as received.
    /// </summary>
    public class HostWeatherEventHandlersContractToViewAddInAdapter : WeatherHostEventHandlers
    {
        private readonly IWeatherEventHandler _contract;
        /// <summary>
        /// Creating the ContractHandle acquires a lifetime token that keeps the host contract alive
        /// while this wrapper exists. The field is never read.
        /// </summary>
        private ContractHandle _handle;

        public HostWeatherEventHandlersContractToViewAddInAdapter(IWeatherEventHandler contract)
        {
            _contract = contract;
            _handle = new ContractHandle(contract);
        }

        public override void OnEnvironmentalConditionsChanged(WeatherStationData weather)
        {
            _contract.OnEnvironmentalConditionsChanged(weather);
        }
    }
}
