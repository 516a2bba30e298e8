/*
 * Connects the application to an instrument add-in through an InstrumentConduit and turns the
 * instrument's packets into notifications on InterfaceConnector's outgoing queue. The expected
 * call order is LoadAddIn, then PrepareConnectionMessaging, then Connect.
 * PrepareConnectionMessaging builds the nested InstrumentChangeProcessor, whose thread feeds
 * batches of instrument packets to OnProcessData. The connected status handled on that thread runs
 * InitiateSetup, which caches the instrument's capabilities and profiles and then releases the
 * blocked Connect. DriveToPoint and TakeMeasurement block their caller on wait handles, which are
 * released either by a packet handler on the processor thread or by a one-shot timer.
 */
using System;
using System.AddIn.Hosting;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using GARSALIA.Backplane;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.Interface
{
    public class LiveInstrumentInterface : IDisposable
    {
        /// <summary>
        /// Static, so one logger is shared by every instance of the interface.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("LiveInstrumentInterface");

        /// <summary>
        /// Created on the first LoadAddIn and reused on later calls. Most members reach it through
        /// null-conditional calls and return false or null while it is missing. SetLevelComp,
        /// ToggleMeasurement, CurrentSelectedTarget, LastSelectableTarget, AcceptJumpInstrument,
        /// MeasureLevel and Dispose dereference it directly, so they need LoadAddIn to have run
        /// first.
        /// </summary>
        private InstrumentConduit DeviceConduit;

        // these can be raised in quick succession and we need to be able to manipulate or cancel them, that is why they get enqueued
        public InstrumentInterfaceConnector InterfaceConnector { get; } //we have an in and out
        /// <summary>
        /// Stays null until AcceptInstrumentConnector runs. Until then EnqueueNewPacket,
        /// SetIMeasurementPlacement and the scan-commit step in OnInstPakScanSignal do nothing.
        /// </summary>
        public InstrumentChangeProcessor Processor;
        /// <summary>
        /// Gives null while no add-in has been loaded.
        /// </summary>
        public ScanBuffer IncomingScanBuffer => DeviceConduit?.IncomingScanBuffer;

        /// <summary>
        /// Written by the CurrentProfile setter (which stores a MakeCopy result) and by
        /// SetCurrentActionProfile, OnMeasureProfileChangeFromInstrument and the button handler,
        /// which store entries taken from CurrentProbingProfiles.
        /// </summary>
        private InstrumentAction _currentProfile;
        /// <summary>
        /// The Setup methods write these profile fields directly, bypassing the property setters.
        /// Values read from the instrument are therefore not sent straight back through
        /// UpdateActionProfile.
        /// </summary>
        private InstrumentAction _scanFilterProfile;
        private InstrumentAction _targetSearchProfile;
        private InstrumentAction _driveToPointProfile;
        private InstrumentAction _measureLevelProfile;
        /// <summary>
        /// Reset at the start of each DriveToPoint. It is set either by OnInstDriveCompleted on the
        /// processor thread or by that call's timer.
        /// </summary>
        private readonly AutoResetEvent _driveInProgressWaiter = new AutoResetEvent(false);
        /// <summary>
        /// Written by the drive-completed handler or the timer thread, and read by DriveToPoint
        /// after the wait is released.
        /// </summary>
        private bool _lastDriveSuccessful;
        /// <summary>
        /// Released by a measureStopped status in StatusMsgHandler or by the TakeMeasurement timer.
        /// </summary>
        private readonly AutoResetEvent _takingMeasurementWaiter = new AutoResetEvent(false);
        private bool _lastMeasureSuccessful;
        /// <summary>
        /// Added to the target-search timeout to give the drive wait limit. On its own it is 120000
        /// ms, that is two minutes.
        /// </summary>
        private const int MaxDriveTimeMs = 120000;
        private const int MaxMeasureTimeSinglePtMs = 120000;
        /// <summary>
        /// The raw tip radius in instrument units, kept so it can be converted again when the units
        /// change.
        /// </summary>
        private double _probeRadius;
        /// <summary>
        /// The radius converted into the converter's building units. It keeps its old value while
        /// the instrument units are unknown.
        /// </summary>
        private double _convertedProbeRadius;
        /// <summary>
        /// Null until InitiateSetup or the first tip-change packet fetches it from the conduit.
        /// </summary>
        private UnitsProfile _instrumentUnits;
        /// <summary>
        /// Only its BuildingUnits is used here, as the target unit for the probe radius.
        /// </summary>
        private DisplayConverter _converter = new DisplayConverter(new DisplayFormatterTestDouble());
        /// <summary>
        /// Notification packets for scan signals carry no data, so consumers read the latest signal
        /// from here.
        /// </summary>
        public InstPakScanSignal.Signal LastScanSignal { get; private set; }
        public InstPakPointScanSignal.Signal LastPointScanSignal { get; private set; }
        public ScanInfo LastScanInfo { get; private set; }
        
        //keep track of last transforms
        public List<NTransform> LastModelTransforms { get; private set; }
        
        /// <summary>
        /// Set at the end of InitiateSetup and waited on by Connect. Being auto-reset, it releases
        /// one wait and then closes again.
        /// </summary>
        private readonly AutoResetEvent _initiated = new AutoResetEvent(false);

        /// <summary>
        /// Only the outgoing connector is built here. The conduit comes later from LoadAddIn, and
        /// the Processor from PrepareConnectionMessaging.
        /// </summary>
        public LiveInstrumentInterface()
        {
            InterfaceConnector = new InstrumentInterfaceConnector();
        }

        /// <summary>
        /// Returns false when the add-in does not load. Isolation safeguards for the two
        /// directories are set up only after a successful load.
        /// </summary>
        public bool LoadAddIn(object systemAddInIdentifier, string hostAssemblyDirectory, string addInAssemblyDirectory)
        {
            bool bSuccess = false;
            if (DeviceConduit == null)
            {
                DeviceConduit = new InstrumentConduit();
            }

            if (DeviceConduit.LoadAddIn(systemAddInIdentifier))
            {
                DeviceConduit.EstablishIsolationSafeguards(hostAssemblyDirectory, addInAssemblyDirectory);
                bSuccess = true;
            }

            return bSuccess;
        }

        /// <summary>
        /// Returns false without a conduit. On success it wraps the conduit's connector in a new
        /// Processor, which starts consuming instrument change packets immediately. This is why it
        /// must come before Connect.
        /// </summary>
        public bool PrepareConnectionMessaging(Backplane.Backplane bp, Instrument toy)
        {
            bool bSuccess = DeviceConduit?.PrepareConnectionMessaging(bp, toy) ?? false;
            if (bSuccess)
            {
                var connector = DeviceConduit.GetInstrumentConnector();
                AcceptInstrumentConnector(connector);
            }

            return bSuccess;
        }

        /// <summary>
        /// False when either the conduit or its connector is missing.
        /// </summary>
        public bool SendLastUpdateAsMeasurement()
        {
            return DeviceConduit?.GetInstrumentConnector()?.SendLastUpdateAsMeasurement() ?? false;
        }

        public bool OnProbeUpdateProcessingCompleted()
        {
            return DeviceConduit?.GetInstrumentConnector()?.OnProbeUpdateProcessingCompleted() ?? false;
        }

        /// <summary>
        /// Null when no add-in has been loaded.
        /// </summary>
        public ConnectionAttributes GetConnectionParameters(string forThisModelID)
        {
            return DeviceConduit?.GetConnectionParams(forThisModelID);
        }

        public bool Connect(ConnectionAttributes inputConnectionAttributes,
            out ConnectionAttributes connectedConnectionAttributes, out StatusChangedEventArgs conStatus)
        {
            // Both outs are cleared first so they have a value even when the conduit is null and
            // the call below is skipped.
            connectedConnectionAttributes = null;
            conStatus = null;
            bool success = DeviceConduit?.Connect(inputConnectionAttributes, out connectedConnectionAttributes,
                               out conStatus) ?? false;
            if (success)
            {
                // This blocks until InitiateSetup runs on the connected status, which comes
                // through the Processor queue. So PrepareConnectionMessaging must already have
                // created the Processor, or this wait never returns.
                _initiated.WaitOne();
            }

            return success;
        }

        /// <summary>
        /// Does nothing when no add-in is loaded. The same is true of the other plain forwards to
        /// DeviceConduit below.
        /// </summary>
        public void AcceptModelAndBuildKinematics(InstrumentModel model, string modelingDirectory, string modelId)
        {
            DeviceConduit?.AcceptModelAndBuildKinematics(model, modelingDirectory, modelId);
        }

        public void EstablishInitialAddInTransforms(string modelingDirectory, string modelID)
        {
            DeviceConduit?.EstablishInitialAddInTransforms(modelingDirectory, modelID);
        }

        /// <summary>
        /// Asks the conduit on every read rather than caching the answer.
        /// </summary>
        public bool AreProgrammableButtonsActive => DeviceConduit?.ProgrammableButtonsAreActive() ?? false;
        /// <summary>
        /// Filled by SetupProbing and cleared when probing is unsupported. OnInstrumentButtonPress
        /// reads it to map a button to its function name.
        /// </summary>
        private ProgrammableButtons ProgButtons { get; set; }
        /// <summary>
        /// Records the function of the last button press that mapped to a function, whatever that
        /// function was.
        /// </summary>
        public string LastProgButtonFunction { get; private set; }

        /// <summary>
        /// act stays null when no add-in is loaded.
        /// </summary>
        public void ShowSettings(string setting, out InstrumentAction act)
        {
            act = null;
            DeviceConduit?.ShowSettings(setting, out act);
        }

        public void Reinitialize()
        {
            DeviceConduit?.Reinitialize();
        }

        /// <summary>
        /// Aborts through AbortDriveTo. CancelWaitingForTarget below uses the same conduit call.
        /// </summary>
        public bool CancelDriveToPoint()
        {
            return DeviceConduit?.AbortDriveTo() ?? false;
        }

        public bool DoTargetSearch(InstrumentAction acq)
        {
            return DeviceConduit?.DoTargetSearch(acq) ?? false;
        }

        public bool CancelSearchForTarget()
        {
            // Comparing with true maps a missing conduit to false.
            return DeviceConduit?.AbortTargetSearch() == true;
        }

        public bool CancelWaitingForTarget()
        {
            return DeviceConduit?.AbortDriveTo() ?? false;
        }

        /// <summary>
        /// CanGoToHome is filled in InitiateSetup, so before connection this does nothing.
        /// </summary>
        public void SendInstrumentToHomePosition()
        {
            if (CanGoToHome)
            {
                DeviceConduit?.Home();
            }
        }

        public bool SelectTarget(string targetName)
        {
            return DeviceConduit?.SelectTarget(targetName) == true;
        }

        public double ProbeRadius => _probeRadius;
        public double ConvertedProbeRadius => _convertedProbeRadius;

        public targetType TargetType { get; private set; }
        public string ProbeTipName { get; set; }
        public bool HasPowerLock { get; set; }
        public string PowerLockName { get; set; }
        public bool PowerLockEnabled { get; private set; }

        public bool HasLevelCompensation(string modelId)
        {
            return (DeviceConduit?.HasLevelCompensation(modelId) ?? false);
        }

        /// <summary>
        /// Asks the instrument for the level-compensation state only after HasLevelCompensation
        /// confirms support.
        /// </summary>
        public bool IsLevelCompOn(string modelId)
        {
            return HasLevelCompensation(modelId) && (DeviceConduit?.IsLevelCompOn() == true);
        }

        public void SetLevelComp(bool on)
        {
            DeviceConduit.ToggleLevelCompensation(on);
        }

        /// <summary>
        /// Attempts to switch the Power Lock to the desired value
        /// </summary>
        /// <param name="val">The desired value of the Power Lock</param>
        /// <returns>
        /// true if the Power Lock was successfully switched to the value of PowerLock, 
        /// false if the state of the switch or of the RCP are in a state where the 
        /// PowerLock cannot yet be switched to the desired state
        /// </returns>
        /// <remarks>
        /// Will only return true if the two states are equivalent, there is no guarantee
        /// that the current PowerLock state will match the desired state, if this method 
        /// returns true, the kernel will do everything it can to ensure the the states
        /// match, but the current state may not match the new state until this function
        /// has been recalled and returned true
        /// </remarks>
        public bool TogglePowerLock(bool val)
        {
            // PowerLockEnabled is refreshed from the instrument only when the switch is accepted.
            // InstPakPowerLockToggled packets also update it later.
            bool bSuccess = DeviceConduit?.TogglePowerLock(val) ?? false;
            if (bSuccess)
            {
                PowerLockEnabled = DeviceConduit?.IsPowerLockEnabled() ?? false;
            }

            return bSuccess;
        }

        public void OnPowerLockChanged()
        {
            // The packet carries no state. Consumers read HasPowerLock, PowerLockName and
            // PowerLockEnabled from this object.
            InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakPowerLockUpdate());
        }

        /// <summary>
        /// Written only in InitiateSetup in this code.
        /// </summary>
        public int BatteryStateOfCharge { get; private set; }
        public bool ShowVMBatteryIcon { get; private set; }
        public bool IsBatteryCharging { get; private set; }
        public bool HasVideoSupport { get; private set; }

        /// <summary>
        /// HasVideoSupport comes from SetupDriving, so nothing happens before setup or when the
        /// instrument lacks video drive.
        /// </summary>
        public void ShowVideoDrive()
        {
            if (HasVideoSupport)
            {
                DeviceConduit?.PopVideoDrive();
            }
        }

        public bool HasProbing { get; private set; }
        public bool HasScanning { get; private set; }

        public bool HasAddinSettings { get; private set; }
        public List<string> AddInSettings { get; private set; }

        public bool CanGoToHome { get; private set; }

        public UnitsProfile InstUnits => _instrumentUnits;
        public NTransform ProbingCameraTransform { get; private set; }

        public SelectableTargets SelectableTgts { get; private set; }
        public bool CanAcceptMeasureStopMeasureCommands { get; private set; }
        /// <summary>
        /// The getter also has a side effect. When the conduit returns a non-null level profile
        /// that differs from the cached one, that profile replaces _measureLevelProfile without
        /// MakeCopy or UpdateActionProfile. MeasureLevel relies on this refresh.
        /// </summary>
        public bool CanMeasureLevel
        {
            get
            {
                InstrumentAction mp = null;
                bool bCanMeasureLevel = DeviceConduit?.CanMeasureLevel(out mp) == true;
                if (mp != null && _measureLevelProfile != mp)
                {
                    _measureLevelProfile = mp;
                }

                return bCanMeasureLevel;
            }
        }
        public bool SendsLevelChangedEvents { get; private set; }
        public string LevelName { get; private set; }

        public bool HasScannerSwitch { get; private set; }
        public bool CanAcceptBeginEndScanCommands { get; private set; }

        //we need to be sure the selected target is the same as the instrument....because it can do it on its own, when manually changing
        public SelectableTarget CurrentSelectedTarget
        {
            get
            {
                // Queries the instrument on every read, because the instrument can change targets
                // on its own. The returned name is then matched in SelectableTgts. The result is
                // null when the list is null or no entry has that name.
                DeviceConduit.GetCurrentTarget(out _, out string tname, out _, out _);
                var list = SelectableTgts;
                return list?.targets.FirstOrDefault(t => t.name == tname);
            }
        }

        public SelectableTarget LastSelectableTarget
        {
            get
            {
                // Works like CurrentSelectedTarget, but uses the last selected selectable target
                // that the conduit reports.
                DeviceConduit.GetLastSelectedSelectableTarget(out _, out string tname, out _);
                var list = SelectableTgts;
                return list?.targets.FirstOrDefault(t => t.name == tname);
            }
        }

        public bool HasWeatherStation { get; private set; }
        public bool SendsWeatherStationEvents { get; private set; }
        /// <summary>
        /// Replaced by each weather packet and cleared by SetupWeather when the instrument has no
        /// weather interface.
        /// </summary>
        public WeatherStationData WeatherData { get; set; } // mutable
        public bool CanAcceptSetWeatherCommand { get; private set; }
        public bool SetWeatherData(WeatherStationData weatherStationData)
        {
            return DeviceConduit?.SetWeather(weatherStationData) ?? false;
        }

        #region ENABLING DIFFERENT ACTIONS

        /// <summary>
        /// True only when SetupDriving received a target-search profile from the instrument.
        /// </summary>
        public bool CanSearchForProbe => TargetSearchProfile != null;
        /// <summary>
        /// Set by SetupProbing and OnTipChanged. A scanner tip or an empty profile list turns it
        /// off.
        /// </summary>
        public bool CanSelectAcqProfile { get; private set; }

        //A way to easily pass current Acq to GUI
        public InstrumentAction CurrentProfile
        {
            get => _currentProfile;
            set
            {
                // The setter stores the MakeCopy result and sends that stored object to the
                // instrument. UpdateActionProfile picks the conduit call from its ActionType.
                _currentProfile = value.MakeCopy();
                UpdateActionProfile(CurrentProfile);
            }
        }

        //A possible modification from the GUI which will update the 
        //pass value to the instrument
        public InstrumentAction ScanFilterProfile
        {
            get => _scanFilterProfile;
            set
            {
                _scanFilterProfile = value.MakeCopy();
                UpdateActionProfile(ScanFilterProfile);
            }
        }

        public InstrumentAction TargetSearchProfile
        {
            get => _targetSearchProfile;
            set
            {
                // Assigning any of these profile properties pushes the new parameters to the
                // instrument. The Setup methods write the backing fields instead.
                _targetSearchProfile = value.MakeCopy();
                UpdateActionProfile(TargetSearchProfile);
            }
        }

        public InstrumentAction DriveToPointProfile
        {
            get => _driveToPointProfile;
            set
            {
                _driveToPointProfile = value.MakeCopy();
                UpdateActionProfile(DriveToPointProfile);
            }
        }

        public InstrumentAction MeasureLevelProfile
        {
            get => _measureLevelProfile;
            set
            {
                _measureLevelProfile = value.MakeCopy();
                UpdateActionProfile(MeasureLevelProfile);
            }
        }

        /// <summary>
        /// True only when SetupDriving received a drive-to-point profile.
        /// </summary>
        public bool CanDriveToPoint => DriveToPointProfile != null;
        /// <summary>
        /// Filled by SetupProbing. Its acs list is replaced wholesale by SyncInstrumentActions.
        /// </summary>
        public ActionProfiles CurrentProbingProfiles { get; private set; }

        #endregion
        #region Scanning
        public NTransform ScanningCameraTransform { get; private set; }

        /// <summary>
        /// Only true when the conduit exists and reports success.
        /// </summary>
        public bool BeginScan()
        {
            return DeviceConduit?.BeginScan() == true;
        }

        public bool EndScan()
        {
            return DeviceConduit?.EndScan() == true;
        }

        #endregion

        #region probing
        /// <summary>
        /// Uses CurrentProfile's name, so a current profile must already have been chosen, normally
        /// by SetupProbing.
        /// </summary>
        public bool BeginMeasurement()
        {
            return DeviceConduit?.Measure(CurrentProfile.name) == true;
        }

        public bool StopMeasurement()
        {
            logger.Trace("Calling StopMeasure");
            return DeviceConduit?.StopMeasure(CurrentProfile.name) == true;
        }

        /// <summary>
        /// Scanner targets are started and stopped by scan commands, and other targets by measure
        /// commands. A successful stop gives false and a successful start gives true. For example,
        /// with bPerformingMeasurement true and StopMeasurement succeeding, the result is !true,
        /// which is false.
        /// </summary>
        public bool ToggleMeasurement(bool bPerformingMeasurement)
        {
            // Only the target attributes are read here. The other out values are discarded.
            DeviceConduit.GetCurrentTarget(out _, out _, out _, out TargetAttributes attributes);
            if (attributes.IsScanner())
            {
                if (CanAcceptBeginEndScanCommands)
                {
                    // On the scan path the scanning field, kept by OnInstPakScanSignal, decides
                    // the direction, and the argument is ignored.
                    return scanning ? !EndScan() : BeginScan();
                }

                // A scanner that does not accept begin/end commands gives false without contacting
                // the instrument.
                return false;
            }

            return bPerformingMeasurement ? !StopMeasurement() : BeginMeasurement();
        }


        /// <summary>
        /// Blocks the caller until the drive-completed packet arrives or the time limit passes.
        /// </summary>
        public bool DriveToPoint(NVector drivePt)
        {
            if (!CanDriveToPoint)
            {
                return false;
            }

            // The limit is the numeric "timeOut" parameter of the target-search profile, added
            // as-is, plus MaxDriveTimeMs. For example, a timeOut of 30000 gives 150000 ms. With no
            // search profile, or no such parameter, it is 120000 ms.
            var srchTime = ((TargetSearchProfile?.GetParameterByName("timeOut") as ActionParamDoubleWithRange)?.value ?? 0) +
                           MaxDriveTimeMs;
            // AutoReset false makes the timer fire at most once for this call.
            var timer = new System.Timers.Timer
            {
                AutoReset = false,
                Interval = srchTime
            };

            // Runs on a timer thread. It marks the drive as failed and releases the caller.
            timer.Elapsed += (sender, args) =>
            {
                logger.Trace("Instrument has not responded with completed drive in " + srchTime + " ms!");
                _lastDriveSuccessful = false; // we're timed out, set to false and let the wait handle release
                _driveInProgressWaiter.Set();
            };
            timer.Start();

            // The waiter is reset before the drive starts, so the next Set comes from this drive's
            // completion packet or from this call's timer.
            _driveInProgressWaiter.Reset();
            //run in background
            logger.Trace("calling DeviceConduit.DriveToPoint...");

            // Runs on the thread pool so this thread can wait. The conduit's return value is
            // ignored; the outcome arrives later as an InstPakDriveCompleted packet.
            Task.Run(() => DeviceConduit?.DriveToPoint(DriveToPointProfile, drivePt));

            // This wait has no limit of its own and relies on the timer to end it.
            _driveInProgressWaiter.WaitOne(); // will get reset next time by OnInstDriveCompleted or the timer
            // Disposing the timer once the wait ends keeps a late Elapsed from touching the flag
            // for a later drive.
            timer.Dispose();

            logger.Trace("Returning " + _lastDriveSuccessful + " from DriveToPoint");
            logger.Trace($@"LastDriveSuccessful={_lastDriveSuccessful}");
            // Holds whichever value the completion handler or the timer wrote before the wait was
            // released.
            return _lastDriveSuccessful;
        }

        /// <summary>
        /// lastDrivenPt stays null and the result is false when no add-in is loaded.
        /// </summary>
        public bool GetLastDrivenPoint(out NVector lastDrivenPt)
        {
            lastDrivenPt = null;
            return DeviceConduit?.GetLastDrivenPoint(out lastDrivenPt) ?? false;
        }

        public bool PrepareInstrumentForDrivenMeasurement()
        {
            // The double negation passes the conduit's answer through. true gives !true = false,
            // so bSuccess is false and the method returns true. false gives bSuccess true and a
            // return of false. A missing conduit gives null, which is not true, so the method
            // returns true.
            bool bSuccess = (!DeviceConduit?.PrepareForDrivenMeasurement()) == true;
            if (bSuccess)
            {
                return false;
            }

            return true;
        }

        public bool TakeMeasurement()
        {
            // The limit is MaxMeasureTimeSinglePtMs, the same value the log message in the handler
            // reports.
            var timer = new System.Timers.Timer
            {
                AutoReset = false,
                Interval = MaxMeasureTimeSinglePtMs // actual max measure timeout in Live is 60s....keep this method timeout long enough to handle several measurements
            };
            // Runs on a timer thread. It marks the measurement as failed and releases
            // TakeMeasurement.
            timer.Elapsed += (sender, args) =>
            {
                logger.Debug("Instrument has not completed measure in " + MaxMeasureTimeSinglePtMs + " ms!");
                _lastMeasureSuccessful = false; // we're timed out, set to false and let the wait handle release
                _takingMeasurementWaiter.Set();
            };
            timer.Start();

            // The waiter is reset before the measure starts, so only a measureStopped status
            // or this call's timer can release the wait.
            _takingMeasurementWaiter.Reset();
            //run in background
            Task.Run(() => DeviceConduit?.Measure(CurrentProfile.name));

            // Only a measureStopped status sets success. No packet marks a measurement as failed,
            // so failure is reported only through the timeout.
            _takingMeasurementWaiter.WaitOne(); // will get reset next time by OnInstMeasurementStopped or the timer
            // Disposing the timer stops a late Elapsed from overwriting the flag for a later
            // measurement.
            timer.Dispose();

            logger.Trace("~~~~~~~~ LiveInstrumentInterface returning " + _lastMeasureSuccessful + " from TakeMeasurement");
            return _lastMeasureSuccessful;
        }
        #endregion

        public void RequestModelUpdate()
        {
            DeviceConduit?.RequestModelUpdate();
        }

        #region Events we get from the instrument

        /// <summary>
        /// Marked async but contains no await, so it completes synchronously on the processor
        /// thread. connected runs the whole setup and thereby releases Connect. measureStopped
        /// completes a pending TakeMeasurement. Every status, handled or not, is forwarded with its
        /// args.
        /// </summary>
        private async Task StatusMsgHandler(StatusChangedEventArgs args)
        {
            logger.Trace("StatusMsgHandler Called..." + args.hudStat);
            switch (args.hudStat)
            {
                case (hudStatusType.connected):
                    // Runs on every connected status, so a reconnect re-reads all capabilities.
                    InitiateSetup();
                    break;
                case (hudStatusType.measuring):
                    logger.Trace("MeasureStarted!");
                    break;
                case (hudStatusType.measureStopped):
                    logger.Trace("MeasureStopped!");
                    // The flag is written before the waiter is set, so the released
                    // TakeMeasurement reads true.
                    _lastMeasureSuccessful = true;
                    _takingMeasurementWaiter.Set();
                    break;
            }
            // Carries the original status args, unlike most notifications here, which carry no
            // data.
            InstInterfacePakProbeStatusUpdate pak = new InstInterfacePakProbeStatusUpdate { args = args };
            InterfaceConnector.AddToOutgoingQueue(pak);
        }
        
        /// <summary>
        /// OnProcessData loads the instrument units before calling this, so the radius can be
        /// converted.
        /// </summary>
        private void OnTipChangeFromInstrument(InstPakProbeTipChange pak)
        {
            ProbeTipName = pak.name;
            TargetType = pak.tgtType;
            SetProbeRadius(pak.radius);
            OnTipChanged();
        }

        /// <summary>
        /// The raw radius is always kept. Without instrument units only an error is logged and the
        /// converted value stays as it was; SetInstrumentUnits converts it again once units arrive.
        /// </summary>
        private void SetProbeRadius(double value)
        {
            _probeRadius = value;
            if (InstUnits != null)
            {
                _convertedProbeRadius = UnitOfLength.Convert(value, InstUnits, _converter.BuildingUnits);
            }
            else
            {
                logger.Error("InstUnits not setup yet!");
            }
        }

        /// <summary>
        /// Re-running SetProbeRadius on the stored radius keeps the converted radius consistent
        /// with the new units. A null profile only logs an error.
        /// </summary>
        private void SetInstrumentUnits(UnitsProfile newValue)
        {
            _instrumentUnits = newValue;
            SetProbeRadius(_probeRadius);
        }

        private void OnTipChanged()
        {
            // A scanner tip turns off profile selection, and any other tip type turns it on.
            CanSelectAcqProfile = !TargetAttributes.IsScanner(TargetType);
            InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakProbeTipChange());
        }

        /// <summary>
        /// The profile is looked up by name in CurrentProbingProfiles. An unknown name leaves the
        /// current profile alone, but the change notification is still sent.
        /// </summary>
        private void OnMeasureProfileChangeFromInstrument(InstPakMeasureProfileChange pak)
        {
            var newAcq = CurrentProbingProfiles.GetActionByName(pak.name);
            if (newAcq != null)
            {
                // Only the field is set. The change came from the instrument, so it is not sent
                // back.
                _currentProfile = newAcq;
            }

            InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakCurrentProfileChange());
        }

        /// <summary>
        /// async void with no await, so it runs to completion inside the packet loop. The
        /// notification goes out whenever the button maps to any function; only "Iterate Meas
        /// Profile" also changes the profile.
        /// </summary>
        private async void OnInstrumentButtonPress(ProgrammableButton button)
        {
            if (ProgButtons.GetFunctionAssociatedWithButton(button, out var foo))
            {
                // Cycling profiles is allowed only when selection is enabled, so scanner tips
                // never cycle.
                if ((foo != null) && (foo == "Iterate Meas Profile") && CanSelectAcqProfile)
                {
                    // With one profile or none there is nothing to cycle to.
                    if (CurrentProbingProfiles?.acs.Count > 1)
                    {
                        // IndexOf gives -1 when the current profile is not found in the list, and
                        // the increment then selects the first entry.
                        int mpIndex = CurrentProbingProfiles.acs.IndexOf(CurrentProfile);

                        mpIndex += 1;
                        // Wraps around at the end. For example, with three profiles and the
                        // current one at index 2, the index becomes 3 and is reset to 0.
                        if (mpIndex >= CurrentProbingProfiles?.acs.Count)
                        {
                            mpIndex = 0;
                        }

                        _currentProfile = CurrentProbingProfiles?.acs[mpIndex];
                        // Sends the chosen profile to the instrument and queues a profile-change
                        // notification itself.
                        SetCurrentActionProfile(CurrentProfile);
                        InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakCurrentProfileChange());
                    }
                }

                // Stored before the notification is queued, so consumers read the function of this
                // press.
                LastProgButtonFunction = foo;
                InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakProbeButton());
            }
        }

        /// <summary>
        /// Changed only by scan signals. ToggleMeasurement reads it to choose between BeginScan and
        /// EndScan.
        /// </summary>
        private bool scanning = false;
        /// <summary>
        /// Runs on the processor thread. It updates the scanning state, stores the signal and
        /// queues a notification for every signal.
        /// </summary>
        private async Task OnInstPakScanSignal(InstPakScanSignal pak)
        {
            logger.Info($@"Scan signal = {pak.signal}");
            // The end of a scan finalizes the buffer.
            if (pak.signal == InstPakScanSignal.Signal.ScanStopped)
            {
                // The commit is sent into the connector's incoming queue rather than handled here.
                // Without a Processor this step is skipped.
                Processor?.AddToIncomingQueue(new InstPakScanBufferAction() { operation = InstPakScanBufferAction.Operation.CommitToBuilding });
            }

            if (pak.signal == InstPakScanSignal.Signal.ScannerOff)
            {
                // The scanner going idle (switched off) re-reads the scanning capabilities, since they may differ after a
                // scan ends.
                SetupScanning();
            }

            if (pak.signal == InstPakScanSignal.Signal.ScanStarted)
            {
                // This flag tracks the instrument's scan signals, not the success of BeginScan or
                // EndScan calls.
                scanning = true;
            }

            if (pak.signal == InstPakScanSignal.Signal.ScanStopped)
            {
                scanning = false;
            }

            // Stored before the notification is queued, so consumers see the signal that triggered
            // it.
            LastScanSignal = pak.signal;
            InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakScanSignal());
        }

        private void OnInstPakPointScan(InstPakPointScanSignal pak)
        {
            // Null packets are ignored without a notification.
            if (pak == null)
            {
                return;
            }

            LastPointScanSignal = pak.signal;
            InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakPointScanSignal());
        }

        /// <summary>
        /// Optional. When no callback is set, the request is still traced and logged but no dialog
        /// is shown.
        /// </summary>
        public Action<InstPakPopUIwithOkButton> PopDialogForAction { get; set; }

        private void OnPopUIwithOkButton(InstPakPopUIwithOkButton uiPak) // Pop UI button
        {
            // This was originally just done with Alpaca, and for that 
            // we don't need to do anything to pop up the UI...but now
            // other addins need to pop up UI of their own to deal with
            // those actions.
            uiPak.contents.TraceOut();
            // Invoked synchronously on the processor thread, so the packet loop waits for this
            // callback to return.
            PopDialogForAction?.Invoke(uiPak);
            logger.Info(uiPak.labelForOKButton);
        }

        /// <summary>
        /// The outgoing packet is a new instance of the same packet type, not the received object.
        /// </summary>
        private void OnInstPakNextFeature()
        {
            InterfaceConnector.AddToOutgoingQueue(new InstPakNextFeature());
        }

        private void OnMadeNewMeshDestination(InstPakMadeNewMeshDestination pak)
        {
            // Only the new destination is copied into the outgoing packet.
            InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakMadeNewMeshDestination()
            {
                newDestination = pak.newDestination
            });
        }

        private void OnInstScanDataComing(InstPakScanMeasurement pak)
        {
            // Null when the packet or its data is missing. The notification is queued either way.
            LastScanInfo = pak?.data?.scanInfo;
            InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakScanMeasurement());
        }

        private void OnInstrumentWeather(InstPakWeatherReport pakWeather)
        {
            // Replaces the whole weather object, which consumers read after the notification.
            WeatherData = pakWeather.weather;
            InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakWeatherUpdate());
        }

        private void OnInstDriveCompleted(InstPakDriveCompleted pak)
        {
            // Written before the waiter is set, so DriveToPoint reads the instrument's result. If
            // the timer already released the wait, this value is left for the next reader.
            _lastDriveSuccessful = pak.DriveSuccessful;
            logger.Trace(string.Format("OnInstDriveCompleted value:{0}", pak.DriveSuccessful));
            _driveInProgressWaiter.Set();
        }

        private void OnInstPakModelUpdate(InstPakModelUpdate pak)
        {
            // Consumers read the transforms from LastModelTransforms after the notification.
            LastModelTransforms = pak.transforms;
            InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakModelUpdate());
        }

        private void OnInstPakScanBufferUpdate(InstPakScanBufferUpdate pak)
        {
            // Nothing needed
            InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakScanBufferUpdate());
        }

        private void OnInstPakScanBufferAction(InstPakScanBufferAction pak)
        {
            // Blindly add, presenter will act
            InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakScanBufferAction());
        }

        /// <summary>
        /// Handles one batch from the processor. Packets are matched by type in order, and the
        /// first match handles the packet and moves to the next. Unmatched types are skipped. Some
        /// types are forwarded unchanged; others become interface packets, usually with their data
        /// stored on this object.
        /// </summary>
        public async Task OnProcessData(List<object> packets, Func<bool> shieldActive)
        {
            foreach (object pak in packets)
            {
                // Checked before each packet. Once the shield is active, the rest of the batch is
                // not dispatched. A null delegate counts as inactive.
                if (shieldActive?.Invoke() == true)
                {
                    break;
                }
                if (pak is InstPakStatusChanged)
                {
                    // The await adds no real waiting, since the handler completes synchronously.
                    await StatusMsgHandler((pak as InstPakStatusChanged)?.args);
                    continue;
                }

                if (pak is InstPakPowerSourceUpdate)
                {
                    // Forwarded unchanged, with no state kept here.
                    InterfaceConnector.AddToOutgoingQueue(pak);
                    continue;
                }

                if (pak is InstPakConnectionAttributesUpdate)
                {
                    InterfaceConnector.AddToOutgoingQueue(pak);
                    continue;
                }


                if (pak is InstPakProbeMeasurement)
                {
                    // Only a notification is queued. The measurement payload is not copied.
                    InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakProbeMeasurement());
                    continue;
                }

                if (pak is InstPakProbeTipChange ptc)
                {
                    // Units are fetched on the first tip change if setup has not loaded them, so
                    // the radius can be converted.
                    if (InstUnits == null)
                    {
                        SetInstrumentUnits(DeviceConduit?.GetUnitsProfile());
                    }

                    OnTipChangeFromInstrument(ptc);
                    continue;
                }

                if (pak is InstPakMeasureProfileChange mepc)
                {
                    OnMeasureProfileChangeFromInstrument(mepc);
                    continue;
                }

                if (pak is InstPakProbeButton ipb)
                {
                    // Called without await. As an async void method it runs to completion on this
                    // thread anyway.
                    OnInstrumentButtonPress(ipb.button);
                    continue;
                }

                if (pak is InstPakWeatherReport pakWeather)
                {
                    OnInstrumentWeather(pakWeather);
                    continue;
                }

                if (pak is InstPakScanSignal scanSignal)
                {
                    await OnInstPakScanSignal(scanSignal);
                    continue;
                }

                if (pak is InstPakPointScanSignal pointScanSignal)
                {
                    OnInstPakPointScan(pointScanSignal);
                    continue;
                }

                if (pak is InstPakPopUIwithOkButton popUi)
                {
                    OnPopUIwithOkButton(popUi);
                    continue;
                }

                if (pak is InstPakNextFeature)
                {
                    OnInstPakNextFeature();
                    continue;
                }

                if (pak is InstPakMadeNewMeshDestination newMeshDestination)
                {
                    OnMadeNewMeshDestination(newMeshDestination);
                    continue;
                }

                if (pak is InstPakScanMeasurement scanMeasurement)
                {
                    OnInstScanDataComing(scanMeasurement);
                    continue;
                }

                if (pak is InstPakPowerLockToggled powerLockToggled)
                {
                    // The packet's state is stored first, so the notification reflects it.
                    PowerLockEnabled = powerLockToggled.PowerLockEnabled;
                    OnPowerLockChanged();
                    continue;
                }

                if (pak is InstPakDriveCompleted driveCompleted)
                {
                    OnInstDriveCompleted(driveCompleted);
                    continue;
                }

                if (pak is InstPakSearchCompleted)
                {
                    InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakSearchCompleted());
                    continue;
                }

                if (pak is InstPakProbeUpdate pu)
                {
                    // Unlike most notifications, this one carries the probe data through.
                    InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakProbeUpdate() { data = pu.data });
                    continue;
                }

                if (pak is InstPakModelUpdate modelUpdate)
                {
                    OnInstPakModelUpdate(modelUpdate);
                    continue;
                }

                if (pak is InstPakScanBufferUpdate scanBufferUpdate)
                {
                    OnInstPakScanBufferUpdate(scanBufferUpdate);
                    continue;
                }

                if (pak is InstPakScanBufferAction scanBufferAction)
                {
                    OnInstPakScanBufferAction(scanBufferAction);
                    continue;
                }

                if (pak is InstPakScanUpdate su)
                {
                    InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakScanUpdate() { data = su.data });
                    continue;
                }

                // Every termination is logged. A consumer is told only when the exit code is
                // non-zero; an exit code of 0 is only logged.
                if (pak is InstPakAddInProcessTermination instPakAddInProcessTermination)
                {
                    logger.Info(
                        $@"InstPakAddInProcessTermination ExitCode = {instPakAddInProcessTermination.ExitCode}, ProcessId = {instPakAddInProcessTermination.ProcessId}");
                    if (instPakAddInProcessTermination.ExitCode != 0)
                    {
                        var interfacingPacket = new InstInterfacePakAddInProcessTermination()
                        {
                            ExitCode = instPakAddInProcessTermination.ExitCode,
                            ProcessId = instPakAddInProcessTermination.ProcessId
                        };
                        InterfaceConnector.AddToOutgoingQueue(interfacingPacket);
                    }

                    continue;
                }

                // Rejections, commands, target and point-count changes, RMS points and entitlement
                // issues are all forwarded unchanged.
                if (pak is InstPakMeasurementRejectedForReason instReject)
                {
                    InterfaceConnector.AddToOutgoingQueue(instReject);
                    continue;
                }

                if (pak is InstPakCommandForDoExecution instDoCommand)
                {
                    InterfaceConnector.AddToOutgoingQueue(instDoCommand);
                    continue;
                }

                if (pak is InstPakMeasurementTargetChanged instTargetChanged)
                {
                    InterfaceConnector.AddToOutgoingQueue(instTargetChanged);
                    continue;
                }

                if (pak is InstPakPointCountChanged instPointCountChanged)
                {
                    InterfaceConnector.AddToOutgoingQueue(instPointCountChanged);
                    continue;
                }

                if (pak is InstPakPointWithRmsAdded instPointWithRmsAdded)
                {
                    InterfaceConnector.AddToOutgoingQueue(instPointWithRmsAdded);
                    continue;
                }

                if (pak is InstPakEntitlementIssue instEntitlementIssue)
                {
                    InterfaceConnector.AddToOutgoingQueue(instEntitlementIssue);
                    continue;
                }
            }
        }
    #endregion

        //Delay the instantiation of the connector so interface can start recieving packets before 
        //we connect
        public void AcceptInstrumentConnector(InstrumentConnector connect)
        {
            logger.Info("AcceptInstrumentConnector Called");
            // The processor's constructor starts its thread, so packets may flow from here on,
            // before Connect.
            Processor = new InstrumentChangeProcessor(this, connect); //start processing thread..
        }

        /// <summary>
        /// Runs on the processor thread when a connected status arrives. Units are loaded before
        /// SetupProbing so the tip radius converts. _initiated is set last, so Connect returns only
        /// after every capability has been read.
        /// </summary>
        private void InitiateSetup()
        {
            logger.Info("InitiateSetup Called");
            DeviceConduit?.ActivateMainGui(); // It's better to do it now...after instrument is connected..but maybe poor instrument vendor forgot to do this in ctor
            // Add-in settings are read first, and a notification goes out only when the instrument
            // returned a list.
            SetupAddInSettings();
            CanGoToHome = DeviceConduit?.HasHomeCommand() ?? false;
            // Must come before SetupProbing, whose SetProbeRadius needs the units.
            SetInstrumentUnits(DeviceConduit?.GetUnitsProfile());

            BatteryStateOfCharge = 101;
            ShowVMBatteryIcon = false;
            SetupProbing();
            SetupDriving();
            SetupLevel();
            SetupScanning();
            SetupWeather();
            // Releases the Connect call that is waiting for setup to finish.
            _initiated.Set();
        }

        private void SetupAddInSettings()
        {
            // Null unless the conduit provides a list.
            List<string> strings = null;
            HasAddinSettings = DeviceConduit?.HasSettingsToShow(out strings) ?? false;
            AddInSettings = strings;
            if (AddInSettings != null)
            {
                InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakAddInSettingsChange());
            }
        }

        public List<string> GetSystemInfo()
        {
            // Null when no add-in is loaded or the conduit returns no list.
            List<string> info = null;
            DeviceConduit?.GetSystemInfo(out info);
            return info;
        }

        /// <summary>
        /// Without probing, every probing field is cleared and selection is off. Otherwise
        /// profiles, buttons, camera transform and targets are loaded, the current tip is read, and
        /// a current profile is chosen. For example, with profiles [A, B], no prior profile and the
        /// instrument reporting B, B is selected; if it reports a name not in the list, such as a
        /// blank one, A is selected.
        /// </summary>
        private void SetupProbing()
        {
            HasProbing = DeviceConduit?.SupportsProbingInterface() ?? false;
            if (!HasProbing)
            {
                CurrentProbingProfiles = null;
                ProgButtons = null;
                ProbingCameraTransform = null;
                SelectableTgts = null;
                CanAcceptMeasureStopMeasureCommands = false;
                CanSelectAcqProfile = false;
                return;
            }

            CurrentProbingProfiles = DeviceConduit?.GetProbingProfiles();
            ProgButtons = DeviceConduit?.GetInitialProgrammableButtons();
            ProbingCameraTransform = DeviceConduit?.GetProbingGraphicViewCameraTransform();
            SelectableTgts = DeviceConduit?.GetSelectableTargets();
            CanAcceptMeasureStopMeasureCommands = DeviceConduit?.CanAcceptMeasureStopMeasureCommands() ?? false;

            //Get the current target and radius
            double radius = 0;
            // If GetCurrentTarget fails, the tip name, radius and type keep their earlier values.
            string name = null;
            TargetAttributes ta = null;
            bool currentTargetIsScanner = false;
            if (DeviceConduit?.GetCurrentTarget(out radius, out name, out _, out ta) == true)
            {
                ProbeTipName = name;
                SetProbeRadius(radius);
                TargetType = ta.targType;
                // Also applies the tip's scanner rule to CanSelectAcqProfile and notifies
                // consumers.
                OnTipChanged(); // this is being passed in as an event handler to the app...its not going to change.......we want to update the UI if it does.  
                if (ta.IsScanner())
                {
                    currentTargetIsScanner = true;
                }
            }

            //Get the current probing profile
            if ((CurrentProbingProfiles?.acs.Count > 0) && CurrentProfile != null)
            {
                // On a repeated setup with profiles present, the existing current profile is sent
                // to the instrument again. CanSelectAcqProfile keeps the value OnTipChanged gave
                // it.
                SetCurrentActionProfile(CurrentProfile);
            }
            else
            {
                var curPro = DeviceConduit?.GetCurrentProbingProfile();
                if (CurrentProbingProfiles?.acs.Count > 0)
                {
                    CanSelectAcqProfile = true;
                    if (CurrentProbingProfiles?.acs.Any(acq => acq.name == curPro) == true)
                    {
                        // The instrument's own current profile is preferred when its name is in
                        // the list.
                        SetCurrentActionProfile(CurrentProbingProfiles.acs.First(acq => acq.name == curPro));
                    }
                    else // otherwise instrument doesn't have enough time to respond to getting current returning blank
                    {
                        SetCurrentActionProfile(CurrentProbingProfiles.acs[0]);
                    }
                }
                else
                {
                    // An empty or missing profile list disables selection.
                    CanSelectAcqProfile = false;
                }
            }

            // Current target is a scanner - then set available profiles to the AcqScan and set can select to false
            if (currentTargetIsScanner)
            {
                // Applied last, so a scanner target disables selection whatever the branches above
                // decided.
                CanSelectAcqProfile = false;
            }
        }

        /// <summary>
        /// Comparing with false lets a missing conduit fall through to the supported path, where
        /// every call gives false or null. An instrument without a driving interface has its
        /// power-lock, video, search and drive state cleared, and no power-lock notification is
        /// sent.
        /// </summary>
        private void SetupDriving()
        {
            if (DeviceConduit?.SupportsDrivingInterface() == false)
            {
                HasPowerLock = false;
                PowerLockEnabled = false;
                HasVideoSupport = false;
                PowerLockName = "";
                _targetSearchProfile = null;
                _driveToPointProfile = null;
                return;
            }

            //POWER LOCK
            string powLockName = null;
            // powLockName stays null when the conduit is missing.
            HasPowerLock = DeviceConduit?.HasPowerLock(out powLockName) == true;
            PowerLockName = powLockName;
            PowerLockEnabled = DeviceConduit?.IsPowerLockEnabled() == true;

            //VIDEO DRIVE
            HasVideoSupport = DeviceConduit?.HasVideoDrive() == true;
            // Sent after the power-lock fields are read, so consumers see the fresh values.
            OnPowerLockChanged();

            //TARGET SEARCH
            InstrumentAction targetSearchProfile = null;
            // The return value is ignored. Only whether a profile came back decides
            // CanSearchForProbe, and the same applies to CanDriveToPoint below.
            DeviceConduit?.CanDoTargetSearch(out targetSearchProfile);
            _targetSearchProfile = targetSearchProfile;

            //DRIVE TO POINT
            InstrumentAction driveToPointProfile = null;
            DeviceConduit?.CanDriveToPoint(out driveToPointProfile);
            _driveToPointProfile = driveToPointProfile;
        }

        /// <summary>
        /// Like SetupDriving, only an explicit false from the conduit takes the cleared path.
        /// </summary>
        private void SetupLevel()
        {
            if (DeviceConduit?.SupportsLevelInterface() == false)
            {
                SendsLevelChangedEvents = false;
                LevelName = "";
                _measureLevelProfile = null;
                return;
            }

            SendsLevelChangedEvents = DeviceConduit?.SendsLevelChangedEvents() == true;
            LevelName = DeviceConduit?.GetLevelName();
            InstrumentAction levelAction = null;
            // The return value is ignored here. The CanMeasureLevel property asks again whenever
            // it is read.
            DeviceConduit?.CanMeasureLevel(out levelAction);
            _measureLevelProfile = levelAction;
        }

        /// <summary>
        /// Unlike the other Setup methods, a missing conduit counts as no scanning here.
        /// OnInstPakScanSignal also calls this on ScannerOff.
        /// </summary>
        private void SetupScanning()
        {
            HasScanning = DeviceConduit?.SupportsScanningInterface() ?? false;
            if (!HasScanning)
            {
                ScanningCameraTransform = null;
                HasScannerSwitch = false;
                _scanFilterProfile = null;
                return;
            }

            ScanningCameraTransform = DeviceConduit?.GetScanningGraphicViewCameraTransform();
            HasScannerSwitch = DeviceConduit?.InstrumentHasScannerSwitch() == true;
            CanAcceptBeginEndScanCommands = DeviceConduit?.CanAcceptBeginEndScanCommands() == true;
            // Written to the field directly, so the filter read from the instrument is not sent
            // back.
            _scanFilterProfile = DeviceConduit?.GetGARSALIAFilterParameters();
        }

        public void ReadAndUpdateWeather()
        {
            DeviceConduit?.ReadAndUpdateWeather();
        }

        private void SetupWeather()
        {
            // Only an explicit false from the conduit clears the weather state.
            if (DeviceConduit?.SupportsWeatherInterface() == false)
            {
                HasWeatherStation = false;
                SendsWeatherStationEvents = false;
                WeatherData = null;
                return;
            }

            HasWeatherStation = true;
            SendsWeatherStationEvents = DeviceConduit?.SendsWeatherChangedEvents() == true;
            CanAcceptSetWeatherCommand = DeviceConduit?.CanAcceptSetWeatherCommand() == true;

            // An instrument that does not push weather events is read once here.
            if (!SendsWeatherStationEvents)
            {
                ReadAndUpdateWeather();
            }
        }

        //Try to press the probe button on the instrument...this is not actually a button press
        //but an event from the instrument telling us a button with a particular function has been
        //pressed...         
        public bool InstrumentActionButtonPress(InstrumentAction actionIn,
            out InstrumentAction actionOut)
        {
            // actionOut stays null and the result is false when no add-in is loaded.
            actionOut = null;
            return DeviceConduit?.InstrumentActionButtonPress(actionIn, out actionOut) == true;
        }

        //This function sets the probing profile to the instrument
        public void SetCurrentActionProfile(InstrumentAction curPro) //command
        {
            // Spatial-scan profiles send the stored ScanFilterProfile rather than curPro. Every
            // other type selects a probing profile by name.
            if (curPro.ActionType == InstrumentAction.AcType.SpatialScan)
            {
                DeviceConduit?.SetGARSALIAFilterParameters(ScanFilterProfile);
            }
            else
            {
                DeviceConduit?.SetCurrentProbingProfile(curPro.name);
            }

            // The field is set whichever way the profile was sent, followed by a change
            // notification.
            _currentProfile = curPro;
            InterfaceConnector.AddToOutgoingQueue(new InstInterfacePakCurrentProfileChange());
        }

        public void UpdateApplyUiWithOkButton(InstrumentAction action, bool closedWithOK)
        {
            // Only pop-up actions are accepted. Any other type throws InvalidOperationException.
            if (action.ActionType != InstrumentAction.AcType.PopUIwithOkButton)
            {
                throw new InvalidOperationException();
            }

            DeviceConduit?.ApplyUIwithOkButton(action, closedWithOK);
        }

        /// <summary>
        /// Picks the conduit call from the action type. A type whose interface is unsupported falls
        /// through to the later checks. For example, a DriveToPoint action on an instrument with
        /// probing but no driving interface reaches the end and is sent as a one-entry probing
        /// profile set.
        /// </summary>
        public void UpdateActionProfile(InstrumentAction ac)
        {
            if (ac.ActionType == InstrumentAction.AcType.DriveToPoint)
            {
                if (DeviceConduit?.SupportsDrivingInterface() == true)
                {
                    DeviceConduit?.SetDriveParameters(ac);
                    return;
                }
            }

            if (ac.ActionType == InstrumentAction.AcType.TargetSearch)
            {
                if (DeviceConduit?.SupportsDrivingInterface() == true)
                {
                    DeviceConduit?.SetTargetSearchParameters(ac);
                    return;
                }
            }

            if (ac.ActionType == InstrumentAction.AcType.LevelMeas)
            {
                if (DeviceConduit?.SupportsLevelInterface() == true)
                {
                    DeviceConduit?.SetLevelMeasureParameters(ac);
                    return;
                }
            }

            if (ac.ActionType == InstrumentAction.AcType.SpatialScan)
            {
                if (DeviceConduit?.SupportsScanningInterface() == true)
                {
                    DeviceConduit?.SetGARSALIAFilterParameters(ac);
                    return;
                }
            }

            if (ac.ActionType == InstrumentAction.AcType.PopUIwithOkButton)
            {
                // Pop-up actions are applied as if closed with OK.
                DeviceConduit?.ApplyUIwithOkButton(ac, true);
                return;
            }

            if (DeviceConduit?.SupportsProbingInterface() == true)
            {
                // The set sent to the instrument holds only this single action.
                ActionProfiles ap = new ActionProfiles();
                ap.acs.Add(ac);
                DeviceConduit?.SetProbingProfiles(ap);
            }
        }

        public void EnqueueNewPacket(InstPak packet)
        {
            // Goes to the connector's outgoing queue, toward the instrument. It is dropped while
            // no Processor exists.
            Processor?.EnqueueNewPacket(packet);
        }

        public void SetIMeasurementPlacement(IMeasurementPlacement placement)
        {
            Processor?.SetIMeasurementPlacement(placement);
        }

        /// <summary>
        /// Needs the conduit and its connector to exist.
        /// </summary>
        public void AcceptJumpInstrument(Instrument newInstToy)
        {
            DeviceConduit.GetInstrumentConnector().BuildingInstrument = newInstToy;
        }

        public void MeasureLevel()
        {
            // Reading CanMeasureLevel also refreshes MeasureLevelProfile from the instrument
            // before it is used below.
            if (CanMeasureLevel)
            {
                // Runs in the background. This method returns without waiting and does not report
                // the result.
                Task.Run(() =>
                {
                    if (MeasureLevelProfile != null)
                    {
                        DeviceConduit.MeasureLevel(MeasureLevelProfile);
                    }
                });
            }
        }

        /// <summary>
        /// Ignored when no probing profiles are loaded. The list is replaced with MakeCopy results,
        /// and CurrentProfile is not re-pointed into the new list.
        /// </summary>
        public void SyncInstrumentActions(IEnumerable<InstrumentAction> instrumentActions)
        {
            if (CurrentProbingProfiles != null)
            {
                CurrentProbingProfiles.acs = instrumentActions.Select(c => c.MakeCopy()).ToList();
            }
        }

        public void Dispose()
        {
            //kill thread...kill conduit...kill all disposables
            Processor?.Dispose();
            // The Processor is disposed before the wait handles that its packet handlers signal.
            _driveInProgressWaiter?.Dispose();
            _takingMeasurementWaiter?.Dispose();
            _initiated?.Dispose();
            DeviceConduit.Dispose();
        }

        /// <summary>
        /// Starts processing as soon as it is constructed. Its base reads the connector's
        /// InstrumentChangeQueueOut and passes each batch to the owning interface's OnProcessData.
        /// </summary>
        public class InstrumentChangeProcessor : GarsaliaQueueProcessor
        {
            private readonly LiveInstrumentInterface _vm;
            private readonly InstrumentConnector _connect;

            /// <summary>
            /// The base processor consumes the connector's change queue, which the instrument side
            /// fills.
            /// </summary>
            public InstrumentChangeProcessor(LiveInstrumentInterface vm, InstrumentConnector connect) : base(connect.InstrumentChangeQueueOut)
            {
                _vm = vm;
                _connect = connect;
                StartProcessor();
            }

            public void EnqueueNewPacket(InstPak pak)
            {
                // Packets go out through the connector toward the instrument.
                _connect.AddToOutgoingQueue(pak);
            }

            public void SetIMeasurementPlacement(IMeasurementPlacement placement)
            {
                _connect.MeasurementPlacement = placement;
            }

            public void AddToIncomingQueue(InstPak pak)
            {
                // Feeds a packet back in through the connector's incoming side. The scan commit is
                // sent this way.
                _connect.AddToIncomingQueue(pak);
            }

            public override async Task OnProcessData(List<object> data)
            {
                // The shield is passed as a lambda, so each packet sees its current value rather
                // than a snapshot.
                await _vm?.OnProcessData(data, () => QueueShieldActive);
                // Markers are processed for the whole batch, even when the shield stopped dispatch
                // part of the way through.
                GarsaliaQueue.ProcessQueueMarkers(data);
            }
            
            public Task WaitForQueuePacketsToBeProcessed()
            {
                // A paused processor cannot drain, so an empty task is returned at once.
                if (Paused)
                {
                    return Task.Run(() =>
                    {
                    });
                }

                // Runs on a pool thread. It places a marker in the data-in queue and waits for it,
                // then does the same for the change-out queue, so both have drained up to this
                // point.
                return Task.Run(() =>
                {
                    _connect.InstDataQueueIn.MarkQueueAndWaitForMarkerToBeProcessed();
                    _connect.InstrumentChangeQueueOut.MarkQueueAndWaitForMarkerToBeProcessed();
                }); // wait till queue is clear
            }
        }
    }
}
