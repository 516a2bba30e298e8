/*
 * Lets the host run an add-in's level operations through the ILevel contract: connecting, one-off
 * measurement, continuous monitoring, compensation and direct reads. Each member calls the
 * matching LevelAddInView method and hands back its result and out values as given. Failures are
 * logged at debug level and rethrown as base Exceptions holding only message and stack text.
 * RegisterLevelEventHandler wraps the host's ILevelEventHandler contract so the view can push
 * level changes and level measurements back to the host.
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
    /// AddInAdapter marks this type for pipeline discovery. ContractBase lets it cross the
    /// isolation boundary as an ILevel contract.
    /// </summary>
    [AddInAdapter]
    public class LevelViewToContractAdapter : ContractBase, ILevel
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("LevelViewToContractAdapter");
        /// <summary>
        /// All members forward to this view. It is set once in the constructor and never checked
        /// for null.
        /// </summary>
        private readonly LevelAddInView _view;

        public bool Alive => _view.Alive;

        public LevelViewToContractAdapter(LevelAddInView view)
        {
            _view = view;
        }

        public bool Connect()
        {
            try
            {
                // The connection result is the view's. The adapter keeps no connection state, so
                // later calls go to the view whether or not this succeeded.
                return _view.Connect();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in LevelView.Connect", ex);
                throw SerializableException(ex);
            }
        }

        public string GetLevelName()
        {
            try
            {
                // The name string is returned exactly as the view gives it, null included.
                return _view.GetLevelName();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in LevelView.GetLevelName", ex);
                throw SerializableException(ex);
            }
        }

        public bool CanMeasureLevel(out InstrumentAction measureLevelParams)
        {
            try
            {
                // The out parameters come from the view. If the view throws, the rethrow exits the
                // method before the caller can read them.
                return _view.CanMeasureLevel(out measureLevelParams);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in LevelView.CanMeasureLevel", ex);
                throw SerializableException(ex);
            }
        }

        public InstrumentAction GetLevelMeasureParameters()
        {
            try
            {
                return _view.GetLevelMeasureParameters();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in LevelView.GetLevelMeasureParameters", ex);
                throw SerializableException(ex);
            }
        }

        public bool SetLevelMeasureParameters(InstrumentAction driveToPointParameters)
        {
            try
            {
                // The argument reaches the view's SetLevelMeasureParameters unchanged, and the
                // view decides whether to accept it.
                return _view.SetLevelMeasureParameters(driveToPointParameters);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in LevelView.SetLevelMeasureParameters", ex);
                throw SerializableException(ex);
            }
        }

        public bool MeasureLevel(InstrumentAction measureLevelParams)
        {
            try
            {
                return _view.MeasureLevel(measureLevelParams);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in LevelView.MeasureLevel", ex);
                throw SerializableException(ex);
            }
        }

        public bool AbortMeasureLevel()
        {
            try
            {
                // Abort follows the same forward, log and rethrow path as the other members.
                return _view.AbortMeasureLevel();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in LevelView.AbortMeasureLevel", ex);
                throw SerializableException(ex);
            }
        }

        public bool CanMonitorLevel(out InstrumentAction monitorLevelParams)
        {
            try
            {
                return _view.CanMonitorLevel(out monitorLevelParams);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in LevelView.CanMonitorLevel", ex);
                throw SerializableException(ex);
            }
        }

        public InstrumentAction GetLevelMonitorParameters()
        {
            try
            {
                return _view.GetLevelMonitorParameters();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in LevelView.GetLevelMonitorParameters", ex);
                throw SerializableException(ex);
            }
        }

        public bool SetLevelMonitorParameters(InstrumentAction levelMonitorParameters)
        {
            try
            {
                return _view.SetLevelMonitorParameters(levelMonitorParameters);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in LevelView.SetLevelMonitorParameters", ex);
                throw SerializableException(ex);
            }
        }

        public bool StartLevelMonitor(InstrumentAction monitorLevelParams)
        {
            try
            {
                // The monitor parameters go to the view as given. The host handler's
                // OnLevelChanged is the path by which the view can report changes.
                return _view.StartLevelMonitor(monitorLevelParams);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in LevelView.StartLevelMonitor", ex);
                throw SerializableException(ex);
            }
        }

        public bool AbortLevelMonitor()
        {
            try
            {
                return _view.AbortLevelMonitor();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in LevelView.AbortLevelMonitor", ex);
                throw SerializableException(ex);
            }
        }

        public bool HasLevelCompensation(string forThisModelID)
        {
            try
            {
                // The model id is passed on with no check here; the view handles null or unknown
                // ids.
                return _view.HasLevelCompensation(forThisModelID);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in LevelView.HasLevelCompensation", ex);
                throw SerializableException(ex);
            }
        }

        public bool IsLevelCompOn()
        {
            try
            {
                return _view.IsLevelCompOn();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in LevelView.IsLevelCompOn", ex);
                throw SerializableException(ex);
            }
        }

        public bool ToggleLevelCompensation(bool on)
        {
            try
            {
                return _view.ToggleLevelCompensation(on);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in LevelView.ToggleLevelCompensation", ex);
                throw SerializableException(ex);
            }
        }

        public bool SendsLevelChangedEvents()
        {
            try
            {
                return _view.SendsLevelChangedEvents();
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in LevelView.SendsLevelChangedEvents", ex);
                throw SerializableException(ex);
            }
        }

        public bool ReadLevel(out double levelX, out double levelY)
        {
            try
            {
                // Both axis readings come from the view's out values. When the view throws,
                // neither reaches the caller, because the method leaves through the rethrow.
                return _view.ReadLevel(out levelX, out levelY);
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in LevelView.ReadLevel", ex);
                throw SerializableException(ex);
            }
        }

        public void RegisterLevelEventHandler(ILevelEventHandler handlerHostObj)
        {
            try
            {
                // The host contract is wrapped in a view-typed adapter, and a new wrapper is made
                // for each registration.
                _view.RegisterLevelEventHandler(new HostLevelEventHandlersContractToViewAddInAdapter(handlerHostObj));
            }
            catch (Exception ex)
            {
                logger.Debug("ERROR in LevelView.RegisterLevelEventHandler", ex);
                // The original exception is logged in full; the caller receives only a rebuilt
                // base Exception.
                throw SerializableException(ex);
            }
        }

        private Exception SerializableException(Exception e)
        {
            // Message plus a stack trace, taken from the inner exception when it has one,
            // otherwise from the exception itself. A missing trace becomes an empty string,
            // leaving the message and a space.
            return new Exception(e.Message + " " + (e.InnerException?.StackTrace ?? e.StackTrace));
        }
    }

    /// <summary>
    /// Adapts the host's ILevelEventHandler contract to the LevelHostEventHandlers view the add-in
    /// expects. Each override forwards its argument to the contract as received.
    /// </summary>
    public class HostLevelEventHandlersContractToViewAddInAdapter : LevelHostEventHandlers
    {
        private readonly ILevelEventHandler _contract;
        /// <summary>
        /// Holding a ContractHandle acquires a lifetime token that keeps the host contract alive
        /// while this wrapper exists. It is never read after construction.
        /// </summary>
        private ContractHandle _handle;

        public HostLevelEventHandlersContractToViewAddInAdapter(ILevelEventHandler contract)
        {
            _contract = contract;
            _handle = new ContractHandle(contract);
        }

        public override void OnLevelChanged(LevelData levelData)
        {
            _contract.OnLevelChanged(levelData);
        }

        public override void OnLevelMeasurement(NTransform levelMeas)
        {
            _contract.OnLevelMeasurement(levelMeas);
        }
    }
}
