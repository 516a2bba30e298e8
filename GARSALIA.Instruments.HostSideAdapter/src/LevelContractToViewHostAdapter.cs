/*
 * Exposes an add-in's level contract to the host as a level view, with the same guarded forwarding
 * used for the other instruments. ContractAccess re-reads the contract's Alive flag before each
 * call, caches it, and returns null on a dead or unreachable contract. Each method then maps that
 * null to false, null, "" or zero readings. Errors are turned into notices through the callback
 * from InitializeAddInToHostCommunication. Level-change and measurement events reach the host
 * through HostLevelViewToContractHostAdapter, which RegisterLevelEventHandler hands to the add-in.
 */
using System;
using System.AddIn.Pipeline;
using GARSALIA.Instruments.HostView;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.HostSideAdapter
{
    /// <summary>
    /// Marks this class for the System.AddIn pipeline as the host-side converter from ILevel to the
    /// level view; the pipeline constructs it with the contract.
    /// </summary>
    [HostAdapter]
    public class LevelContractToViewHostAdapter : LevelHostView
    {
        #region Readonly & Static Fields

        /// <summary>
        /// Read only inside ContractAccess, so no call reaches the add-in without a liveness check
        /// first.
        /// </summary>
        private readonly Contract.ILevel _contract;
        /// <summary>
        /// Keeps a lifetime token on the contract for as long as this adapter lives, so the add-in
        /// side stays available.
        /// </summary>
        private ContractHandle _contractHandle;
        #endregion

        #region Fields

        /// <summary>
        /// Notices are dropped while this is null, that is, before
        /// InitializeAddInToHostCommunication.
        /// </summary>
        private Action<AddInFramework.HostViewNoticeToApp> _actionForNoticeToApp;

        /// <summary>
        /// Starts true, so Alive reports true before any operation has actually checked the add-in.
        /// </summary>
        private bool _alive = true;
        #endregion

        #region Properties

        /// <summary>
        /// Cached value, with no remote call; it changes only when an operation goes through
        /// ContractAccess.
        /// </summary>
        public override bool Alive => _alive;

        #endregion

        #region Constructor

        public LevelContractToViewHostAdapter(Contract.ILevel contract)
        {
            _contract = contract;
            _contractHandle = new ContractHandle(contract);
        }
        #endregion

        #region Methods


        /// <summary>
        /// Concepts: 1) We don't want loading of the Contract to have to be
        ///              Too Asynchronous, so we use try/catch, to test if the connection was lost.
        /// </summary>
        private Contract.ILevel ContractAccess
        {
            // Re-asks the add-in on every access and overwrites _alive with the answer. A contract
            // that reported false is therefore used again once it reports true.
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
                    // An exception while reading Alive is treated as lost connectivity, with the
                    // stack trace as the notice detail.
                    return OnLostContract(e.StackTrace);
                }

            }
        }

        /// <summary>
        /// Sends one notice per failed access and returns null for the callers' ?. chains.
        /// </summary>
        private Contract.ILevel OnLostContract(string txt)
        {
            _alive = false;
            _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Connectivity Lost With Add-In ILevel Interface, discovered during attempted use" + Environment.NewLine + txt));
            return null;
        }

        /// <summary>
        /// Replaces any earlier callback.
        /// </summary>
        public override void InitializeAddInToHostCommunication(Action<AddInFramework.HostViewNoticeToApp> msgPush)
        {
            _actionForNoticeToApp = msgPush;
        }

        public override bool Connect()
        {
            try
            {
                // False here covers three cases: a refused connection, a lost contract and an
                // exception. Alive afterwards tells the lost case apart.
                return ContractAccess?.Connect() ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute ILevel.Connect: " + e.StackTrace));
                return false;
            }
        }

        public override string GetLevelName()
        {
            try
            {
                // Both a lost contract and a thrown call yield "", which callers cannot tell from
                // a genuinely empty name.
                return ContractAccess?.GetLevelName() ?? "";
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute ILevel.GetLevelName: " + e.StackTrace));
                return "";
            }
        }

        public override bool CanMeasureLevel(out InstrumentAction measureLevelParams)
        {
            // Pre-assigned so the out value is null when ?. skips the call or the catch runs.
            measureLevelParams = null;
            try
            {
                return ContractAccess?.CanMeasureLevel(out measureLevelParams) ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute ILevel.CanMeasureLevel: " + e.StackTrace));
                return false;
            }
        }

        public override InstrumentAction GetLevelMeasureParameters()
        {
            try
            {
                // Null on loss or failure; callers must check it.
                return ContractAccess?.GetLevelMeasureParameters();
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute ILevel.GetLevelMeasureParameters: " + e.StackTrace));
                return null;
            }
        }

        public override bool SetLevelMeasureParameters(InstrumentAction driveToPointParameters)
        {
            try
            {
                return ContractAccess?.SetLevelMeasureParameters(driveToPointParameters) ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute ILevel.SetLevelMeasureParameters: " + e.StackTrace));
                return false;
            }
        }

        public override bool MeasureLevel(InstrumentAction measureLevelParams)
        {
            try
            {
                return ContractAccess?.MeasureLevel(measureLevelParams) ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute ILevel.MeasureLevel: " + e.StackTrace));
                return false;
            }
        }

        public override bool AbortMeasureLevel()
        {
            try
            {
                return ContractAccess?.AbortMeasureLevel() ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute ILevel.AbortMeasureLevel: " + e.StackTrace));
                return false;
            }
        }

        public override bool CanMonitorLevel(out InstrumentAction monitorLevelParams)
        {
            monitorLevelParams = null;
            try
            {
                return ContractAccess?.CanMonitorLevel(out monitorLevelParams) ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute ILevel.CanMonitorLevel: " + e.StackTrace));
                return false;
            }
        }

        public override InstrumentAction GetLevelMonitorParameters()
        {
            try
            {
                return ContractAccess?.GetLevelMonitorParameters();
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute ILevel.GetLevelMonitorParameters: " + e.StackTrace));
                return null;
            }
        }

        public override bool SetLevelMonitorParameters(InstrumentAction levelMonitorParameters)
        {
            try
            {
                return ContractAccess?.SetLevelMonitorParameters(levelMonitorParameters) ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute ILevel.SetLevelMonitorParameters: " + e.StackTrace));
                return false;
            }
        }

        public override bool StartLevelMonitor(InstrumentAction monitorLevelParams)
        {
            try
            {
                return ContractAccess?.StartLevelMonitor(monitorLevelParams) ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute ILevel.StartLevelMonitor: " + e.StackTrace));
                return false;
            }
        }

        public override bool AbortLevelMonitor()
        {
            try
            {
                return ContractAccess?.AbortLevelMonitor() ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute ILevel.AbortLevelMonitor: " + e.StackTrace));
                return false;
            }
        }

        public override bool HasLevelCompensation(string forThisModelID)
        {
            try
            {
                // The model id is passed through unchanged; any check on it happens in the add-in.
                return ContractAccess?.HasLevelCompensation(forThisModelID) ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute ILevel.HasLevelCompensation: " + e.StackTrace));
                return false;
            }
        }

        public override bool IsLevelCompOn()
        {
            try
            {
                return ContractAccess?.IsLevelCompOn() ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute ILevel.IsLevelCompOn: " + e.StackTrace));
                return false;
            }
        }

        public override bool ToggleLevelCompensation(bool on)
        {
            try
            {
                return ContractAccess?.ToggleLevelCompensation(on) ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute ILevel.ToggleLevelCompensation: " + e.StackTrace));
                return false;
            }
        }

        public override bool SendsLevelChangedEvents()
        {
            try
            {
                return ContractAccess?.SendsLevelChangedEvents() ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute ILevel.SendsLevelChangedEvents: " + e.StackTrace));
                return false;
            }
        }

        public override bool ReadLevel(out double levelX, out double levelY)
        {
            // Zeroed first so failure paths leave defined values. A false return with 0.0, 0.0
            // looks like a level reading, so callers must check the return value before using
            // them.
            levelX = 0.0;
            levelY = 0.0;

            try
            {
                return ContractAccess?.ReadLevel(out levelX, out levelY) ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute ILevel.ReadLevel: " + e.StackTrace));
                return false;
            }
        }

        public override void RegisterLevelEventHandler(LevelHostEventHandlers handler)
        {
            try
            {
                // A new wrapper per call, so repeated registration gives the add-in separate
                // objects for the same handler.
                HostLevelViewToContractHostAdapter adapter = new HostLevelViewToContractHostAdapter(handler);
                // On a lost contract nothing is registered, and only the lost-connectivity notice
                // is sent.
                ContractAccess?.RegisterLevelEventHandler(adapter);
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not register LevelHostEventHandlers: " + e.StackTrace));
            }
        }
        #endregion

    }

    /// <summary>
    /// Passed across the boundary as a contract so the add-in can raise level events into the host
    /// view.
    /// </summary>
    public class HostLevelViewToContractHostAdapter : ContractBase, Contract.ILevelEventHandler
    {
        private readonly LevelHostEventHandlers _view;
        /// <summary>
        /// Shared by all instances.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HostAdapters-LevelHostEventHandlers");

        public HostLevelViewToContractHostAdapter(LevelHostEventHandlers view)
        {
            _view = view;
        }

        public void OnLevelChanged(LevelData levelData)
        {
            try
            {
                // Only remoting failures are caught and logged at debug level; other exceptions
                // from the view return to the add-in.
                _view.OnLevelChanged(levelData);
            }
            catch (System.Runtime.Remoting.RemotingException re)
            {
                logger.Debug("HostLevelViewToContractHostAdapter Remoting Exception thrown in OnLevelChanged", re);
            }
        }

        public void OnLevelMeasurement(GARSALIA.Core.NTransform levelMeas)
        {
            try
            {
                _view.OnLevelMeasurement(levelMeas);
            }
            catch (System.Runtime.Remoting.RemotingException re)
            {
                logger.Debug("HostLevelViewToContractHostAdapter Remoting Exception thrown in OnLevelMeasurement", re);
            }
        }
    }

}
