/*
 * Emulates a connected measuring instrument. It owns one fake view per capability (probing,
 * scanning, driving, weather, level, modeling, remote GUI) and hands them to the host through the
 * Get...Interface overrides. Connect wires each nested view to this object, announces the name and
 * HUD status, sends random weather data and makes an initial drive that emits one probe point.
 * Outgoing messages go through the Send... helpers, which mostly drop them while no host
 * connection handler is registered. Many members read fakeInst, so PopMainGui must create the form
 * before profile access, general status messages or simulated buttons are used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.AddIn;
using System.Threading;
using System.Timers;

using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Instruments.AddInFramework;
using System.Windows;
using GARSALIA.Logging;


namespace GARSALIA.Instruments.FakeInstrumentAddIn
{
    [AddIn("Fake Instrument", Version = "1.0.0.0", Publisher = "Sample Metrology Works", Description = "Fake Instrument Interface ")]
    public class FakeInstrumentAddIn : InstrumentConnectAddInView
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("FakeInstrumentAddIn");

        /// <summary>
        /// With no registered handler, returns the Heartbeat flag directly. Otherwise it pushes the
        /// flag through OnHeartbeat and returns null, so the caller gets the value by callback.
        /// </summary>
        public override bool? RequestHeartbeat()
        {
            if (_hostConnectEventHandlers == null)
                return Heartbeat;

            _hostConnectEventHandlers.OnHeartbeat(Heartbeat);
            return null;
        }
        /// <summary>
        /// Nothing in this class changes it; its value is what RequestHeartbeat reports.
        /// </summary>
        public bool Heartbeat = true;

        //! nested AddInViews that provide the interface we are emulating....
        internal ProbeAddInView _probing = new FakeProbing();
        /// <summary>
        /// The nested views are created with this object and have no parent until Connect calls
        /// their SetParent methods.
        /// </summary>
        internal ScannerAddInView _scanning = new FakeScanning();
        private DriveAddInView _driving = new FakeDriving();
        private WeatherStationAddInView _weather = new FakeWeather();
        private ModelAddInView _modeling = new FakeModeling();
        private LevelAddInView _level = new FakeLevel();


        private RemoteGuiAddInView _remoteGui;
        /// <summary>
        /// Stays null until PopMainGui creates either the WPF form or the dummy form.
        /// </summary>
        internal IFakeInstrumentForm fakeInst = null;

        /// <summary>
        /// Echoes the model id and declares that there are no connection parameters, no discovery,
        /// and that several instruments may be connected.
        /// </summary>
        public override ConnectionAttributes GetConnectionParameters(string forThisModelID)
        {
            ConnectionAttributes attrs = new ConnectionAttributes()
            {
                modelID = forThisModelID,
                hasConnectionParameters = false,
                canDiscoverParameters = false,
                okToConnectMultipleInstruments = true
            };

            return attrs;

        }

        /// <summary>
        /// Discovery is not supported, so an empty list is always returned.
        /// </summary>
        public override List<ConnectionAttributes> GetDiscoverableConnectionParameters(string forThisModelID)
        {
            return new List<ConnectionAttributes>();
        }
        public override UnitsProfile GetInstrumentUnitsProfile()
        {
            UnitsProfile profile = new UnitsProfile()
            {
                AngleUnits = UnitOfAngle.UnitType.Degree,
                LengthUnits = UnitOfLength.UnitType.Meter,
                TemperatureUnits = UnitOfTemperature.UnitType.Celsius,
                PressureUnits = UnitOfPressure.UnitType.Kilopascal
            };

            return profile;
        }

        /// <summary>
        /// These scan-related public switches are not read anywhere in this class.
        /// </summary>
        public bool send1ScanLinePerPacket = false;

        public bool sendScanUpdatesOnly = false;
        public bool varyNumberOfPtsPerScanLine = true;

        /// <summary>
        /// FakeDriving.DriveToPoint sets this flag and stores a copy of the driven point in
        /// lastDrivenPoint.
        /// </summary>
        public bool hasDrivenPoint = false;

        public NVector lastDrivenPoint = new NVector();

        /// <summary>
        /// Only the remote GUI view needs this object at construction; the other views get it later
        /// in Connect.
        /// </summary>
        public FakeInstrumentAddIn()
        {
            _remoteGui = new FakeRemoteGui(this);
        }
        /// <summary>
        /// Runs on the finalizer thread and only tears down the form if PopMainGui ever created it.
        /// </summary>
        ~FakeInstrumentAddIn()
        {
            //! clean up window
            if (fakeInst != null)
            {
                fakeInst.Hide();
                fakeInst.Dispose();
            }

        }
        /// <summary>
        /// The returned attributes are a new object built from the input ones. The casts below rely
        /// on the fields still holding the fake view types assigned at field initialization.
        /// </summary>
        public override bool Connect(ConnectionAttributes inputConnectionAttributes, out ConnectionAttributes connectedConnectionAttributes, out StatusChangedEventArgs conStatus)
        {
            connectedConnectionAttributes = new ConnectionAttributes(inputConnectionAttributes);

            //! inform nested addin views of parent and prepare for activation....
            (_modeling as FakeModeling).SetParent(this);
            
            FakeProbing probing = _probing as FakeProbing;
            probing.SetParent(this);
            // Asks probing for its targets and acquisition profiles during connection.
            probing.GetSelectableTargets();
            probing.GetAcquisitionProfiles();

            (_scanning as FakeScanning).SetParent(this);

            FakeDriving driving = _driving as FakeDriving;
            driving.SetParent(this);

            (_level as FakeLevel).SetParent(this);
            (_weather as FakeWeather).SetParent(this);

            conStatus = new StatusChangedEventArgs();

            logger.Debug("ConnectionAttributes modelID = " + inputConnectionAttributes.modelID);

            if (_hostConnectEventHandlers != null)
            {
                // The announced name ends with today's date converted to a string.
                SendInstrumentName("SimGARSALIA|Fake Inst|" + DateTime.Today.Date.ToString());

                SendHUDStatusMsg(hudStatusType.connected);
                SendHUDStatusMsg(hudStatusType.waitingForController);
            }


            // Weather data goes to the weather view even when no host handler is registered.
            FakeWeatherConditionsChange();  //! send initial weather station data
            // The initial drive blocks for 1.5 s and sends one random probe point, so Connect
            // takes at least that long.
            lastDrivenPoint = new NVector(1000.0, 1100.0, 10);
            driving.DriveToPoint(driving.GetDriveParameters(), lastDrivenPoint);

            // Only hudStat is set on the returned status, and Connect always reports success.
            conStatus.hudStat = hudStatusType.connected;
            return true;
        }
        public override bool Reinitialize()
        {
            return true;
        }
        public override void RequestModelUpdate()
        {

        }
        /// <summary>
        /// Measurements with no point data, or sent while no handler is registered, are dropped.
        /// </summary>
        public void SendProbeUpdate(Measurement meas)
        {            
            if (meas.pointData.Count>0 && _hostConnectEventHandlers != null)
            {
                _hostConnectEventHandlers.OnUpdate(meas);
            }          
        }

        public void SendGeneralStatusMsg(string msg)
        {            
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs statusEventArgs = new StatusChangedEventArgs();
                statusEventArgs.generalStatusMsg = msg;

                // Maps the form's condition one-to-one onto a HUD status; a condition not listed
                // here leaves hudStat at its default. fakeInst must exist once a handler is
                // registered.
                switch (fakeInst.CurrentCondition)
                {
                    case FakeInstrumentForm.econdition.waitingForController:
                        statusEventArgs.hudStat = hudStatusType.waitingForController;
                        break;
                    case FakeInstrumentForm.econdition.completedController:
                        statusEventArgs.hudStat = hudStatusType.completedController;
                        break;
                    case FakeInstrumentForm.econdition.error:
                        statusEventArgs.hudStat = hudStatusType.error;
                        break;
                    case FakeInstrumentForm.econdition.precondition:
                        statusEventArgs.hudStat = hudStatusType.precondition;
                        break;
                    case FakeInstrumentForm.econdition.warning:
                        statusEventArgs.hudStat = hudStatusType.warning;
                        break;
                    case FakeInstrumentForm.econdition.warningDontUnpopOnReady:
                        statusEventArgs.hudStat = hudStatusType.warningDontUnpopOnReady;
                        break;
                    case FakeInstrumentForm.econdition.information:
                        statusEventArgs.hudStat = hudStatusType.information;
                        break;
                    case FakeInstrumentForm.econdition.disconnected:
                        statusEventArgs.hudStat = hudStatusType.disconnected;
                        break;
                }
                _hostConnectEventHandlers.OnStatusChangedHandler(statusEventArgs);
            }
        }
        public void SendInstrumentName(string name)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs statusEventArgs = new StatusChangedEventArgs();
                statusEventArgs.instrumentName = name;
                _hostConnectEventHandlers.OnStatusChangedHandler(statusEventArgs);
            }
        }
        public void SendMeasurementStatusMsg(string msg)
        {
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs statusEventArgs = new StatusChangedEventArgs();
                statusEventArgs.measStatusMsg = msg;
                _hostConnectEventHandlers.OnStatusChangedHandler(statusEventArgs);
       
            }
        }
    
   
        public void SendHUDStatusMsg(hudStatusType hudStatus)
        {           
            if (_hostConnectEventHandlers != null)
            {
                StatusChangedEventArgs statusEventArgs = new StatusChangedEventArgs();
                statusEventArgs.hudStat = hudStatus;
                _hostConnectEventHandlers.OnStatusChangedHandler(statusEventArgs);
            }
        }

        /// <summary>
        /// A measureStopped status first stops probing with the current acquisition profile, even
        /// when no handler is registered to receive the message.
        /// </summary>
        public void SendHUDStatusMsg(hudStatusType hudStatus, string msg)
        {
            if (hudStatus == hudStatusType.measureStopped)
            {
                FakeProbing fakeProber = _probing as FakeProbing;
                if (fakeProber != null)
                {
                    fakeProber.StopMeasure(fakeProber?.GetCurrentAcquisitionProfile());
                }
                
            }
            if (_hostConnectEventHandlers != null)
             {
                 StatusChangedEventArgs statusEventArgs = new StatusChangedEventArgs();
                 statusEventArgs.hudStat = hudStatus;
                 statusEventArgs.generalStatusMsg = msg;
                 _hostConnectEventHandlers.OnStatusChangedHandler(statusEventArgs);
             }           
         }

        /// <summary>
        /// Replaces any earlier handler; every Send... helper reads this one.
        /// </summary>
        public override void RegisterConnectionEventHandler(InstrumentConnectionHostEventHandlers handler)
        {
            _hostConnectEventHandlers = handler;

        }
        public override bool GetSystemInfo(out List<string> sysInfo)
        {
            sysInfo = new List<string>();
            sysInfo.Add("GARSALIA Laser Tracker Simulator");
            return true;
        }
        public override bool SetAutomationMode(bool on)
        {
            return false;
        }
        public override bool HasSettingsToShow(out List<string> settingsNames)
        {
            settingsNames = null;
            return false;

        }
        /// <summary>
        /// Reports success with null results, although HasSettingsToShow reports no settings.
        /// </summary>
        public override bool ShowSettings(string settingsName, out InstrumentAction results)
        {
            results = null;
            return true;
        }

        public override void ApplyUIwithOkButton(InstrumentAction settings, bool closedWithOK)
        {

        }
        public override bool HasHomeCommand()
        {
            return true;
        }
        /// <summary>
        /// No motion is simulated; the method only sends a waitingForController status.
        /// </summary>
        public override bool Home()
        {
            SendHUDStatusMsg(hudStatusType.waitingForController);
            return true;
        }

        /// <summary>
        /// Waits 500 ms to mimic the disconnect time, then closes the window if it was popped.
        /// </summary>
        public override bool Disconnect()
        {
            // Blocks for 500 ms with the same timer-and-event wait that FakeDriving.InsertDelay
            // uses.
            AutoResetEvent waiter = new AutoResetEvent(false);
            System.Timers.Timer delayTimer = new System.Timers.Timer(500);
            delayTimer.Elapsed += delegate (object sender, ElapsedEventArgs args)
                {
                    waiter.Set();
                };
            delayTimer.Start();
            waiter.WaitOne();
            delayTimer.Dispose();

            // Null-conditional calls, because the form exists only if PopMainGui ran.
            fakeInst?.Hide();
            fakeInst?.Dispose();
            SendHUDStatusMsg(hudStatusType.disconnected);
            return true;
        }

        public override ImageTransferWrapper GetBitmap()
        {
            return new ImageTransferWrapper(Properties.Resources.fake_arm);
        }
        public override ProbeAddInView GetProbingInterface()
        {
            return _probing;
        }
        public override ScannerAddInView GetScanningInterface()
        {
            return _scanning;
        }
        public override DriveAddInView GetDrivingInterface()
        {
            return _driving;
        }
  
        public override WeatherStationAddInView GetWeatherStationInterface()
        {
            return _weather;
        }

        public override LevelAddInView GetLevelInterface()
        {
            return _level;
        }
        public override RemoteGuiAddInView GetRemoteGuiInterface()
        {
            return _remoteGui;
        }
        public override ModelAddInView GetModelingInterface()
        {
            return _modeling;
        }
        public override FrameworkElement GetAddInUI()
        {
            return new FakeInstrumentControl(this);
        }

        public void OnTipChange(TargetAttributes targAtt)
        {
            // The target type chooses which instrument model the host should show. Types not
            // listed here cause no change.
            // The vendor target names (Faro SMRs, AtaTord hollow/solid corner cubes, RPG RCR) are
            // not in targetType; each branch takes the reflector kind that stands for them.
            if (targAtt.targType == targetType.tt_reflector_default)
            {
                // Every branch takes the model file name from the modeling view; only the model id
                // differs.
                ConnectionAttributes attr = new ConnectionAttributes
                {
                    modelID = "Faro_Vantage",
                    modelFileName = this._modeling.GetModelFileName()
                };

                _hostConnectEventHandlers.OnConnectionAttributesChanged(attr);
            }
            else if(targAtt.targType == targetType.tt_reflector_cateye)
            {
                ConnectionAttributes attr = new ConnectionAttributes
                {
                    modelID = "API_Radian",
                    modelFileName = this._modeling.GetModelFileName()
                };

                _hostConnectEventHandlers.OnConnectionAttributesChanged(attr);
            }
            else if(targAtt.targType == targetType.tt_reflector_sce)
            {
                ConnectionAttributes attr = new ConnectionAttributes
                {
                    modelID = "Fake_Tracker",
                    modelFileName = this._modeling.GetModelFileName()
                };

                _hostConnectEventHandlers.OnConnectionAttributesChanged(attr);
            }
        }
        /// <summary>
        /// Reads the active profile from the form, so PopMainGui must have run.
        /// </summary>
        public string GetActiveAcProfile()
        {
            return fakeInst.GetCurrentProbingAc();
        }

        /// <summary>
        /// Accepts only names found among the probing view's acquisition profiles; for example,
        /// "Single Point" is what PrepareForDrivenMeasurement requests. Any other name leaves the
        /// form unchanged and returns false.
        /// </summary>
        public bool SetActiveAcProfile(string acProfileName)
        {
            ActionProfiles ap = (_probing as FakeProbing).GetAcquisitionProfiles();
            if (ap.HasActionByName(acProfileName))
            {
                fakeInst.SetCurrentProbingAc(acProfileName);
                return true;
            }
            return false;
        }

        public void TraceProgrammableButtons()
        {
            if (_probing == null)
                return;
            ((_probing as FakeProbing)).programmableButtons.TraceOutRelease();
        }
        /// <summary>
        /// Compares buttonId with the buttons mapped to "Measure/Stop" and "Send Update". A
        /// function with no mapped button yields null, which never equals an int, so its branch is
        /// skipped. Measure/Stop measures in probing mode and triggers a scan otherwise; any other
        /// id goes to the probing view as a button event with value 0.
        /// </summary>
        public void SimulateButtonPress(int buttonId, string buttonName)
        {
            if (buttonId == (_probing as FakeProbing).programmableButtons.GetButtonAssociatedWithFunctionName("Measure/Stop")?.buttonNum && fakeInst.IsInProbingMode() && _probing != null)
            {
                FakeProbing prb = (_probing as FakeProbing);
                // Copies the form's rates before each measurement, so changes made on the form
                // take effect on the next press.
                prb.ptsPerSecond = fakeInst.GetProbeScanPtsPerSecond();
                prb.ptsPerPacket = fakeInst.GetProbeScanPtsPerPacket();
                prb.Measure(fakeInst.GetCurrentProbingAc());
            }
            else if (buttonId == (_probing as FakeProbing).programmableButtons.GetButtonAssociatedWithFunctionName("Measure/Stop")?.buttonNum && !fakeInst.IsInProbingMode() && _scanning != null)
            {
                (_scanning as FakeScanning).ScanButtonHitInFakesWindow();
            }
            else if (buttonId == (_probing as FakeProbing).programmableButtons.GetButtonAssociatedWithFunctionName("Send Update")?.buttonNum && _probing != null)
            {
                //! send fake point....silent send in probing mode
                Measurement meas = new Measurement();

                Random rand = new Random();
                // Each coordinate is a fraction in [0, 1) times a random integer. For example, 0.5
                // × 200 gives x = 100; z can be negative because its integer lies between -20 and
                // 39.
                double x = rand.NextDouble()*rand.Next(175, 325);
                double y = rand.NextDouble()*rand.Next(150, 300);
                double z = rand.NextDouble()*rand.Next(-20, 40);
                NVector point = new NVector(x, y, z);
                NUnitVector n = MeasurementUtilities.GetApproachVector(point, 4.0);
                Random rand2 = new Random();
                meas.Add3dProbeMeas(point,n, DateTime.Now, rand2.Next(65, 72), null, null, null);

                meas.info.Add("Fake Probe Update");

                // Sent straight to the handler instead of through SendProbeUpdate, so it skips
                // that method's empty and null-handler checks.
                _hostConnectEventHandlers.OnUpdate(meas);
            }
            else
            {
                if (_probing != null)
                    ((_probing as FakeProbing)).OnButtonEvent(buttonId, 0);
            }
        }

        /// <summary>
        /// Random whole values, with exclusive upper bounds: temperature 18–21, pressure 745–784,
        /// humidity 35–59, part temperature 16–22. Only the part-temperature holder is created here
        /// before its value is set.
        /// </summary>
        public void FakeWeatherConditionsChange()
        {
            FakeWeather weather = _weather as FakeWeather;
            if (weather != null)
            {
                WeatherStationData data = new WeatherStationData();
                data.sourceName = "Fake Weather Station";
                data.sourceType = WeatherStationData.weatherSourceType.st_external;
                data.partTemperature = new WeatherStationValue();
                Random rand = new Random();
                data.temperature.Value = rand.Next(18, 22);
                data.pressure.Value = rand.Next(745, 785);
                data.humidity.Value = rand.Next(35, 60);
                data.partTemperature.Value = rand.Next(16, 23);
                weather.OnWeatherConditionsChanged(data);
            }
        }
        public void PopMainGui()
        {
            if (fakeInst == null)
            {
                // Unit tests get the dummy form, which has no window; any other run gets the WPF
                // form.
                fakeInst = GARSALIA.Core.Globals.InUnitTest ? new DummyFakeInstrumentForm(this) as IFakeInstrumentForm : new FakeInstrumentForm(this) as IFakeInstrumentForm;
                fakeInst.SetOwner(this);
                FakeProbing prb = _probing as FakeProbing;
                if (prb != null)
                {
                    // These rates come from the form; the dummy form gives 2000 points per second
                    // and 100 per packet. Scanning gets fixed values of 10 lines/s and 200 points
                    // per line.
                    prb.ptsPerSecond = fakeInst.GetProbeScanPtsPerSecond();
                    prb.ptsPerPacket = fakeInst.GetProbeScanPtsPerPacket();
                }
                FakeScanning scn = _scanning as FakeScanning;
                if (scn != null)
                {
                    scn.linesPerSecond = 10.0;
                    scn.ptsPerLine = 200;
                }
            }
            // The form is created only once, but Show runs on every call.
            fakeInst.Show();
        }

        /// <summary>
        /// Does nothing with fewer than two transforms or with an index past the end. With fewer
        /// than 8 transforms, link 3 rotates about Y and all other links about Z. With 8 or more,
        /// links 3, 5 and 7 rotate about X and the rest about Z. For example, DriveToPoint's phi -
        /// 90 on link 3 turns about Y on a small model and about X on a large one.
        /// </summary>
        public void UpdateModel(int linkIdx, double linkValue)
        {
            FakeModeling instModel = _modeling as FakeModeling;
            IList<NTransform> transforms = instModel.GetLinkTransforms();
            if ((transforms.Count<2) || (linkIdx >= transforms.Count))
                return;
            NAngleVector.Component rotation = NAngleVector.Component.Z;
            if (transforms.Count < 8)
            {
                switch (linkIdx - 2)
                {
                    case 1:
                        rotation = NAngleVector.Component.Y;
                        break;
                    default:
                        rotation = NAngleVector.Component.Z;
                        break;

                }
            }
            else
            {
                if (((linkIdx - 2) == 1) || ((linkIdx - 2) == 3) || ((linkIdx - 2) == 5))
                    rotation = NAngleVector.Component.X;
            }
            transforms[linkIdx].SetRotationComponent(
                    rotation,
                    linkValue, false);

            // Pushes the updated transforms after the single link has been set.
            instModel.UpdateAndPushModelTransforms();
            
        }
    }
}
