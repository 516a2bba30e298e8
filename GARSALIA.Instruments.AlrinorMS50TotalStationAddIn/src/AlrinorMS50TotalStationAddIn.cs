/*
 * Connects a total-station device object to the host's instrument add-in interface. It loads and
 * saves connection parameters, connects the device and subscribes to its events, and passes
 * status, power and model updates to the host handlers stored by RegisterConnectionEventHandler.
 * Connect gives the probing, driving and scanning helpers this add-in as their parent, so it must
 * run before those helpers are used; each helper is created once and handed out by the
 * Get...Interface methods. Device callbacks set the HUD status, reselect the probe target and
 * rotate joints of the 3D model, while a timer reads the battery after one second and then every
 * minute. ShowSettings carries out the actions that HasSettingsToShow lists, two of which open
 * dialogs on their own STA threads.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Threading;

using GeoComClient.GeoComTypes;

using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;

#pragma warning disable CA1303
namespace GARSALIA.Instruments.AlrinorMS50TotalStationAddIn
{
    /// <summary>
    /// We can add the AddInAttribute to our class to make it easier to identify in the Visual Studio Add-in Wizard
    /// </summary>
    [AddIn( "Alrinor MS50/60", Version = "1.0.0.0",
            Publisher = "Example Metrology Co",
            Description = "Alrinor MS50/60 Total Station Instrument Interface " )]
    public class AlrinorMS50TotalStationAddIn : InstrumentConnectAddInView
    {
        /// <summary>
        /// Created with the add-in; ModelUpdate casts it back to the concrete type to reach its
        /// link transforms.
        /// </summary>
        private readonly ModelAddInView _modeling = new AlrinorMS50TotalStationModeling();
        /// <summary>
        /// The probing, driving and scanning helpers are created once here, and each Connect call
        /// gives them this add-in as their parent again.
        /// </summary>
        private readonly ProbeAddInView _probing = new AlrinorTotalStationProbing();
        private readonly DriveAddInView _driving = new AlrinorTotalStationDriving();
        private readonly ScannerAddInView _scanning = new AlrinorTotalStationScanning();
        /// <summary>
        /// Background STA thread that owns the video dialog while it is shown; when it is null or
        /// no longer alive, PopVlcGui may start a new one.
        /// </summary>
        private Thread _staThread;
        /// <summary>
        /// Assigned on the STA thread when the dialog is built, and cleared by
        /// CheckAndCloseVideoDialog once that thread has signalled _waiter.
        /// </summary>
        internal AlrinorVideo _AlrinorVideo;
        /// <summary>
        /// Dispatcher of the video dialog's thread, captured in the dialog's Load handler; it stays
        /// null until Load has run, and CheckAndCloseVideoDialog uses it to queue Close onto that
        /// thread.
        /// </summary>
        private Dispatcher guiDispatcher;

        /// <summary>
        /// Background STA thread for the relative-motion form, started by PopRotationGui following
        /// the same pattern as the video thread.
        /// </summary>
        private Thread _staRotThread;
        internal RotationForm _RotationForm;

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger( "AlrinorMS50TotalStationAddIn" );

        /// <summary>
        /// A single device object lives for the add-in's lifetime; every Connect removes and
        /// re-adds its event handlers, so each handler is subscribed once.
        /// </summary>
        private AlrinorMS50 _device = new AlrinorMS50();

        /// <summary>
        /// Starts as a one-shot 1 s timer in Connect; OnDeviceTimedEvent turns it into a repeating
        /// 60 s timer. Elapsed is raised on a thread-pool thread, not on the caller's thread.
        /// </summary>
        private System.Timers.Timer _deviceTimer = new System.Timers.Timer(); // Timer used to read battery level

        /// <summary>
        /// Starts unsignalled; the video thread resets it before ShowDialog and sets it when
        /// ShowDialog returns, and CheckAndCloseVideoDialog blocks on it.
        /// </summary>
        private readonly ManualResetEvent _waiter = new ManualResetEvent(false);

        /// <summary>
        /// Reset before and set after the rotation form's ShowDialog, on the rotation thread.
        /// </summary>
        private readonly ManualResetEvent _RotWaiter = new ManualResetEvent(false);

        /// <summary>
        /// HasSettingsToShow reads the device's capabilities through this property each time it is
        /// called.
        /// </summary>
        public AlrinorMS50 Device
        {
            get { return _device; }
        }

        /// <summary>
        /// Returns saved attributes for the model ID when DeSerialize succeeds; otherwise it builds
        /// two defaults, an IP-address parameter marked selected and COM port 1 not selected.
        /// Connect calls Serialize only after a successful connection.
        /// </summary>
        public override ConnectionAttributes GetConnectionParameters( string forThisModelID )
        {
            var connectionAttributesFromAppSettings = new ConnectionAttributes {
                modelID = forThisModelID, hasConnectionParameters = true, canDiscoverParameters = false
            };

            if (!connectionAttributesFromAppSettings.DeSerialize())
            {
                // Clearing first leaves exactly the two defaults in the list, whatever DeSerialize
                // may have added before it failed.
                connectionAttributesFromAppSettings.parameters.Clear();

                var param1IP = new SelectableConnectionParameter<IPAddressConnectionParameter>(new IPAddressConnectionParameter("192.168.254.3"));

                // Only the IP parameter is marked selected, so the network connection is the
                // default choice offered.
                param1IP.selected = true;

                connectionAttributesFromAppSettings.parameters.Add( param1IP );

                var param2Port = new SelectableConnectionParameter<CommPortConnectionParameter>(new CommPortConnectionParameter(1));
                param2Port.selected = false;

                connectionAttributesFromAppSettings.parameters.Add( param2Port );
            }

            return connectionAttributesFromAppSettings;
        }

        /// <summary>
        /// canDiscoverParameters is false above, so discovery always returns an empty list.
        /// </summary>
        public override List<ConnectionAttributes> GetDiscoverableConnectionParameters( string forThisModelID )
        {
            return new List<ConnectionAttributes>();
        }

        /// <summary>
        /// Sets the helpers' parent, rewires the device event handlers, turns the selected
        /// parameter into an address and port, and calls the device's Connect. On success it saves
        /// the attributes, reports connected with a copy of them and starts the battery timer. On
        /// failure it reports a HUD error and leaves connectedConnectionAttributes null.
        /// </summary>
        public override Boolean Connect( ConnectionAttributes inputConnectionAttributes, out ConnectionAttributes connectedConnectionAttributes, out StatusChangedEventArgs conStatus )
        {
            ( _probing as AlrinorTotalStationProbing ).SetParent(this);
            ( _driving as AlrinorTotalStationDriving ).SetParent(this);
            ( _scanning as AlrinorTotalStationScanning ).SetParent(this);

            // Both out values get a value before any branch, so every return path has them; the
            // attributes stay null unless the connection succeeds.
            conStatus = new StatusChangedEventArgs();
            connectedConnectionAttributes = null;

            // Handle events from Alrinor device
            _device.MeasurementArrived -= MeasurementArrived;
            _device.ModelUpdate -= ModelUpdate;
            _device.ErrorCallback -= ErrorCallback;
            _device.ConnectCallBack -= ConnectCallback;
            _device.MeasurementArrived += MeasurementArrived;
            _device.ModelUpdate += ModelUpdate;
            _device.ErrorCallback += ErrorCallback;
            _device.ConnectCallBack += ConnectCallback;

            var inputConnectionParameters = inputConnectionAttributes.SelectedConnectionParameter;

            // These defaults are passed on when the selected parameter is neither type. Only the
            // COM branch changes the port, so an IP connection always uses 1212: an IP parameter
            // gives (its ipAddress, 1212), and COM 3 gives ("COM Port", 3).
            var address = "";
            var port = 1212;

            // IP
            var ipCp = inputConnectionParameters as IPAddressConnectionParameter;
            if (ipCp != null)
            {
                address = ipCp.ipAddress;
            }

            // COMPort
            var commCp = inputConnectionParameters as CommPortConnectionParameter;
            if (commCp != null)
            {
                // For serial connections the address is this fixed text, and the port argument
                // carries the COM number.
                address = "COM Port";
                // If reading commValue throws, the error is logged at debug level and the port
                // stays 1212.
                try
                {
                    port = commCp.commValue;
                }
                catch (Exception ex)
                {
                    logger.Debug( "ConnectionAttributes value2 port error: ", ex );
                }
            }

            var connect_ok = _device.Connect( address, port );

            if (connect_ok)
            {
                // Saved only after a successful connect; GetConnectionParameters reads saved
                // attributes back through DeSerialize.
                inputConnectionAttributes.Serialize();
                
                conStatus.hudStat = hudStatusType.connected;
                // The caller receives a new attributes object built from the input, not the input
                // itself.
                connectedConnectionAttributes = new ConnectionAttributes( inputConnectionAttributes );

                // With AutoReset false the first tick fires once, about one second after
                // connecting, so the battery is reported soon after connecting.
                _deviceTimer.Interval = 1000; // Arbitrary time for first poll
                // The Elapsed handler is removed before it is added, so after a reconnect every
                // tick still reads the battery once.
                _deviceTimer.Elapsed -= OnDeviceTimedEvent;
                _deviceTimer.Elapsed += OnDeviceTimedEvent;
                _deviceTimer.AutoReset = false;  // Reset interval on first call
                _deviceTimer.Start();
            }
            else
            {
                conStatus.hudStat = hudStatusType.error;
            }

            return connect_ok;
        }

        /// <summary>
        /// Trace: Connect sets 1000 ms with AutoReset false, and the first tick switches to 60000
        /// ms with AutoReset true and restarts; later ticks skip the switch because AutoReset is
        /// already true. Every tick, the first included, reads and reports the battery. A new
        /// Connect sets the timer back to 1000 ms one-shot.
        /// </summary>
        private void OnDeviceTimedEvent( Object source, ElapsedEventArgs e )
        {
            // After first reading, restart with standard polling interval (1 minute)
            if (!_deviceTimer.AutoReset)
            {
                _deviceTimer.Interval = 60000; // Standard Interval
                _deviceTimer.AutoReset = true;
                _deviceTimer.Start();
            }

            // Add additional periodic functions below
            ReadAndSendPowerSourceInfo();
        }

        /// <summary>
        /// No reset is done; the method always returns false.
        /// </summary>
        public override Boolean Reinitialize()
        {
            // Reset this add-in
            return false;
        }

        public override void RequestModelUpdate()
        {
            // Not implemented
        }

        /// <summary>
        /// Stores the host handlers; the Send... methods do nothing while this is null, and the
        /// power report also goes through it.
        /// </summary>
        public override void RegisterConnectionEventHandler( InstrumentConnectionHostEventHandlers handler )
        {
            this._hostConnectEventHandlers = handler;
        }

        /// <summary>
        /// Declares degrees, meters, Celsius and kilopascals as the units of this instrument's
        /// values.
        /// </summary>
        public override UnitsProfile GetInstrumentUnitsProfile()
        {
            var profile = new UnitsProfile();

            profile.AngleUnits = UnitOfAngle.UnitType.Degree;
            profile.LengthUnits = UnitOfLength.UnitType.Meter;
            profile.TemperatureUnits = UnitOfTemperature.UnitType.Celsius;
            profile.PressureUnits = UnitOfPressure.UnitType.Kilopascal;

            return profile;
        }

        // Get System Info (SN, FW...)
        public override bool GetSystemInfo(out List<string> sysInfo)
        {
            // Returns one fixed string; the device name and serial number reach the host through
            // ConnectCallback instead.
            sysInfo = new List<string>();
            sysInfo.Add( "Alrinor TotalStation" );
            return true;
        }

        public override bool SetAutomationMode( bool on )
        {
            // Not Implemented, no "Remote Only" mode
            return false;
        }

        /// <summary>
        /// Builds the list from live capability queries on each call, so entries can differ between
        /// instruments. The tilt-compensator pair, power-off and relative-motion entries are always
        /// present. Each name must match a string ShowSettings compares against.
        /// </summary>
        public override bool HasSettingsToShow( out List<string> settingsNames )
        {
            settingsNames = new List<string>();

            if (Device.IsMotorized())
            {
                settingsNames.Add( "Change Face" );
            }

            if (Device.HasLaserPointer())
            {
                settingsNames.Add( "Laser Pointer ON" );
                settingsNames.Add( "Laser Pointer OFF" );
            }

            settingsNames.Add( "Tilt Compensator ON" );
            settingsNames.Add( "Tilt Compensator OFF" );

            if (Device.HasAtr())
                settingsNames.Add( "Acquire" );

            if (Device.HasPowerSearch())
            {
                settingsNames.Add( "Power Search" );
            }

            settingsNames.Add( "Power Instrument Off" );

            if (Device.IsNovaSeries())
            { 
                settingsNames.Add( "Show Camera Video" );
            }

            settingsNames.Add( "Show Relative Motion" );

            return true;
        }

        /// <summary>
        /// Performs the named setting action on the instrument
        /// </summary>
        public override Boolean ShowSettings( String settingsName, out InstrumentAction results )
        {
            // The action carries the setting's name, and each handled branch adds one result
            // message to its parameters.
            results = new InstrumentAction( InstrumentAction.AcType.Custom );
            results.name = settingsName;

            // Names are compared exactly and case-sensitively; an unknown name falls through to
            // the final return false with no result message.
            if (settingsName == "Change Face")
            {
                if (_device.ReverseFace())
                {
                    results.parameters.Add( new ActionParamString( "Change Face succeeded", false ) );
                    return true;
                }
                else
                {
                    results.parameters.Add( new ActionParamString( "Change Face failed", false ) );
                    return false;
                }
            }
            else if (settingsName == "Acquire")
            {
                // onOff records whether this branch switched ATR on, so that only then is it
                // switched off afterwards. If ATR was already on, or reflectorless mode is active,
                // the ATR state is left as it was.
                Boolean onOff = false;
                Boolean retVal;

                // Ensure Fine ATR mode is on
                if (!( this._device.IsReflectorlessActive() ) && (!_device.GetAtrState()))
                {
                    onOff = true;
                    _device.SetAtrState( onOff );
                }

                // Take measurement
                var drive = GetDrivingInterface( );
                // The target search is delegated to the driving helper with a null argument; its
                // result decides the message and the return value.
                if ( drive.DoTargetSearch( null ))
                {
                    results.parameters.Add( new ActionParamString( "Acquire succeeded", false ) );
                    retVal = true;
                }
                else
                {
                    results.parameters.Add( new ActionParamString( "Acquire failed", false ) );
                    retVal = false;
                }

                // Turn back off, if ON
                if (onOff)
                {
                    _device.SetAtrState( false );
                }
                
                return retVal;
            }
            else if (settingsName == "Power Search")
            {
                if (_device.PerformPowerSearch( ))
                {
                    results.parameters.Add( new ActionParamString( "Power Search succeeded", false ) );
                    return true;
                }
                else
                {
                    results.parameters.Add( new ActionParamString( "Power Search failed", false ) );
                    return false;
                }
            }
            else if (settingsName == "Single Shot Autofocus")
            {
                if (_device.CameraSingleShotAutoFocus( ))
                {
                    results.parameters.Add( new ActionParamString( "Autofocus succeeded", false ) );
                    return true;
                }
                else
                {
                    results.parameters.Add( new ActionParamString( "Autofocus failed", false ) );
                    return false;
                }
            }
            else if (settingsName == "Power Instrument Off")
            {
                // After the device confirms power-off, Disconnect closes the video dialog, stops
                // the timer and sends disconnected before the success message is added.
                if (_device.InstrumentPower( COM_TPS_STOP_MODE.COM_TPS_STOP_OFF ))
                {
                    Disconnect();
                    results.parameters.Add( new ActionParamString( "Power Instrument Off succeeded", false ) );
                    return true;
                }
                else
                {
                    results.parameters.Add( new ActionParamString( "Power Instrument Off failed", false ) );
                    return false;
                }
            }
            else if (settingsName == "Show Camera Video")
            {
                // The dialog opens on its own thread and this returns true at once; if the dialog
                // thread is still alive, the request does nothing.
                PopVlcGui();
                return true;
            }
            else if (settingsName == "Show Relative Motion")
            {
                // Same asynchronous pattern as the video dialog, using the rotation thread.
                PopRotationGui();
                return true;
            }
            else if (settingsName=="Laser Pointer ON")
            {
                bool retVal = _device.SetLaserPointer(true);
                if ( retVal )
                {
                    results.parameters.Add( new ActionParamString( "Laser Pointer ON", false ) );
                    return retVal;
                }
                else
                {
                    results.parameters.Add( new ActionParamString( "Laser Pointer ON failed", false ) );
                    return retVal;
                }
            }
            else if (settingsName == "Laser Pointer OFF" )
            {
                bool retVal = _device.SetLaserPointer( false );
                if ( retVal )
                {
                    results.parameters.Add( new ActionParamString( "Laser Pointer OFF succeeded", false ) );
                    return retVal;
                }
                else
                {
                    results.parameters.Add( new ActionParamString( "Laser Pointer OFF failed", false ) );
                    return retVal;
                }
            }
            else if (settingsName == "Tilt Compensator ON")
            {
                bool retVal = _device.SetTiltCompensator( true );
                if (retVal)
                {
                    results.parameters.Add( new ActionParamString( "Tilt Compensator ON succeeded", false ) );
                    return retVal;
                }
                else
                {
                    results.parameters.Add( new ActionParamString( "Tilt Compensator ON failed", false ) );
                    return retVal;
                }
            }
            else if (settingsName == "Tilt Compensator OFF")
            {
                bool retVal = _device.SetTiltCompensator( false );
                if (retVal)
                {
                    results.parameters.Add( new ActionParamString( "Tilt Compensator OFF succeeded", false ) );
                    return retVal;
                }
                else
                {
                    results.parameters.Add( new ActionParamString( "Tilt Compensator OFF failed", false ) );
                    return retVal;
                }
            }

            // Reached only for names that match no branch above.
            return false;
        }

        public override void ApplyUIwithOkButton( InstrumentAction settings, Boolean closedWithOK )
        {
            // Not Necessary, UI interactions alreay sent to device
        }

        public override Boolean HasHomeCommand()
        {
            return false;
        }

        public override Boolean Home()
        {
            return false;
        }

        /// <summary>
        /// The video dialog is closed first, and that call blocks until its thread finishes. The
        /// timer is stopped before the device disconnects, so no battery read is started
        /// afterwards. The HUD disconnected status is sent even when the device's Disconnect fails.
        /// </summary>
        public override Boolean Disconnect()
        {
            CheckAndCloseVideoDialog();

            _deviceTimer.Stop();

            bool retVal = this._device.Disconnect();
            if ( !retVal )
            {
                logger.Error("Unable to Disconnect from TotalStation");
            }

            SendHUDStatusMsg( hudStatusType.disconnected );

            return retVal;
        }

        public override ImageTransferWrapper GetBitmap()
        {
            // The picture comes from the assembly's embedded resources.
            return new ImageTransferWrapper( GARSALIA.Instruments.AlrinorMS50TotalStationAddIn.Properties.Resources.Alrinor_MS50 );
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

        /// <summary>
        /// No weather-station, level or remote-GUI view is provided; these three methods return
        /// null.
        /// </summary>
        public override WeatherStationAddInView GetWeatherStationInterface()
        {
            return null;
        }

        public override LevelAddInView GetLevelInterface()
        {
            return null;
        }

        public override RemoteGuiAddInView GetRemoteGuiInterface()
        {
            return null;
        }

        public override ModelAddInView GetModelingInterface()
        {
            return _modeling;
        }

        /// <summary>
        /// Defines the interface used to display control on StarNav HUD form
        /// </summary>
        public override FrameworkElement GetAddInUI()
        {
            // No add-in control is supplied for the HUD form.
            return null;
        }

        /// <summary>
        /// Raised by the device after it connects. It reports connected, reselects the probing
        /// helper's current probe name as the target, and sends the instrument name as name|serial,
        /// so device "X" with serial 42 gives "X|42".
        /// </summary>
        private void ConnectCallback( string deviceName, long serialNo )
        {
            SendHUDStatusMsg( hudStatusType.connected );

            _probing.SelectTarget( _probing.GetProbeName(  ) );

            this.SendInstrumentName( deviceName + "|" + serialNo.ToString() );   
        }

        /// <summary>
        /// Each device error becomes a HUD error carrying the device's message text.
        /// </summary>
        private void ErrorCallback( string msg )
        {
            SendHUDStatusMsgwGenStatStrg( hudStatusType.error, msg );
        }

        /// <summary>
        /// Updates the model transforms based on the measured angles
        /// </summary>
        /// <param name="posDHV">Double HorizVert angle point to align with</param>
        public void ModelUpdate( NVectorSpheric posDHV )
        {
            // Update Model Images
            var model = _modeling as AlrinorMS50TotalStationModeling;
            // If the cast fails, model is null, the list is null and the method returns without
            // changes.
            IList<NTransform> jointTransforms = model?.GetLinkTransforms();

            // Indexes 2 and 3 are written below, so at least four transforms are needed.
            if (jointTransforms == null || jointTransforms.Count < 4)
                return;

            // Update Head Rotation
            var elevAngle = posDHV.theta;
            // Update Head Pitch
            var azimuthAngle = posDHV.phi;

            // Transform 2 gets theta as its Z rotation and transform 3 gets phi as its Y rotation;
            // transforms 0 and 1 are not touched.
            int idx = 2;
            jointTransforms[idx++].SetRotationComponent(NAngleVector.Component.C3D_Z, elevAngle);
            jointTransforms[idx++].SetRotationComponent(NAngleVector.Component.C2D_Y, azimuthAngle);

            // The changed rotations take effect for the model only through this push.
            model.UpdateAndPushModelTransforms();
        }

        /// <summary>
        /// The measurement and its update-only flag are passed unchanged to the probing helper.
        /// </summary>
        private void MeasurementArrived( Measurement m, Boolean bUpdateOnly )
        {
            // Apply data to probing model
            ( _probing as AlrinorTotalStationProbing )?.OnMeasurement(m, bUpdateOnly);
        }

        public void SendUpdate( Measurement m )
        {
            this._hostConnectEventHandlers.OnUpdate(m);
        }
            
        /// <summary>
        /// Each Send method builds a fresh StatusChangedEventArgs with only its own fields set, and
        /// skips silently when no host handler is registered.
        /// </summary>
        public void SendGeneralStatusMsg(string msg)
        {
            if (this._hostConnectEventHandlers != null)
            {
                var value = new StatusChangedEventArgs();
                value.generalStatusMsg = msg;
                this._hostConnectEventHandlers.OnStatusChangedHandler( value );
            }
        }

        public void SendInstrumentName( string name )
        {
            if (this._hostConnectEventHandlers != null)
            {
                var value = new StatusChangedEventArgs();
                value.instrumentName = name;
                this._hostConnectEventHandlers.OnStatusChangedHandler( value );
            }
        }

        public void SendHUDStatusMsg(hudStatusType hudStatus)
        {
            if (this._hostConnectEventHandlers != null)
            {
                var value = new StatusChangedEventArgs();
                value.hudStat = hudStatus;
                logger.Debug("Sending HUD status type: " + hudStatus.ToString());
                this._hostConnectEventHandlers.OnStatusChangedHandler( value );
            }
        }
            
        public void SendHUDStatusMsgwGenStatStrg(hudStatusType hudStatus, string genStat)
        {
            if (this._hostConnectEventHandlers != null)
            {
                var value = new StatusChangedEventArgs();
                value.hudStat = hudStatus;
                value.generalStatusMsg = genStat;
                this._hostConnectEventHandlers.OnStatusChangedHandler( value );
            }
        }

        /// <summary>
        /// The number travels in value1 next to the HUD status.
        /// </summary>
        public void SendHUDStatusMsgwDbl( hudStatusType hudStatus, double value )
        {
            if (this._hostConnectEventHandlers != null)
            {
                var statusEventArgs = new StatusChangedEventArgs();

                statusEventArgs.hudStat = hudStatus;
                statusEventArgs.value1 = value;

                this._hostConnectEventHandlers.OnStatusChangedHandler( statusEventArgs );
            }
        }

        // Change how probing procedes with an action change made by the operator
        public Boolean SetActiveAcProfile( string acProfileName )
        {
            // Returns false and keeps the current profile when the name is not among the probing
            // helper's acquisition profiles.
            var probeInterface = _probing as AlrinorTotalStationProbing;

            // Try to find profile by text name
            if (!probeInterface.GetAcquisitionProfiles().HasActionByName( acProfileName ))
            {
                return false;
            }

            // Set Current Profile
            probeInterface.SetCurrentAcquisitionProfile( acProfileName );

            return true;
        }

        // Reads power source information in percent from total station and sends status message
        private void ReadAndSendPowerSourceInfo()
        {
            // Sends a report only when the battery read succeeds and the power path is the
            // internal battery; on any other path nothing is sent.
            ushort percent;
            CSV_POWER_PATH powerPath;

            if (_device.GetBatteryLevel(out percent, out powerPath))
            {
                if (powerPath==CSV_POWER_PATH.CSV_POWER_BAT)
                {
                    // The percentage is passed on as read, labelled as the internal battery.
                    PowerSource pwrSource = new PowerSource(new PowerObject("Internal Battery", PowerType.Battery, percent));
                    this._hostConnectEventHandlers.OnPowerSourceInfo(pwrSource);
                }
            }
        }

        /// <summary>
        /// Checks the video player install first and reports a HUD error if it is missing. At most
        /// one dialog thread exists at a time. The dialog runs modally on a background STA thread,
        /// so this method returns at once and the dialog does not keep the process alive.
        /// Exceptions are logged at debug level.
        /// </summary>
        public void PopVlcGui()
        {
            try
            {
                bool? retValue;
                if (!AlrinorVideo.IsVLCInstalled(out retValue))
                {
                    logger.Debug( "PopVlcGui: 64-bit VLC unavailable." );
                    SendHUDStatusMsgwGenStatStrg( hudStatusType.error, "VLC 64-bit Not Installed!" );
                    return;
                }
                // Creating a new thread in STA
                if (_staThread == null || !_staThread.IsAlive)
                {
                    _staThread = new Thread( () =>
                    {
                        // The dialog is created on the STA thread, so that thread owns it and runs
                        // its message loop.
                        _AlrinorVideo = new AlrinorVideo();
                        _AlrinorVideo.SetOwner( this );

                        _AlrinorVideo.Load += _AlrinorVideo_Load;

                        // Resetting before the blocking ShowDialog and setting after it makes
                        // _waiter signal exactly when the dialog has closed.
                        _waiter.Reset();

                        // blocking method in thread
                        _AlrinorVideo.ShowDialog();

                        _waiter.Set();
                    } );
                    // Setting thread to STA
                    _staThread.SetApartmentState( ApartmentState.STA );
                    _staThread.IsBackground = true;
                    // Starting with an anonymous thread
                    _staThread.Start();
                }
            }
            catch( Exception ex )
            {
                logger.Debug("PopVlcGui: ", ex);
            }
        }

        /// <summary>
        /// Runs on the dialog thread, so CurrentDispatcher here is that thread's dispatcher.
        /// </summary>
        private void _AlrinorVideo_Load( object sender, EventArgs e )
        {
            guiDispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// If the video thread is alive, queues Close on the dialog's dispatcher, blocks until
        /// _waiter is set, then clears the references so PopVlcGui can start again. If Load has not
        /// run yet, guiDispatcher is null, no Close is queued, and the wait ends only when the
        /// dialog closes by other means.
        /// </summary>
        private void CheckAndCloseVideoDialog()
        {
            if (_staThread != null && _staThread.IsAlive)
            {
                guiDispatcher?.BeginInvoke((Action)(() =>
                {
                    _AlrinorVideo?.Close();
                }));

                _waiter.WaitOne();  // Wait for thread to complete - inner pump

                _AlrinorVideo = null;
                guiDispatcher = null;
                _staThread = null;
            }
        }

        /// <summary>
        /// Same single-thread STA pattern as PopVlcGui for the relative-motion form, without the
        /// install check and signalling _RotWaiter.
        /// </summary>
        public void PopRotationGui()
        {
            try
            {
                // Creating a new thread in STA
                if (_staRotThread == null || !_staRotThread.IsAlive)
                {
                    _staRotThread = new Thread( () =>
                    {
                        _RotationForm = new RotationForm();
                        _RotationForm.SetOwner( this );

                        _RotWaiter.Reset();
                        // blocking method in thread
                        _RotationForm.ShowDialog();
                        _RotWaiter.Set();
                    } );

                    // Setting thread to STA
                    _staRotThread.SetApartmentState( ApartmentState.STA );
                    _staRotThread.IsBackground = true;

                    // Starting with an anonymous thread
                    _staRotThread.Start();
                }
            }
            catch( Exception ex )
            {
                logger.Debug("PopRotationGui: ", ex);
            }
        }
    }
}
