/*
 * Exposes an add-in's weather station contract to the host as a weather station view. Each call is
 * guarded by ContractAccess, which re-checks the contract's Alive flag and returns null when the
 * contract is dead or unreachable. Failed calls return false and send a notice through the
 * host-supplied callback. Environmental-condition events come back from the add-in through
 * HostWeatherViewToContractHostAdapter.
 */
using System;
using System.AddIn.Pipeline;
using GARSALIA.Instruments.HostView;
using GARSALIA.Logging;
namespace GARSALIA.Instruments.HostSideAdapter
{
    /// <summary>
    /// Marks this class for the System.AddIn pipeline as the host-side adapter from IWeatherStation
    /// to the view.
    /// </summary>
    [HostAdapter]
    public class WeatherStationContractToViewHostAdapter : WeatherStationHostView
    {
        #region Readonly & Static Fields
        
        private readonly Contract.IWeatherStation _contract;
        /// <summary>
        /// Keeps the contract's lifetime token held while this adapter is alive.
        /// </summary>
        private ContractHandle _contractHandle;
        #endregion

        #region Fields

        /// <summary>
        /// Null until InitializeAddInToHostCommunication; until then notices are discarded.
        /// </summary>
        private Action<AddInFramework.HostViewNoticeToApp> _actionForNoticeToApp;
        
        /// <summary>
        /// This is true until the first call through ContractAccess, and it is updated only by
        /// those calls.
        /// </summary>
        private bool _alive = true;
        #endregion
	
        #region Properties

        /// <summary>
        /// Reads the cached flag only, with no call across the boundary.
        /// </summary>
        public override bool Alive => _alive;

        #endregion

        public WeatherStationContractToViewHostAdapter(Contract.IWeatherStation contract)
        {
            _contract = contract;
            _contractHandle = new ContractHandle(contract);
        }

        #region Methods


        /// <summary>
        /// Concepts: 1) We don't want loading of the Contract to have to be
        ///              Too Asynchronous, so we use try/catch, to test if the connection was lost.
        /// </summary>
        private Contract.IWeatherStation ContractAccess
        {
            // Reassigns _alive from the add-in on every access, so recovery is picked up on the
            // next call. Any exception during that read is reported as lost connectivity.
            get
            {
                try
                {
                    _alive = _contract.Alive;
                    //Drive real communication through the "Alive" property, not the "AInstrument.IsModelUsable" property
                    return Alive ? _contract : OnLostContract("Contract still accessible, but claims to be non-functional");
                }
                catch (Exception e)
                {
                    return OnLostContract(e.StackTrace);
                }

            }
        }

        private Contract.IWeatherStation OnLostContract(string txt)
        {
            _alive = false;
            // One notice per failed access; the null return makes the caller's ?. skip the
            // operation.
            _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Connectivity Lost With Add-In IWeatherStation Interface, discovered during attempted use" + Environment.NewLine + txt));
            return null;
        }

        public override void InitializeAddInToHostCommunication(Action<AddInFramework.HostViewNoticeToApp> msgPush)
        {
            _actionForNoticeToApp = msgPush;
        }

        public override bool Connect()
        {
            try
            {
                // False means a refusal, a lost contract or an exception; Alive afterwards singles
                // out the lost case.
                return ContractAccess?.Connect() ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IWeatherStation.Connect: " + e.StackTrace));
                return false;
            }
        }

        public override bool ReadAndUpdateWeather()
        {
            try
            {
                return ContractAccess?.ReadAndUpdateWeather() ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IWeatherStation.ReadAndUpdateWeather: " + e.StackTrace));
                return false;
            }
        }

        public override bool SetWeather(WeatherStationData weather)
        {
            try
            {
                // The weather data is passed through unchanged. A false result gives no sign of
                // which failure occurred.
                return ContractAccess?.SetWeather(weather) ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IWeatherStation.SetWeather: " + e.StackTrace));
                return false;
            }
        }

        public override bool CanAcceptSetWeatherCommand()
        {
            try
            {
                return ContractAccess?.CanAcceptSetWeatherCommand() ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IWeatherStation.CanAcceptSetWeatherCommand: " + e.StackTrace));
                return false;
            }
        }

        public override bool SendsWeatherChangedEvents()
        {
            try
            {
                return ContractAccess?.SendsWeatherChangedEvents() ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IWeatherStation.SendsWeatherChangedEvents: " + e.StackTrace));
                return false;
            }
        }

        public override void RegisterWeatherEventHandler(WeatherHostEventHandlers handler)
        {
            try
            {
                // Each call wraps the handler anew. If the contract is lost, the wrapper is never
                // handed over.
                HostWeatherViewToContractHostAdapter adapter = new HostWeatherViewToContractHostAdapter(handler);
                ContractAccess?.RegisterWeatherEventHandler(adapter);
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not register WeatherHostEventHandlers: " + e.StackTrace));
            }
        }
        #endregion
 
    }

    /// <summary>
    /// Being a ContractBase lets the add-in hold this object and call into the host's weather
    /// handlers.
    /// </summary>
    public class HostWeatherViewToContractHostAdapter: ContractBase, Contract.IWeatherEventHandler
    {
        private readonly WeatherHostEventHandlers _view;
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HostAdapters-WeatherHostEventHandlers");
        public HostWeatherViewToContractHostAdapter(WeatherHostEventHandlers view)
        {
            _view = view;
        }

        public void OnEnvironmentalConditionsChanged(WeatherStationData weather)
        {
            try
            {
                // RemotingException is logged at debug level and swallowed; other exceptions
                // propagate back to the add-in.
                _view.OnEnvironmentalConditionsChanged(weather);
                
            }
            catch (System.Runtime.Remoting.RemotingException re)
            {
                logger.Debug("HostWeatherViewToContractHostAdapter Remoting Exception thrown in OnEnvironmentalConditionsChanged", re);
            }
        }
    }
}
