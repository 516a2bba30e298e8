/*
 * Exposes an add-in's drive contract to the host as a drive view, forwarding each view call to the
 * contract and catching whatever that call throws. Every operation first goes through
 * ContractAccess, which re-reads the contract's Alive flag, caches it and yields null when the
 * contract reports dead or cannot be reached. The null-conditional call then falls back to false,
 * null or an empty string. Failures become text notices sent through the callback stored by
 * InitializeAddInToHostCommunication rather than exceptions. Events flow the other way:
 * RegisterDriveEventHandler wraps the host's handlers in HostDriveViewToContractHostAdapter, which
 * the add-in calls back and which logs remoting errors instead of passing them on.
 */
using System;
using System.AddIn.Pipeline;
using GARSALIA.Instruments.HostView;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.HostSideAdapter
{
    /// <summary>
    /// The HostAdapter attribute lets the System.AddIn pipeline find this class as the converter
    /// from the drive contract to the host view. The pipeline builds it through the constructor
    /// that takes the contract.
    /// </summary>
    [HostAdapter]
    public class DriveContractToViewHostAdapter : DriveHostView
    {
        #region Readonly & Static Fields
        
        /// <summary>
        /// The only path to the add-in, and it is read only inside ContractAccess, so every use is
        /// preceded by a liveness check.
        /// </summary>
        private readonly Contract.IDrive _contract;
        /// <summary>
        /// Holding the ContractHandle keeps a lifetime token on the contract while this adapter is
        /// reachable, so the add-in side is not released while the host still uses it.
        /// </summary>
        private ContractHandle _contractHandle;
        #endregion

        #region Fields

        /// <summary>
        /// Null until InitializeAddInToHostCommunication runs; while null, every notice is silently
        /// dropped by the ?. invocations.
        /// </summary>
        private Action<AddInFramework.HostViewNoticeToApp> _actionForNoticeToApp;
        
        /// <summary>
        /// Has no initializer, so it is false, and Alive reports false, until the first call
        /// through ContractAccess. Only ContractAccess and OnLostContract write it.
        /// </summary>
        private bool _alive;
        #endregion

        protected InstrumentAction targetSearch;
        protected InstrumentAction driveToPoint;

        #region Properties

        /// <summary>
        /// Returns the cached flag without a remote call, so it reflects the state seen by the most
        /// recent operation.
        /// </summary>
        public override bool Alive => _alive;

        #endregion

		public DriveContractToViewHostAdapter(Contract.IDrive contract)
        {
            _contract = contract;
            _contractHandle = new ContractHandle(contract);
        }

        #region Methods


        /// <summary>
        /// Concepts: 1) We don't want loading of the Contract to have to be
        ///              Too Asynchronous, so we use try/catch, to test if the connection was lost.
        /// </summary>
        private Contract.IDrive ContractAccess
        {
            // Every access costs an extra cross-boundary read of Alive. Because _alive is
            // reassigned from that read each time, a contract that reported false and later
            // reports true is used again. Example: if the add-in returns false, _alive becomes
            // false, the app gets a lost-connectivity notice and null comes back. The next access
            // asks again.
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
                    // When the Alive read itself throws, the stack trace, not the exception
                    // message, becomes the detail text of the notice.
                    return OnLostContract(e.StackTrace);
                }

            }
        }

        /// <summary>
        /// Returns null so callers can chain ?. on the result. Each failed access sends its own
        /// notice, so a dead contract produces one notice per attempted operation.
        /// </summary>
        private Contract.IDrive OnLostContract(string txt)
        {
            _alive = false;
            _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Connectivity Lost With Add-In IDrive Interface, discovered during attempted use" + Environment.NewLine + txt));
            return null;
        }

        /// <summary>
        /// A later call replaces the earlier callback. Call this before other operations, or
        /// failures before it go unreported.
        /// </summary>
        public override void InitializeAddInToHostCommunication(Action<AddInFramework.HostViewNoticeToApp> msgPush)
        {
            _actionForNoticeToApp = msgPush;
        }

        public override void RegisterDriveEventHandler(DriveHostEventHandlers handler)
        {
            try
            {
                // Each call builds a new wrapper, so registering the same handler twice hands the
                // add-in two distinct objects.
                HostDriveViewToContractHostAdapter adapter = new HostDriveViewToContractHostAdapter(handler);
                // If the contract is lost, the wrapper is built but never registered, and only the
                // lost-connectivity notice is sent, not the one below.
                ContractAccess?.RegisterDriveEventHandler(adapter);
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.RegisterDriveEventHandler: " + e.StackTrace));
            }
        }

        public override bool IsPowerLockEnabled()
        {
            try
            {
                // A lost contract gives null, ?. skips the call and ?? maps it to false. So false
                // can mean the add-in answered no, the contract is gone, or the call threw. After
                // the call, Alive separates the lost case from the others.
                return ContractAccess?.IsPowerLockEnabled() ?? false;
            }

            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.IsPowerLockEnabled: " + e.StackTrace));
                return false;
            }
        }

        public override bool HasVideoDrive()
        {
            try
            {
                return ContractAccess?.HasVideoDrive() ?? false;
            }
        
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.HasVideoDrive: " + e.StackTrace));
                return false;
            }
        }

        public override bool PopVideoDrive()
        {
            try
            {
                return ContractAccess?.PopVideoDrive() ?? false;
            }
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.PopVideoDrive: " + e.StackTrace));
                return false;
            }
        }

        public override bool CanDriveToPoint(out InstrumentAction driveToPointParams)
        {
            // Pre-assigned because the out value must be defined when ?. skips the call or the
            // catch runs; in those cases the caller sees null.
            driveToPointParams = null;
            try
            {
               return ContractAccess?.CanDriveToPoint(out driveToPointParams) ?? false;
            }

            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.CanDriveToPoint: " + e.StackTrace));
                return false;
            }
        }

        public override InstrumentAction GetDriveParameters()
        {
            try
            {
                // Returns null both when the contract is lost and when the call throws, so callers
                // must null-check the result.
                return ContractAccess?.GetDriveParameters();
            }

            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.GetDriveParameters: " + e.StackTrace));
                return null;
            }
        }

        public override bool SetDriveParameters(InstrumentAction driveToPointParameters)
        {
            try
            {
                return ContractAccess?.SetDriveParameters(driveToPointParameters) ?? false;
            }

            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.SetDriveParameters: " + e.StackTrace));
                return false;
            }
        }

        public override bool PrepareForDrivenMeasurement()
        {
            try
            {
                return ContractAccess?.PrepareForDrivenMeasurement() ?? false;
            }
        
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.PrepareForDrivenMeasurement: " + e.StackTrace));
                return false;
            }
        }

        public override bool DriveToPoint(InstrumentAction driveToPointParams, GARSALIA.Core.NVector driveToPoint)
        {
            try
            {
                return ContractAccess?.DriveToPoint(driveToPointParams, driveToPoint) ?? false;
            }

            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.DriveToPoint: " + e.StackTrace));
                return false;
            }
        }

        public override bool GetLastDrivenPoint(out GARSALIA.Core.NVector lastDrivenPt)
        {
            // Set to null first so a lost contract or a thrown call leaves the caller with null,
            // alongside a false return.
            lastDrivenPt = null;
            try
            {
                return ContractAccess?.GetLastDrivenPoint(out lastDrivenPt) ?? false;
            }

            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.GetLastDrivenPoint: " + e.StackTrace));
                return false;
            }
        }

        public override bool AbortDriveTo()
        {
            try
            {
                return ContractAccess?.AbortDriveTo() ?? false;
            }
        
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.AbortDriveTo: " + e.StackTrace));
                return false;
            }
        }

        public override bool CanDoTargetSearch(out InstrumentAction targetSearchParams)
        {
            targetSearchParams = null;
            try
            {
                return ContractAccess?.CanDoTargetSearch(out targetSearchParams) ?? false;
            }

            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.CanDoTargetSearch: " + e.StackTrace));
                return false;
            }
        }

        public override InstrumentAction GetTargetSearchParameters()
        {
            try
            {
                return ContractAccess?.GetTargetSearchParameters();
            }
        
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.GetTargetSearchParameters: " + e.StackTrace));
                return null;
            }
        }

        public override bool SetTargetSearchParameters(InstrumentAction targetSearchParameters)
        {
            try
            {
                return ContractAccess?.SetTargetSearchParameters(targetSearchParameters) ?? false;
            }
        
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.SetTargetSearchParameters: " + e.StackTrace));
                return false;
            }
        }

        public override bool DoTargetSearch(InstrumentAction targetSearchParams)
        {
            try
            {
                return ContractAccess?.DoTargetSearch(targetSearchParams) ?? false;
            }
        
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.DoTargetSearch: " + e.StackTrace));
                return false;
            }
        }

        public override bool AbortTargetSearch()
        {
            try
            {
                return ContractAccess?.AbortTargetSearch() ?? false;
            }
        
            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.AbortTargetSearch: " + e.StackTrace));
                return false;
            }
        }

        public override bool HasPowerLock(out string powerLockName)
        {
            // Starts as an empty string rather than null, so on failure callers get "" with a
            // false return.
            powerLockName = "";
            try
            {
                return ContractAccess?.HasPowerLock(out powerLockName) ?? false;
            }

            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.HasPowerLock: " + e.StackTrace));
                return false;
            }
        }

        public override bool TogglePowerLock(bool powerLockOn)
        {
            try
            {
                return ContractAccess?.TogglePowerLock(powerLockOn) ?? false;
            }

            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.TogglePowerLock: " + e.StackTrace));
                return false;
            }
        }

        public override bool CanChangeFace(out string changeFaceName)
        {
            changeFaceName = "";
            try
            {
                return ContractAccess?.CanChangeFace(out changeFaceName) ?? false;
            }

            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.CanChangeFace: " + e.StackTrace));
            }
            // Returning after the catch gives the same false result as the other methods' in-catch
            // returns.
            return false;
        }

        public override bool ChangeFace()
        {
            try
            {
                return ContractAccess?.ChangeFace() ?? false;
            }

            catch (Exception e)
            {
                _actionForNoticeToApp?.Invoke(new AddInFramework.HostViewNoticeToApp(this, "Could not execute IDrive.ChangeFace: " + e.StackTrace));
            }
            return false;
        }

        #endregion

    }

    /// <summary>
    /// Deriving from ContractBase lets this object cross the add-in boundary as a contract, so the
    /// add-in can call into the host's handlers.
    /// </summary>
    public class HostDriveViewToContractHostAdapter : ContractBase, Contract.IDriveEventHandler
    {
        private readonly DriveHostEventHandlers _view;
        /// <summary>
        /// Static, so every wrapper instance shares one logger.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HostAdapters-DriveHostEventHandlers");

        public HostDriveViewToContractHostAdapter(DriveHostEventHandlers view)
        {
            _view = view;
        }

        public void OnPowerLockToggledByInstrument(bool powerLockEnabled)
        {
            try
            {
                // Only RemotingException is caught and logged at debug level; any other exception
                // from the host handler propagates back to the add-in that raised the event.
                _view.OnPowerLockToggledByInstrument(powerLockEnabled);
            }
            catch (System.Runtime.Remoting.RemotingException re)
            {
                logger.Debug("HostDriveViewToContractHostAdapter Remoting Exception thrown in OnPowerLockToggledByInstrument", re);
            }
        }

        public void OnDriveToPointCompleted(bool success)
        {
            try
            {
                _view.OnDriveToPointCompleted(success);
            }
            catch (System.Runtime.Remoting.RemotingException re)
            {
                logger.Debug("HostDriveViewToContractHostAdapter Remoting Exception thrown in OnDriveToPointCompleted", re);
            }
        }

        public void OnTargetSearchCompleted(bool success)
        {
            try
            {
                _view.OnTargetSearchCompleted(success);
            }
            catch (System.Runtime.Remoting.RemotingException re)
            {
                logger.Debug("HostDriveViewToContractHostAdapter Remoting Exception thrown in OnTargetSearchCompleted", re);
            }
        }

    }

}
