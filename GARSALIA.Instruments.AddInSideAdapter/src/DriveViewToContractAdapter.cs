/*
 * Exposes an add-in's drive view to the host through the IDrive contract. Each contract call runs
 * the matching DriveAddInView method and returns its result and out values unchanged. A failure is
 * logged at debug level, then rethrown as a base Exception built by SerializableException, so only
 * message and stack text cross the boundary. Events run the other way: RegisterDriveEventHandler
 * wraps the host's IDriveEventHandler contract in
 * HostDriveEventHandlersContractToViewAddInAdapter. The view calls that wrapper to report power
 * lock toggles and finished drives and target searches back to the host.
 */
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Instruments.Contract;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.AddInSideAdapter
{
    /// <summary>
    /// AddInAdapter marks this type for discovery by the add-in pipeline. Deriving from
    /// ContractBase lets it be handed across the isolation boundary as an IDrive contract.
    /// </summary>
    [AddInAdapter]
    public class DriveViewToContractAdapter : ContractBase, IDrive
    {
        /// <summary>
        /// One static logger is shared by every instance; it records failures at debug level only,
        /// just before they are rethrown.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("DriveViewToContractAdapter");

        /// <summary>
        /// The wrapped view that every member forwards to. The constructor stores it without a null
        /// check, so a null view would fail on the first call.
        /// </summary>
        private readonly DriveAddInView _view;
        protected InstrumentAction targetSearch;
        protected InstrumentAction driveToPoint;

        /// <summary>
        /// Liveness is read from the view on each access; the adapter keeps no state of its own for
        /// it.
        /// </summary>
        public bool Alive => _view.Alive;

        public DriveViewToContractAdapter(DriveAddInView view)
        {
            _view = view;
        }

        public void RegisterDriveEventHandler(IDriveEventHandler handler)
        {
            try
            {
                // The host handler arrives as a contract, so it is wrapped in a view-typed adapter
                // before the view sees it. Each call creates a new wrapper, and what happens to an
                // earlier registration is up to the view.
                _view.RegisterDriveEventHandler(new HostDriveEventHandlersContractToViewAddInAdapter(handler));
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.RegisterDriveEventHandler", ex);
                // The logger gets the original exception whole. Only its message and a stack trace
                // travel on: its type and inner exceptions are dropped when SerializableException
                // replaces it.
                throw SerializableException(ex);
            }
        }

        public bool IsPowerLockEnabled()
        {
            try
            {
                // The flag is the view's answer as given; the adapter adds no caching, so each
                // call asks the view again.
                return _view.IsPowerLockEnabled();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.IsPowerLockEnabled", ex);
                throw SerializableException(ex);
            }
        }

        public bool HasVideoDrive()
        {
            try
            {
                return _view.HasVideoDrive();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.HasVideoDrive", ex);
                throw SerializableException(ex);
            }
        }

        public bool PopVideoDrive()
        {
            try
            {
                return _view.PopVideoDrive();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.PopVideoDrive", ex);
                throw SerializableException(ex);
            }
        }

        public bool CanDriveToPoint(out InstrumentAction driveToPointParams)
        {
            try
            {
                // The out value is whatever the view assigns. If the view throws, the method
                // leaves through the rethrow and the caller never receives it.
                return _view.CanDriveToPoint(out driveToPointParams);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.CanDriveToPoint", ex);
                throw SerializableException(ex);
            }
        }

        public InstrumentAction GetDriveParameters()
        {
            try
            {
                return _view.GetDriveParameters();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.GetDriveParameters", ex);
                throw SerializableException(ex);
            }
        }

        public bool SetDriveParameters(InstrumentAction driveToPointParameters)
        {
            try
            {
                // The parameters go to the view unchanged, and the returned flag is the view's
                // own; any checking of the values happens there.
                return _view.SetDriveParameters(driveToPointParameters);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.SetDriveParameters", ex);
                throw SerializableException(ex);
            }
        }

        public bool PrepareForDrivenMeasurement()
        {
            try
            {
                return _view.PrepareForDrivenMeasurement();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.PrepareForDrivenMeasurement", ex);
                throw SerializableException(ex);
            }
        }

        public bool DriveToPoint(InstrumentAction driveToPointParams, NVector driveToPoint)
        {
            try
            {
                // The action parameters and target point pass straight to the view. The registered
                // handler's OnDriveToPointCompleted is the route by which a drive outcome can
                // reach the host.
                return _view.DriveToPoint(driveToPointParams, driveToPoint);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.DriveToPoint", ex);
                throw SerializableException(ex);
            }
        }

        public bool GetLastDrivenPoint(out NVector lastDrivenPt)
        {
            try
            {
                return _view.GetLastDrivenPoint(out lastDrivenPt);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.GetLastDrivenPoint", ex);
                throw SerializableException(ex);
            }
        }

        public bool AbortDriveTo()
        {
            try
            {
                // Abort goes to the view like any other call, with the same logging and rethrow on
                // failure.
                return _view.AbortDriveTo();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.AbortDriveTo", ex);
                throw SerializableException(ex);
            }
        }

        public bool CanDoTargetSearch(out InstrumentAction targetSearchParams)
        {
            try
            {
                return _view.CanDoTargetSearch(out targetSearchParams);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.CanDoTargetSearch", ex);
                throw SerializableException(ex);
            }
        }

        public InstrumentAction GetTargetSearchParameters()
        {
            try
            {
                return _view.GetTargetSearchParameters();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.GetTargetSearchParameters", ex);
                throw SerializableException(ex);
            }
        }

        public bool SetTargetSearchParameters(InstrumentAction targetSearchParameters)
        {
            try
            {
                return _view.SetTargetSearchParameters(targetSearchParameters);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.SetTargetSearchParameters", ex);
                throw SerializableException(ex);
            }
        }

        public bool DoTargetSearch(InstrumentAction targetSearchParams)
        {
            try
            {
                return _view.DoTargetSearch(targetSearchParams);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.DoTargetSearch", ex);
                throw SerializableException(ex);
            }
        }

        public bool AbortTargetSearch()
        {
            try
            {
                return _view.AbortTargetSearch();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.AbortTargetSearch", ex);
                throw SerializableException(ex);
            }
        }

        public bool HasPowerLock(out string powerLockName)
        {
            try
            {
                // The name comes from the view's out argument, under the same rule as the other
                // out values: on an exception the caller gets no value.
                return _view.HasPowerLock(out powerLockName);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.HasPowerLock", ex);
                throw SerializableException(ex);
            }
        }

        public bool TogglePowerLock(bool powerLockOn)
        {
            try
            {
                // The requested state is passed as given. The host handler's
                // OnPowerLockToggledByInstrument is a separate path for reporting changes the
                // instrument makes itself.
                return _view.TogglePowerLock(powerLockOn);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.TogglePowerLock", ex);
                throw SerializableException(ex);
            }
        }

        public bool CanChangeFace(out string changeFaceName)
        {
            try
            {
                return _view.CanChangeFace(out changeFaceName);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.CanChangeFace", ex);
                throw SerializableException(ex);
            }
        }

        public bool ChangeFace()
        {
            try
            {
                return _view.ChangeFace();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in DriveView.ChangeFace", ex);
                throw SerializableException(ex);
            }
        }

        private Exception SerializableException(Exception e)
        {
            // The message is the original message, a space, then a stack trace: the inner
            // exception's if there is one and its trace is not null, otherwise the exception's
            // own. For example, a failure with message "Timeout" and no inner exception yields
            // "Timeout " followed by its own trace. A null trace concatenates as empty, leaving
            // just the message and a trailing space.
            return new Exception(e.Message + " " + (e.InnerException?.StackTrace ?? e.StackTrace));
        }
    }

    /// <summary>
    /// Presents the host's IDriveEventHandler contract to the add-in as a DriveHostEventHandlers
    /// view. Each override passes its flag to the contract unchanged.
    /// </summary>
    public class HostDriveEventHandlersContractToViewAddInAdapter : DriveHostEventHandlers
    {
        private readonly IDriveEventHandler _contract;
        /// <summary>
        /// Creating a ContractHandle acquires a lifetime token on the host contract, which keeps
        /// that contract from being released while this wrapper holds the handle. The field is kept
        /// for that reason and is never read.
        /// </summary>
        private ContractHandle _handle;
        public HostDriveEventHandlersContractToViewAddInAdapter(IDriveEventHandler contract)
        {
            _contract = contract;
            _handle = new ContractHandle(contract);
        }
        public override void OnPowerLockToggledByInstrument(bool powerLockEnabled)
        {
            _contract.OnPowerLockToggledByInstrument(powerLockEnabled);
        }

        public override void OnDriveToPointCompleted(bool success)
        {
            _contract.OnDriveToPointCompleted(success);
        }

        public override void OnTargetSearchCompleted(bool success)
        {
            _contract.OnTargetSearchCompleted(success);
        }
    }
}
