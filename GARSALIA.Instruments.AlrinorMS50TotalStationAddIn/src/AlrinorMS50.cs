/*
 * Drives a motorized total station over the GeoCom protocol, through a serial port or a TCP link,
 * and turns its readings into measurement events. Connect opens the channel and starts a one-shot
 * 100 ms timer. The timer's handler reads the serial number, name, device configuration, firmware
 * and reflector definitions on a pool thread, then raises ConnectCallBack. The capability tests
 * dereference that configuration, so they belong after that callback. Every device call runs
 * inside lock(this), so the timer thread and callers share one GeoCom client, and each call leaves
 * its return code in _LastGeoComResult. GetValues or RequestSimpleMeasure fill the last angle,
 * distance and time fields; SendCurrentMeasurement turns that cache into MeasurementArrived and
 * ModelUpdate events, grouped by the tracking mode set in SetAutoTrackingMode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;

using GARSALIA.Instruments;
using GARSALIA.Logging;
using GARSALIA.Core;
using GeoComClient;
using GeoComClient.GeoComTypes;

using System.IO;

namespace GARSALIA.Instruments.AlrinorMS50TotalStationAddIn
{
    public class AlrinorMS50
    {
        /// <summary>
        /// States of the tracking machine. This class only ever assigns ALRINOR_WAIT and the four
        /// values TRACK_ONLY, TRACK_AND_QUERY, TRACK_AND_RECORD and TRACK_AND_STABLE_RECORD to
        /// CurTrackingState. The IsTracking* queries compare against three of those four.
        /// </summary>
        private enum CurrentStateType
        {
            ALRINOR_WAIT,
            ALRINOR_RECORD,
            ALRINOR_RECORD_OTHER_FACE,
            ALRINOR_QUERY,
            ALRINOR_TRACK,
            ALRINOR_ROTATE,
            ALRINOR_AUTOMEASURE_RECORD,
            ALRINOR_TRACK_AND_RECORD,
            ALRINOR_TRACK_AND_STABLE_RECORD,
            ALRINOR_TRACK_AND_QUERY,
            ALRINOR_TRACK_ONLY,
            ALRINOR_TARGET_SEARCH,
            ALRINOR_TARGET_FINE_ADJUST,
            ALRINOR_POWER_SEARCH,
            ALRINOR_DEVICE_CONFIG,
            ALRINOR_DEVICE_REFLECTORLESSCLASS,
            ALRINOR_DEVICE_NAME,
            ALRINOR_DEVICE_SERIALNO,
            ALRINOR_DEVICE_FIRMWARE,
            ALRINOR_DEVICE_REFLECTOR_TYPE,
            ALRINOR_SET_USER_MEAS_PRG,
            ALRINOR_GET_ATR_STATE,
            ALRINOR_SET_ATR_STATE,
            ALRINOR_GET_ATR_SEARCH_WINDOW,
            ALRINOR_SET_ATR_SEARCH_WINDOW,
            ALRINOR_GET_DEVICE_RESPONSE,
            ALRINOR_GET_LOSS_OF_LOCK_SEARCH_KIND,
            ALRINOR_SET_LOSS_OF_LOCK_SEARCH_KIND
        };

        // Logging shortcut
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AlrinorMS50");
        /// <summary>
        /// The concrete channel is kept beside the GeoCom client because some requests are sent as
        /// raw text through SendCommand and ReceiveResult. These are the abort, the loss-of-lock
        /// search kind and the scan file name.
        /// </summary>
        private IConnectionInterface _connection = null;
        private GeoCom _GeoCom = null;

        /// <summary>
        /// Filled by the connect-time timer handler when the software version query succeeds; used
        /// only in the report built by GetDeviceInfo.
        /// </summary>
        private int FirmwareRelease = 0;
        private int FirmwareVersion = 0;
        private int FirmwareSubversion = 0;
        /// <summary>
        /// Holds -1 before any connection and after a failed Connect, and 0 right after a
        /// successful one. Every device call overwrites it, so it always reflects the most recent
        /// call, not the first failure of a sequence.
        /// </summary>
        private int _LastGeoComResult = -1;
        /// <summary>
        /// Cached angles of the last good reading, in radians. It is only written when a query
        /// succeeds, so a failed reading leaves the previous angles in place for
        /// SendCurrentMeasurement and IsStable.
        /// </summary>
        private TMC_HZ_V_ANG _lastAnglesInRadians;
        /// <summary>
        /// Slope distance of the last good reading. An angles-only GetValues stores -0.0254 here:
        /// GetCurrentDistanceInInches then reports -1, and IsStable rejects the reading because the
        /// distance is not positive.
        /// </summary>
        private double _lastSlopeDistanceInMeters;
        private DateTime _lastMeasureTime = new DateTime();
        /// <summary>
        /// One-shot timer that defers the device queries after Connect, so Connect itself returns
        /// as soon as the channel is open.
        /// </summary>
        private System.Timers.Timer _deviceInitTimer = new System.Timers.Timer();
        private bool _bAutoFrontBackMeasure = false;

        /// <summary>
        /// Buffers the first face reading while front/back averaging waits for the second; it is
        /// cleared after each averaged pair.
        /// </summary>
        private Measurement _frontBackMeasurements = new Measurement();
        /// <summary>
        /// Points gathered in TRACK_AND_RECORD mode. Each flush hands this instance to
        /// MeasurementArrived and replaces it with a new one, so handlers keep the object they
        /// received without it being refilled.
        /// </summary>
        private Measurement _trackingMeasurements = new Measurement();

        /// <summary>
        /// Measurement program used for prism targets only when the device class passes
        /// IsTDRA6000Series; other classes get BAP_SINGLE_REF_STANDARD.
        /// </summary>
        private BAP_USER_MEASPRG _defaultReflectorMeasMode = BAP_USER_MEASPRG.BAP_MEAS_RL_FAST;
        /// <summary>
        /// Null until the connect-time timer handler runs. HasAtr, IsMotorized and the other
        /// capability tests dereference it.
        /// </summary>
        private TPS_DEVICE DeviceConfigPrecInfo = null;
        private TPS_REFLESS_CLASS DeviceReflectorlessClass;
        private long DeviceFactorySerialNo = 0;
        private string DeviceName = null;
        /// <summary>
        /// Replaced as a whole by GetAllDefaultPrismDefs at connect time; GetSelectableTargets and
        /// SelectTarget read it.
        /// </summary>
        private List<Reflector> reflectors = new List<Reflector>();

        /// <summary>
        /// Position of the last tracking point that was kept. Null means the next point is always
        /// kept; PrepareTracking resets it to null.
        /// </summary>
        private NVector _lastSeparationMeasurement = null;
        /// <summary>
        /// Minimum spacing between kept tracking points. With the default of 0, every reading
        /// passes the "&gt;=" test and is kept.
        /// </summary>
        private double _separationDistanceInMeters = 0.0;

        /// <summary>
        /// Raised after the connect-time queries finish, with the instrument name and serial number
        /// read from the device.
        /// </summary>
        public delegate void DeviveConnectHandler(string deviceName, long serialNo);
        public event DeviveConnectHandler ConnectCallBack;
        /// <summary>
        /// bUpdateOnly is true when tracking runs in query mode (mode 1), so receivers can tell
        /// live updates from recorded points.
        /// </summary>
        public delegate void MeasurementArrivedHandler(Measurement m, bool bUpdateOnly);
        public event MeasurementArrivedHandler MeasurementArrived;
        public delegate void ModelUpdateHandler(NVectorSpheric val);
        public event ModelUpdateHandler ModelUpdate;
        public delegate void ErrorHandler(string msg);
        public event ErrorHandler ErrorCallback;

        /// <summary>
        /// Cartesian reference position that IsStable compares each new reading against.
        /// </summary>
        private NVector _stablePointRefPosXYZ = new NVector();

        /// <summary>
        /// True while IsStable holds a reference position and start time. It is cleared when the
        /// point moves, and after each stable result, so the next stability window starts fresh.
        /// </summary>
        private bool _bStablePointRefPosValid = false;
        /// <summary>
        /// Set until the first stable result after stable-record tracking is started. That first
        /// result only arms the detector and records nothing.
        /// </summary>
        private bool _bAwaitStablePointStart = true;
        /// <summary>
        /// True while a recorded point still waits for the target to move away. IsStable clears it
        /// once motion exceeds _stableSpaceInMeters, which allows the next stable result to be
        /// recorded.
        /// </summary>
        private bool _bAwaitStablePointMove = true;
        private long _stablePointStartTimeTicks = 0;
        /// <summary>
        /// Defaults mean a point must stay within 5 mm for 2 s to count as stable;
        /// SetStablePointParams changes both values.
        /// </summary>
        private double _stableTimeInSeconds = 2.0;
        private double _stableSpaceInMeters = 0.005;

        public int LastGeoComResult
        {
            get { return _LastGeoComResult; }
        }

        private CurrentStateType CurTrackingState { get; set; }
        /// <summary>
        /// ATR state saved when tracking starts. It is re-applied by SetAtrState when tracking
        /// stops or fails to start, and by PushPrismDefn.
        /// </summary>
        private bool ATRActive { get; set; }
        private bool TrackingActive { get; set; }
        private bool Connected { get; set; }
        /// <summary>
        /// Last loss-of-lock search kind parsed from the device reply. Stopping tracking, or a
        /// failed start, sends it back so the device setting is restored.
        /// </summary>
        private int PrevLossOfLockSearchKind { get; set; }

        /// <summary>
        /// Wait time handed to TMC_GetSimpleMea in RequestSimpleMeasure.
        /// </summary>
        public int ALRINOR_TMC_GETSIMPLEMEAS_TIMEOUT_IN_MS { get; private set; }
        // .5 "100" point, 1 inch "20" point
        public int TRACKING_WITH_RECORD_THRESHOLD { get; private set; }

        // Block sizes for normal and large block file transfers [FTR_DownloadXL]
        private readonly ushort FTR_MAX_BLOCKSIZE = 450;
        private readonly ushort FTR_MAX_BLOCKSIZE_LARGE = 1800;

        /// <summary>
        /// Sets the same defaults as the field initialisers, plus the 15 s measurement timeout and
        /// a 20-point tracking flush threshold. No device is contacted until Connect.
        /// </summary>
        public AlrinorMS50()
        {
            DeviceConfigPrecInfo = null;
            _defaultReflectorMeasMode = BAP_USER_MEASPRG.BAP_MEAS_RL_FAST;
            ALRINOR_TMC_GETSIMPLEMEAS_TIMEOUT_IN_MS = 15000; // msecs, was 10000
            TRACKING_WITH_RECORD_THRESHOLD = 20;
            _bStablePointRefPosValid = false;
            _bAwaitStablePointStart = true;
            _bAwaitStablePointMove = true;
            _stablePointStartTimeTicks = 0;
            _stableTimeInSeconds = 2.0;
            _stableSpaceInMeters = 0.005; // meters
            Connected = false;
            TrackingActive = false;
            CurTrackingState = CurrentStateType.ALRINOR_WAIT;
            _bAutoFrontBackMeasure = false;
        }


        /// <summary>
        /// Releases nothing; the channel is closed only by Disconnect.
        /// </summary>
        ~AlrinorMS50()
        {
        }

        /// <summary>
        /// The literal "COM Port" selects a serial link where port is the port number, at 115200
        /// baud; any other string is used as a TCP host with the given port. A true result means
        /// only that the channel opened: device details arrive later through the timer and
        /// ConnectCallBack. On failure, _LastGeoComResult becomes -1 and ErrorCallback gets the
        /// message.
        /// </summary>
        public bool Connect(string keyOrRemoteAddr, int port)
        {
            ConnectionInterface conn = null;
            if (keyOrRemoteAddr == "COM Port")
            {
                RS232Connection connection = new RS232Connection(port, 115200, false);
                conn = connection;
                Connected = conn.Open();
                if (!Connected)
                {
                    logger.Debug("Wrong COM port or access to COM port denied (presumably for already in use)");
                }
            }
            else
            {
                TcpConnection connection = new TcpConnection(keyOrRemoteAddr, port, false);
                conn = connection;
                Connected = conn.Open();
            }
            if (Connected)
            {
                logger.Debug("Successfully connected to " + conn.ServerAddress);

                // A fresh GeoCom client is created on each successful connect and bound to the
                // opened channel; Disconnect unbinds it and drops it.
                _GeoCom = new GeoCom();
                _GeoCom.SetCommunicationChannel(conn);
                _connection = conn;

                _LastGeoComResult = 0;
                _deviceInitTimer.Interval = 100;
                // The handler is removed before it is attached, so connecting again on the same
                // instance still runs it once.
                _deviceInitTimer.Elapsed -= new ElapsedEventHandler(OnDeviceClassTimedEvent);
                _deviceInitTimer.Elapsed += new ElapsedEventHandler(OnDeviceClassTimedEvent);
                // With AutoReset false the timer fires once per Start, so the device query runs
                // once per successful Connect.
                _deviceInitTimer.AutoReset = false;
                _deviceInitTimer.Start();
            }
            else
            {
                _LastGeoComResult = -1;
                var msg = "Failed to connect to  connected to " + conn.ServerAddress;
                logger.Debug(msg);
                ErrorCallback?.Invoke(msg);
            }
            return Connected;
        }

        /// <summary>
        /// Returns false when not connected. Closing happens under the same lock as the device
        /// calls, so no locked call is mid-flight when the channel goes away. Afterwards _GeoCom is
        /// null, and device methods need a new successful Connect.
        /// </summary>
        public bool Disconnect()
        {
            bool bRet = false;
            lock (this)
            {
                if (Connected)
                {
                    _GeoCom.SetCommunicationChannel(null);
                    _connection.Close();
                    _GeoCom = null;
                    Connected = false;
                    bRet = true;
                }
            }
            return bRet;
        }

        /// <summary>
        /// True only for an open TCP link; a serial link or a closed connection gives false.
        /// </summary>
        public bool IsTcpConnection()
        {
            bool bRet = false;
            if (Connected)
            {
                TcpConnection tcpSupport = _connection as TcpConnection;
                bRet = tcpSupport != null ? true : false;
            }
            return bRet;
        }

        /// <summary>
        /// For a serial or closed connection, returns false and sets ip to null.
        /// </summary>
        public bool GetTcpAddress(out string ip)
        {
            bool bRet = false;
            ip = null;
            if (IsTcpConnection())
            {
                TcpConnection tcpSupport = _connection as TcpConnection;
                ip = (tcpSupport != null) ? tcpSupport.ServerAddress : null;
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Runs on the timer's pool thread. Each query is independent: a failure only leaves its
        /// field unchanged, and the next query still runs. The device configuration is read before
        /// the reflector definitions because HasReflectorless and IsTDRA6000Series, used inside
        /// GetAllDefaultPrismDefs, dereference it. ConnectCallBack is raised outside the lock with
        /// whatever the two out parameters hold.
        /// </summary>
        private void OnDeviceClassTimedEvent(Object source, ElapsedEventArgs e)
        {
            string StrName;
            int iSerialNo;

            lock (this)
            {
                _LastGeoComResult = _GeoCom.CSV_GetInstrumentNo(out iSerialNo);
                if (_LastGeoComResult == 0)
                {
                    DeviceFactorySerialNo = iSerialNo;
                    logger.Debug(string.Format("Instrument {0} has address {1}", iSerialNo, _connection.ServerAddress));
                }

                _LastGeoComResult = _GeoCom.CSV_GetInstrumentName(out StrName);
                if (_LastGeoComResult == 0)
                {
                    DeviceName = StrName;
                    logger.Debug("Instrument " + StrName + " has address " + _connection.ServerAddress);
                }

                DATIME devDateTime;
                _LastGeoComResult = _GeoCom.CSV_GetDateTime(out devDateTime);
                if (_LastGeoComResult == 0)
                {
                    DATE_TYPE StrDate = devDateTime.Date;
                    TIME_TYPE StrTime = devDateTime.Time;
                    var strMsg = string.Format("Date : {0:D2}/{1:D2}/{2:D2}", StrDate.Year, StrDate.Month, StrDate.Day);
                    logger.Debug(strMsg);

                    //Time of device
                    strMsg = string.Format("Time : {0:D2}:{1:D2}:{2:D2}", StrTime.Hour, StrTime.Minute, StrTime.Second);
                    logger.Debug(strMsg);
                }

                TPS_DEVICE devCfg;
                _LastGeoComResult = _GeoCom.CSV_GetDeviceConfig(out devCfg);
                // Stored whatever the result code; HasAtr and the other capability tests read it
                // from here on.
                this.DeviceConfigPrecInfo = devCfg;

                _LastGeoComResult = _GeoCom.CSV_GetReflectorlessClass(ref DeviceReflectorlessClass);

                short sRelease, sVersion, sSubversion;
                _LastGeoComResult = _GeoCom.COM_GetSWVersion(out sRelease, out sVersion, out sSubversion);
                if (_LastGeoComResult == 0)
                {
                    FirmwareRelease = sRelease;
                    FirmwareVersion = sVersion;
                    FirmwareSubversion = sSubversion;
                }

                // GetAllDefaultPrismDefs takes lock(this) again. Monitor locks are reentrant on
                // the owning thread, so this nested entry does not block.
                GetAllDefaultPrismDefs(out this.reflectors);

                // Records the ATR state as found at connect time, so later prism pushes re-apply
                // it.
                ATRActive = GetAtrState();

                TMC_STATION tempTMCStation;
                _LastGeoComResult = _GeoCom.TMC_GetStation(out tempTMCStation);
                if (_LastGeoComResult == 0)
                {
                    //Clear the user's STN settings
                    if ((tempTMCStation.dE0 != 0.0)
                        || (tempTMCStation.dN0 != 0.0)
                        || (tempTMCStation.dH0 != 0.0)
                        || (tempTMCStation.dHi != 0.0))
                    {
                        tempTMCStation.dE0 = 0.0;
                        tempTMCStation.dN0 = 0.0;
                        tempTMCStation.dH0 = 0.0;
                        tempTMCStation.dHi = 0.0;
                        _LastGeoComResult = _GeoCom.TMC_SetStation(tempTMCStation);

                        if (_LastGeoComResult != 0)
                            logger.Debug(string.Format("Instrument {0} TMC_SetStation failed with error code: {1}", StrName, _LastGeoComResult));
                    }
                }

                else
                {
                    string strErrorMsg = string.Format("Instrument {0} TMC_GetStation failed with error code: {1}", StrName, _LastGeoComResult);
                    logger.Debug(strErrorMsg);
                }

                List<String> devConfigLines;
                // GetDeviceInfo always adds lines, so this branch always runs and logs the summary
                // on one line.
                if (GetDeviceInfo(out devConfigLines))
                {
                    string strInstruments = string.Format("Instrument {0}: {1}", DeviceFactorySerialNo, string.Join(", ", devConfigLines));
                    logger.Debug(strInstruments);
                }
            } // !lock

            ConnectCallBack?.Invoke(StrName, iSerialNo);
        }

        /// <summary>
        /// Each capability test masks one TPS_DEVICE_ENUM flag out of the Type bitmask read at
        /// connect. For example, a Type with the ATR and MOT bits set makes HasAtr and IsMotorized
        /// true and HasPowerSearch false.
        /// </summary>
        public bool HasAtr()
        {
            if ((int)(this.DeviceConfigPrecInfo.Type & TPS_DEVICE_ENUM.TPS_DEVICE_ATR) > 0)
                return true;
            return false;
        }

        private bool IsAutoCollimationLamp()
        {
            if ((int)(DeviceConfigPrecInfo.Type & TPS_DEVICE_ENUM.TPS_DEVICE_AUTOCOLLI) > 0)
                return true;
            return false;
        }
        private bool IsLaserPlumbed()
        {
            if ((int)(DeviceConfigPrecInfo.Type & TPS_DEVICE_ENUM.TPS_DEVICE_LPNT) > 0)
                return true;
            return false;
        }
        public bool IsMotorized()
        {
            if ((int)(DeviceConfigPrecInfo.Type & TPS_DEVICE_ENUM.TPS_DEVICE_MOT) > 0)
                return true;
            return false;
        }
        public bool HasPowerSearch()
        {
            if ((int)(DeviceConfigPrecInfo.Type & TPS_DEVICE_ENUM.TPS_DEVICE_POWERSEARCH) > 0)
                return true;
            return false;
        }
        public bool HasLaserPointer()
        {
            if ((int)(DeviceConfigPrecInfo.Type & TPS_DEVICE_ENUM.TPS_DEVICE_SL) > 0)
                return true;
            return false;
        }
        private bool HasEgl()
        {
            if ((int)(DeviceConfigPrecInfo.Type & TPS_DEVICE_ENUM.TPS_DEVICE_EGL) > 0)
                return true;
            return false;
        }
        /// <summary>
        /// True if either the RLC flag is set or the reflectorless class read at connect is
        /// anything other than TPS_REFLESS_NONE.
        /// </summary>
        public bool HasReflectorless()
        {
            if (((int)(DeviceConfigPrecInfo.Type & TPS_DEVICE_ENUM.TPS_DEVICE_RLC) > 0) ||
                 (DeviceReflectorlessClass != TPS_REFLESS_CLASS.TPS_REFLESS_NONE))
                return true;
            return false;
        }

        /// <summary>
        /// Takes effect in SendCurrentMeasurement only while tracking is off; there, the readings
        /// are then averaged in pairs before being sent.
        /// </summary>
        public void SetFrontBackMeasure(bool state)
        {
            _bAutoFrontBackMeasure = state;
        }

        public bool IsFrontBackMeasure()
        {
            return _bAutoFrontBackMeasure;
        }

        /// <summary>
        /// Seven device classes count here: TPS1100, TPS1500, TDRA6000, MS50, TS60, TS16 and MS60.
        /// Membership decides the prism measurement program in CheckAndSetUserMeasPrg and whether
        /// the three user prisms are defined at connect.
        /// </summary>
        private bool IsTDRA6000Series()
        {
            bool bResult = false;
            switch (this.DeviceConfigPrecInfo.eClass)
            {
                case TPS_DEVICE_CLASS.TPS_CLASS_TPS1100:
                case TPS_DEVICE_CLASS.TPS_CLASS_TPS1500:
                case TPS_DEVICE_CLASS.TPS_CLASS_TDRA6000:
                case TPS_DEVICE_CLASS.TPS_CLASS_MS50:
                case TPS_DEVICE_CLASS.TPS_CLASS_TS60:
                case TPS_DEVICE_CLASS.TPS_CLASS_TS16:
                case TPS_DEVICE_CLASS.TPS_CLASS_MS60:
                    {
                        bResult = true;
                        break;
                    }
                default:
                    break;
            }
            return bResult;
        }

        /// <summary>
        /// MS50, TS60 and MS60 count here; together with IsTS16, this decides whether the EGL is
        /// flashed after a stable point is recorded.
        /// </summary>
        public bool IsNovaSeries()
        {
            bool bResult = false;
            switch (this.DeviceConfigPrecInfo.eClass)
            {
                case TPS_DEVICE_CLASS.TPS_CLASS_MS50:
                case TPS_DEVICE_CLASS.TPS_CLASS_TS60:
                case TPS_DEVICE_CLASS.TPS_CLASS_MS60:
                    {
                        bResult = true;
                        break;
                    }
                default:
                    break;
            }
            return bResult;
        }

        private bool IsTS16()
        {
            bool bResult = false;
            switch (this.DeviceConfigPrecInfo.eClass)
            {
                case TPS_DEVICE_CLASS.TPS_CLASS_TS16:
                    {
                        bResult = true;
                        break;
                    }
                default:
                    break;
            }
            return bResult;
        }

        private bool IsNovaMS60()
        {
            bool bResult = false;
            switch (this.DeviceConfigPrecInfo.eClass)
            {
                case TPS_DEVICE_CLASS.TPS_CLASS_MS60:
                    {
                        bResult = true;
                        break;
                    }
                default:
                    break;
            }
            return bResult;
        }
        private BAP_USER_MEASPRG GetDefaultUserMeasPrg()
        {
            return _defaultReflectorMeasMode;
        }

        public void SetDefaultUserMeasPrg(BAP_USER_MEASPRG defaultMeasPrgMode)
        {
            _defaultReflectorMeasMode = defaultMeasPrgMode;
        }

        /// <summary>
        /// Picks the distance program from the device's current target type. Reflectorless gets
        /// BAP_MEAS_LO_STANDARD, prism gets the class-dependent program, and any other target type
        /// leaves the program untouched and still returns true. False means one of the device calls
        /// failed.
        /// </summary>
        private bool CheckAndSetUserMeasPrg()
        {
            lock (this)
            {
                BAP_TARGET_TYPE eTarget = BAP_TARGET_TYPE.BAP_PRISM;
                _LastGeoComResult = _GeoCom.BAP_GetTargetType(ref eTarget);
                if (_LastGeoComResult != 0)
                    return false;
                switch (eTarget)
                {
                    case BAP_TARGET_TYPE.BAP_REFLESS:
                        {
                            _LastGeoComResult = _GeoCom.BAP_SetMeasPrg(BAP_USER_MEASPRG.BAP_MEAS_LO_STANDARD);
                            if (_LastGeoComResult != 0)
                                return false;
                            break;
                        }
                    case BAP_TARGET_TYPE.BAP_PRISM:
                        {
                            // For example, on an MS50 class with the default BAP_MEAS_RL_FAST,
                            // that program is set. On a class outside IsTDRA6000Series,
                            // BAP_SINGLE_REF_STANDARD is used whatever SetDefaultUserMeasPrg
                            // chose.
                            BAP_USER_MEASPRG eDefaultMeasPrg = (IsTDRA6000Series() == true) ? GetDefaultUserMeasPrg() : BAP_USER_MEASPRG.BAP_SINGLE_REF_STANDARD;
                            _LastGeoComResult = _GeoCom.BAP_SetMeasPrg(eDefaultMeasPrg);
                            if (_LastGeoComResult != 0)
                                return false;
                            break;
                        }
                }
            } // !lock
            return true;
        }


        /// <summary>
        /// Always returns true. If the device spiral cannot be read, both ranges fall back to 0.08
        /// rad, about 4.6 degrees, so callers always get a usable search window.
        /// </summary>
        public bool GetATRSearchWindow(out double hzRadians, out double vertRadians)
        {
            lock (this)
            {
                AUT_SEARCH_SPIRAL mSpiralWindow;
                _LastGeoComResult = _GeoCom.AUT_GetUserSpiral(out mSpiralWindow);
                if (_LastGeoComResult == 0)
                {
                    hzRadians = mSpiralWindow.dRangeHz;
                    vertRadians = mSpiralWindow.dRangeV;
                }
                else
                {
                    hzRadians = vertRadians = 0.08;
                }
            }
            return true;
        }


        /// <summary>
        /// Bounds the fine adjustment by the user search window, or by the 0.08 rad fallback;
        /// success is judged only by the AUT_FineAdjust3 result.
        /// </summary>
        public bool PerformFineAdjust()
        {
            double hzRadians;
            double vertRadians;
            GetATRSearchWindow(out hzRadians, out vertRadians);
            lock (this)
            {
                _LastGeoComResult = _GeoCom.AUT_FineAdjust3(hzRadians, vertRadians, false);
            }
            return (_LastGeoComResult == 0);
        }

        public bool SetPowerSearchArea(AUT_SEARCH_AREA searchArea)
        {
            lock (this)
            {
                _LastGeoComResult = _GeoCom.AUT_SetSearchArea(searchArea);
            }
            return (_LastGeoComResult == 0);
        }

        /// <summary>
        /// On failure, the area is returned zeroed and disabled, so callers that ignore the result
        /// see no active window.
        /// </summary>
        public bool GetPowerSearchArea(out AUT_SEARCH_AREA searchArea)
        {
            lock (this)
            {
                _LastGeoComResult = _GeoCom.AUT_GetSearchArea(out searchArea);
            }
            bool bRet = (_LastGeoComResult == 0);
            if (!bRet)
            {
                searchArea = new AUT_SEARCH_AREA();
                searchArea.dCenterHz = searchArea.dCenterV = searchArea.dRangeHz = searchArea.dRangeV = 0.0;
                searchArea.bEnabled = false;
            }
            return bRet;
        }

        /// <summary>
        /// An enabled power-search area is searched as a window. Otherwise the device looks for the
        /// next target with a limit of 1 and keeps its search history. A failed area query returns
        /// false without searching.
        /// </summary>
        public bool PerformPowerSearch()
        {
            bool bResult = false;
            AUT_SEARCH_AREA searchArea;
            if (GetPowerSearchArea(out searchArea))
            {
                if (searchArea.bEnabled)
                {
                    lock (this)
                    {
                        _LastGeoComResult = _GeoCom.AUT_PS_SearchWindow();
                    }
                    bResult = (_LastGeoComResult == 0);
                }
                else
                {
                    int iMaximum = 1;
                    bool bClearSearchHistory = false;
                    lock (this)
                    {
                        _LastGeoComResult = _GeoCom.AUT_PS_SearchNext(iMaximum, bClearSearchHistory);
                    }
                    bResult = (_LastGeoComResult == 0);
                }
            }
            return bResult;
        }


        /// <summary>
        /// Runs an ATR search over the user spiral window, or over the 0.08 rad fallback.
        /// </summary>
        public bool PerformBasicSearch()
        {
            double hzRadians;
            double vertRadians;
            GetATRSearchWindow(out hzRadians, out vertRadians);
            lock (this)
            {
                _LastGeoComResult = _GeoCom.AUT_Search2(hzRadians, vertRadians, false);
            }
            return (_LastGeoComResult == 0);
        }

        /// <summary>
        /// Converts the cached reading without a device call; for example, dHz of pi radians gives
        /// Hz = 180.
        /// </summary>
        public void GetCurrentValuesInDegrees(out double Hz, out double V)
        {
            Hz = UnitOfAngle.Convert(_lastAnglesInRadians.dHz, UnitOfAngle.UnitType.Radian, UnitOfAngle.UnitType.Degree);
            V = UnitOfAngle.Convert(_lastAnglesInRadians.dV, UnitOfAngle.UnitType.Radian, UnitOfAngle.UnitType.Degree);
        }

        /// <summary>
        /// Reads from the cache; for example, 2.54 m gives 100 inches, and an angles-only reading
        /// gives -1.
        /// </summary>
        public void GetCurrentDistanceInInches(out double distInInches)
        {
            distInInches = DoubleExtensionMethods.Convert(_lastSlopeDistanceInMeters, UnitOfLength.UnitType.Meter, UnitOfLength.UnitType.Inch);
        }

        /// <summary>
        /// Angles-only mode reads the tilt-corrected angles at once. The full mode first starts a
        /// distance program and then collects its result through RequestSimpleMeasure. Either way,
        /// the cache changes only on success.
        /// </summary>
        public bool GetValues(bool bAnglesOnly)
        {
            bool bRet = false;
            if (bAnglesOnly)
            {
                TMC_HZ_V_ANG tempAngleValue;
                lock (this)
                {
                    //dH : Horizontal sex. angle.
                    //dV : Vertical sex.angle.
                    //eAngleType : type of measuremt(not used at the moment)
                    _LastGeoComResult = _GeoCom.TMC_GetAngle5(out tempAngleValue, TMC_INCLINE_PRG.TMC_USE_TILT);
                }
                bRet = _LastGeoComResult == 0;
                if (bRet)
                {
                    _lastAnglesInRadians = tempAngleValue;
                    // The negative distance marks the reading as angles-only, so IsStable ignores
                    // it and a full SendCurrentMeasurement would carry it as the radius.
                    _lastSlopeDistanceInMeters = -0.0254;
                    _lastMeasureTime = System.DateTime.Now;
                }
            }
            else
            {
                lock (this)
                {
                    // Starting the distance program comes first; GetSimpleMea then waits up to
                    // ALRINOR_TMC_GETSIMPLEMEAS_TIMEOUT_IN_MS (15 s) for the result.
                    _LastGeoComResult = _GeoCom.TMC_DoMeasure(TMC_MEASURE_PRG.TMC_DEFINE_DIST, TMC_INCLINE_PRG.TMC_USE_TILT);
                } // !lock
                if (_LastGeoComResult == 0)
                {
                    bRet = RequestSimpleMeasure();
                }
            }
            return bRet;
        }

        /// <summary>
        /// Collects the result of a distance program already running on the device, such as the one
        /// GetValues starts, waiting up to ALRINOR_TMC_GETSIMPLEMEAS_TIMEOUT_IN_MS. On success the
        /// angles, distance and timestamp are updated together, so they always describe the same
        /// reading.
        /// </summary>
        public bool RequestSimpleMeasure()
        {
            int iWaitTime = ALRINOR_TMC_GETSIMPLEMEAS_TIMEOUT_IN_MS;
            TMC_HZ_V_ANG tempAngleValue;
            double tempSlopeDist;

            lock (this)
            {
                _LastGeoComResult = _GeoCom.TMC_GetSimpleMea(iWaitTime, out tempAngleValue, out tempSlopeDist, TMC_INCLINE_PRG.TMC_USE_TILT);
            } // !lock
            bool bRet = _LastGeoComResult == 0;
            if (bRet)
            {
                _lastAnglesInRadians = tempAngleValue;
                _lastSlopeDistanceInMeters = tempSlopeDist;
                _lastMeasureTime = System.DateTime.Now;
            }
            return bRet;
        }


        /// <summary>
        /// Turns the instrument to the given angles, converted from degrees to radians (90 degrees
        /// becomes pi/2), in normal positioning mode with ATR position mode.
        /// </summary>
        public bool SetOutAngles(double hInDegrees, double vInDegrees)
        {
            double hInRadians = UnitOfAngle.Convert(hInDegrees, UnitOfAngle.UnitType.Degree, UnitOfAngle.UnitType.Radian);
            double vInRadians = UnitOfAngle.Convert(vInDegrees, UnitOfAngle.UnitType.Degree, UnitOfAngle.UnitType.Radian);
            lock (this)
            {
                _LastGeoComResult = _GeoCom.AUT_MakePositioning4(hInRadians, vInRadians, AUT_POSMODE.AUT_NORMAL, AUT_ATRMODE.AUT_POSITION, false);
            }
            return (_LastGeoComResult == 0);
        }

        /// <summary>
        /// Returns true without searching when the target type is reflectorless, and also when ATR
        /// is off. Only with ATR on does it run the basic search, then the fine adjustment if
        /// requested, where a failed search skips the adjustment.
        /// </summary>
        public bool RequestATRSearch(bool bFineAdjust)
        {
            bool retval = true; // force reflectorless to return a measure
            if (IsReflectorlessActive()) // enable the measurement **** CRITICAL ***
                return retval;

            if (IsAtrActive()) // enable the atr search **** CRITICAL ***
            {
                // search is required not applicable for tda55, this can't fail
                retval = PerformBasicSearch();
                if (retval)
                {
                    // fine adjust can fail only if ATR is already in position
                    if (bFineAdjust)
                        retval = PerformFineAdjust();
                }
            }
            return retval;
        }

        /// <summary>
        /// Unlike GetAtrState, checks HasAtr first, so an instrument without ATR answers false
        /// without a device call. A failed query also gives false.
        /// </summary>
        public bool IsAtrActive()
        {
            bool bRet = false;
            ON_OFF_TYPE eState = ON_OFF_TYPE.OFF;
            if (HasAtr())
            {
                lock (this)
                {
                    _LastGeoComResult = _GeoCom.AUS_GetUserAtrState(ref eState);
                } // !lock
                if (_LastGeoComResult == 0)
                {
                    bRet = eState == ON_OFF_TYPE.ON ? true : false;
                }
            }
            return bRet;
        }

        /// <summary>
        /// True only when the device reports BAP_REFLESS. The default and prism target types, a
        /// failed query, and instruments without reflectorless capability all give false.
        /// </summary>
        public bool IsReflectorlessActive()
        {
            bool bRet = false;
            BAP_TARGET_TYPE tempTarget = BAP_TARGET_TYPE.BAP_TARGET_DEFAULT;
            if (HasReflectorless())
            {
                lock (this)
                {
                    _LastGeoComResult = _GeoCom.BAP_GetTargetType(ref tempTarget);
                } // !lock
                if (_LastGeoComResult == 0)
                {
                    switch (tempTarget)
                    {
                        case BAP_TARGET_TYPE.BAP_TARGET_DEFAULT:
                            break;
                        case BAP_TARGET_TYPE.BAP_REFLESS:
                            {
                                bRet = true;
                                break;
                            }
                        case BAP_TARGET_TYPE.BAP_PRISM:
                            break;
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Runs the full single-shot chain: set the measurement program, start and collect a
        /// distance measurement, then publish it. A failed step stops the chain before anything is
        /// sent.
        /// </summary>
        public bool RequestMeasurement()
        {
            //==BAP_SetMeasPrg
            bool bRet = CheckAndSetUserMeasPrg();
            if (bRet)
                bRet = GetValues(false);
            if (bRet)
                SendCurrentMeasurement(false);
            return bRet;
        }

        /// <summary>
        /// Clearing the measurement program stops any running distance measurement; tracking start
        /// and stop both rely on this before changing programs.
        /// </summary>
        private bool StopMeasurementAndClearData()
        {
            lock (this)
            {
                _LastGeoComResult = _GeoCom.TMC_DoMeasure(TMC_MEASURE_PRG.TMC_CLEAR, TMC_INCLINE_PRG.TMC_USE_TILT);
            }
            return _LastGeoComResult == 0;
        }

        /// <summary>
        /// Aborts a scan, then the current function, then the measurement. If tracking is active,
        /// it also switches tracking off in mode 0 and force-flushes pending tracking points. The
        /// result reflects only the measurement clear; the other results are only visible through
        /// _LastGeoComResult.
        /// </summary>
        public bool PerformFullAbort()
        {
            AbortScan();
            AbortCurrentFunction();
            bool bAbortOk = AbortMeasurement();
            if (TrackingActive)
            {
                SetAutoTrackingMode(false, 0);
                FlushTrackingMeasurements(true);
            }
            return bAbortOk;
        }

        public bool AbortScan()
        {
            lock (this)
            {
                _LastGeoComResult = _GeoCom.SCN_AbortScan();
            }
            return (_LastGeoComResult == 0);
        }

        public bool AbortMeasurement()
        {
            if (!StopMeasurementAndClearData())
                return false;

            return true;
        }

        /// <summary>
        /// Sends the text "c" with CRLF straight on the channel, bypassing the GeoCom client; a
        /// return of 0 from SendCommand counts as success.
        /// </summary>
        public bool AbortCurrentFunction()
        {
            string strRequest = "c" + "\r" + "\n";
            int retVal;
            lock (this)
            {
                retVal = _connection.SendCommand(strRequest);
            } // !lock
            return retVal == 0;
        }

        /// <summary>
        /// Worked sequence with the defaults of 2 s and 5 mm. First, the target is held still for 2
        /// s: the first stable result only arms the detector. Next, the target moves more than 5
        /// mm, and IsStable clears the move wait. Finally, the target rests 2 s at the new spot:
        /// the callback runs, the point is sent, and the next point needs another move first.
        /// </summary>
        public bool CheckAndSendStableMeasurement(Action stablePointCallback)
        {
            bool bRet = false;
            if (IsStable(_stableTimeInSeconds, _stableSpaceInMeters,
                _lastSlopeDistanceInMeters,
                _lastAnglesInRadians.dHz, _lastAnglesInRadians.dV))
            {
                if (_bAwaitStablePointStart)
                {
                    _bAwaitStablePointStart = false;
                    _bAwaitStablePointMove = true;
                }
                else if (!_bAwaitStablePointMove)
                {
                    if (stablePointCallback != null)
                        stablePointCallback();
                    _bAwaitStablePointMove = true;

                    bRet = SendCurrentMeasurement(false);
                    // Flashing the EGL after a recorded point is limited to the Nova classes and
                    // the TS16; FlashEGL itself also requires the EGL capability flag.
                    if (IsNovaSeries() || IsTS16())
                    {
                        FlashEGL(); // EGL Must be turned off
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Converts the cached reading into a position and approach vector, then routes it by mode.
        /// Record-tracking mode goes through the separation filter and packet flush. Otherwise the
        /// reading goes directly to MeasurementArrived, or is paired for front/back averaging when
        /// tracking is off. ModelUpdate follows in every case where processing succeeds.
        /// </summary>
        public bool SendCurrentMeasurement(bool bAnglesOnly)
        {
            NVectorSpheric fullPositionDHV;
            NUnitVector approach;
            bool bRet = _ProcessMeasurement(_lastSlopeDistanceInMeters,
                _lastAnglesInRadians.dHz, _lastAnglesInRadians.dV,
                bAnglesOnly,
                out fullPositionDHV, out approach);
            if (bRet)
            {
                int nextStep = 1;
                if (IsTrackingWithMeasure())
                {
                    // Group measurements by separating them by given distance
                    var curMeasurement = fullPositionDHV.GetCartesian();
                    bool bDoSeparation = false;
                    if (_lastSeparationMeasurement == null)
                    {
                        _lastSeparationMeasurement = curMeasurement;
                        bDoSeparation = true;
                    }
                    else if (_lastSeparationMeasurement.Distance(curMeasurement) >= _separationDistanceInMeters)
                    {
                        _lastSeparationMeasurement = curMeasurement;
                        bDoSeparation = true;
                    }
                    if (bDoSeparation)
                    {
                        _trackingMeasurements.Add3dProbeMeas(curMeasurement, approach, _lastMeasureTime);
                        FlushTrackingMeasurements(false);
                    }
                }
                else // recording, query, or other mode
                {
                    bool bSendMessageToClient = true;
                    Measurement meas = new Measurement();
                    // Front/back averaging applies only outside tracking. The first reading is
                    // stored and nothing is sent; the second is averaged with it. For example, (1,
                    // 0, 0) and (1.002, 0, 0) give (1.001, 0, 0), which is sent as one
                    // measurement.
                    if (!TrackingActive && IsFrontBackMeasure()) // recording mode, check to see if front/back
                    {
                        bSendMessageToClient = false;
                        // collect measurements until there are two, impliedly
                        _frontBackMeasurements.Add3dProbeMeas(fullPositionDHV.GetCartesian(), approach, _lastMeasureTime);
                        if (_frontBackMeasurements.pointData.Count == 2)
                        {
                            // Average the two measurements
                            NVector newPt = new NVector(fullPositionDHV.GetCartesian());
                            newPt.Add(_frontBackMeasurements.pointData[0].point3d);
                            newPt.Scale(0.5);
                            // The averaged point also replaces the position passed to ModelUpdate
                            // below. For the first reading of a pair, ModelUpdate still receives
                            // the raw position.
                            fullPositionDHV = new NVectorSpheric(newPt);
                            meas.Add3dProbeMeas(newPt, approach, _lastMeasureTime);
                            _frontBackMeasurements.pointData.Clear();

                            // Send the message to the client
                            bSendMessageToClient = true;
                        }
                    }
                    else
                    {
                        meas.Add3dProbeMeas(fullPositionDHV.GetCartesian(), approach, _lastMeasureTime);
                    }
                    if (bSendMessageToClient)
                    {
                        // Handlers receive true here only in tracking query mode; in plain
                        // recording this is false.
                        MeasurementArrived?.Invoke(meas, IsTrackingWithUpdatesOnly());
                    }
                }
                if (nextStep == 0)
                    return bRet;
                ModelUpdate?.Invoke(fullPositionDHV);
            }
            return bRet;
        }

        /// <summary>
        /// Builds the spherical position in degrees. Theta is 360 minus the horizontal angle, so an
        /// Hz of pi/2 (90 degrees) gives theta 270. Phi is the vertical angle. The radius is set
        /// only for full readings. The approach vector is derived from the cartesian form of that
        /// position; the method always returns true.
        /// </summary>
        private bool _ProcessMeasurement(double Dist, double Horz, double Vert,
            bool bAnglesOnly,
            out NVectorSpheric posDHV,
            out NUnitVector approach)
        {
            posDHV = new NVectorSpheric();

            // need temp variables to get pt3
            posDHV.theta = 360 - UnitOfAngle.Convert(Horz, UnitOfAngle.UnitType.Radian, UnitOfAngle.UnitType.Degree);
            posDHV.phi = UnitOfAngle.Convert(Vert, UnitOfAngle.UnitType.Radian, UnitOfAngle.UnitType.Degree);
            if (!bAnglesOnly)
                posDHV.r = Dist;
            approach = MeasurementUtilities.GetApproachVector(posDHV.GetCartesian(), 4.0);

            return true;
        }

        /// <summary>
        /// Builds the human-readable report logged at connect. The list is never empty, so it
        /// always returns true. The device class line adds a readable alias in parentheses only for
        /// the classes listed in the switch; other classes show just the enum name.
        /// </summary>
        private bool GetDeviceInfo(out List<String> info)
        {
            info = new List<string>();
            string strLine = "";
            info.Clear();

            strLine = String.Format("{0}: {1}.{2}.{3}",
                "GeoCom Release", FirmwareRelease, FirmwareVersion, FirmwareSubversion);
            info.Add(strLine);
            strLine = String.Format("{0}: {1}",
                "Device SerialNo", DeviceFactorySerialNo);
            info.Add(strLine);
            strLine = String.Format("{0}: {1}",
                "Device Name", DeviceName);
            info.Add(strLine);
            // An empty entry separates the identity lines from the configuration lines.
            info.Add("");

            string strDeviceClassName = "";
            switch (DeviceConfigPrecInfo.eClass)
            {
                case TPS_DEVICE_CLASS.TPS_CLASS_TPS1100: strDeviceClassName = "TPS_CLASS_Tx30"; break;
                case TPS_DEVICE_CLASS.TPS_CLASS_TPS1500: strDeviceClassName = "TPS_CLASS_Tx31"; break;
                case TPS_DEVICE_CLASS.TPS_CLASS_TDRA6000: strDeviceClassName = "TPS_CLASS_TDRA"; break;
                case TPS_DEVICE_CLASS.TPS_CLASS_TPS1000: strDeviceClassName = "TPS_CLASS_1202"; break;
                case TPS_DEVICE_CLASS.TPS_CLASS_TPS1001: strDeviceClassName = "TPS_CLASS_1203"; break;
                case TPS_DEVICE_CLASS.TPS_CLASS_TPS1002: strDeviceClassName = "TPS_CLASS_1205"; break;
                case TPS_DEVICE_CLASS.TPS_CLASS_TPS1003: strDeviceClassName = "TPS_CLASS_1201"; break;
                case TPS_DEVICE_CLASS.TPS_CLASS_TPS1100_LITE: strDeviceClassName = "TPS_CLASS_1202_LITE"; break;
                case TPS_DEVICE_CLASS.TPS_CLASS_TPS1101_LITE: strDeviceClassName = "TPS_CLASS_1203_LITE"; break;
                case TPS_DEVICE_CLASS.TPS_CLASS_TPS1102_LITE: strDeviceClassName = "TPS_CLASS_1205_LITE"; break;
                case TPS_DEVICE_CLASS.TPS_CLASS_TPS1103_LITE: strDeviceClassName = "TPS_CLASS_1201_LITE"; break;
            }
            if (strDeviceClassName.Length == 0)
            {
                strLine = String.Format("{0}: {1}",
                    "DeviceClass", DeviceConfigPrecInfo.eClass);
            }
            else
            {
                strLine = String.Format("{0}: {1} ( {2} )",
                    "DeviceClass", DeviceConfigPrecInfo.eClass, strDeviceClassName);
            }
            info.Add(strLine);

            strLine = String.Format("{0}: {1}",
                "DeviceConfigDetails", DeviceConfigPrecInfo.Type.ToString());
            info.Add(strLine);
            strLine = String.Format("{0}: {1}",
                "Motorized", (IsMotorized() ? "Yes" : "No"));
            info.Add(strLine);
            strLine = String.Format("{0}: {1}",
                "LaserPointer", (HasLaserPointer() ? "Yes" : "No"));
            info.Add(strLine);
            strLine = String.Format("{0}: {1}",
                "ATR", (HasAtr() ? "Yes" : "No"));
            info.Add(strLine);
            strLine = String.Format("{0}: {1}",
                "Power Search", (HasPowerSearch() ? "Yes" : "No"));
            info.Add(strLine);
            strLine = String.Format("{0}: {1}",
                "EGL", (HasEgl() ? "Yes" : "No"));
            info.Add(strLine);
            strLine = String.Format("{0}: {1}",
                "LaserPlumbed", (IsLaserPlumbed() ? "Yes" : "No"));
            info.Add(strLine);
            strLine = String.Format("{0}: {1}",
                "AutoCollimationLamp", (IsAutoCollimationLamp() ? "Yes" : "No"));
            info.Add(strLine);

            if (info.Count <= 0) return false;

            return true;
        }

        public void NotifyLastGeoComError()
        {
            CheckReturnCodeAndNotify(_LastGeoComResult);
        }

        // Messages can be found in section 3.2 of Manual GEOCOM COMMAND SET
        private void CheckReturnCodeAndNotify(int returnCode)
        {
            // Maps known GeoCom codes to messages; for example, 8710 gives "No Target Found." and
            // 1234 gives "Device Error Encountered: 1234". For 0 and -1 the message stays empty.
            string strError = "";
            switch (returnCode)
            {
                case 0:
                    break;
                case 1285:
                    strError = "Could not obtain a valid distance.";
                    break;
                case 8710:
                    strError = "No Target Found.";
                    break;
                case 8711:
                    strError = "Multiple Targets Found.";
                    break;
                case 8712:
                    strError = "Inadequate environment conditions.";
                    break;
                case 8713:
                    strError = "Error in target acquisition.";
                    break;
                case 8704:
                    strError = "Time out, no target found.";
                    break;
                case 22:
                    strError = "Instrument Tilt Out of Range.";
                    break;
                case 14080:
                    strError = "Scan Already Started.";
                    break;
                case 2:
                    strError = "Invalid Parameter.";
                    break;
                case 1284:
                    strError = "Info, accuracy cannot be guaranteed.";
                    break;
                default:
                    if (returnCode != -1)
                        strError = string.Format("Device Error Encountered: {0}", returnCode);
                    break;
            }
            // ErrorCallback is raised for every code, including 0 and -1, so handlers must accept
            // an empty message.
            ErrorCallback?.Invoke(strError);
        }

        /// <summary>
        /// Worked example with the default threshold of 20: points 1 to 19 are held, and the 20th
        /// sends all 20 at once. A forced flush sends any nonzero count, such as 7 pending points
        /// when tracking is aborted.
        /// </summary>
        public bool FlushTrackingMeasurements(bool bForceFlush)
        {
            bool bRet = false;
            if (_trackingMeasurements.pointData.Count >= TRACKING_WITH_RECORD_THRESHOLD
                || (bForceFlush && _trackingMeasurements.pointData.Count > 0))
            {
                MeasurementArrived?.Invoke(_trackingMeasurements, IsTrackingWithUpdatesOnly());
                _trackingMeasurements = new Measurement();
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Compares each reading with a reference position. The first call only records the
        /// reference and start time and returns false. Moving beyond stablespace discards the
        /// reference and marks the move. Staying inside it returns true once stabletime has passed,
        /// and discarding the reference then starts the next window.
        /// </summary>
        public bool IsStable(double stabletime, double stablespace,
            double Dist, double Horiz, double Vert)
        {
            if (Dist <= 0)
            {
                return false;
            }

            // Distance and the two angles are packed into an NVector, and the GetCartesian result
            // is what gets compared, so stablespace is measured in the same unit as Dist.
            NVector curXYZ = new NVector();
            NVector tempXYZ = new NVector();

            // need temp variables to get pt3
            curXYZ.x = Dist;
            curXYZ.y = Horiz;
            curXYZ.z = Vert;
            tempXYZ = curXYZ.GetCartesian();

            if (!_bStablePointRefPosValid)
            {
                _stablePointRefPosXYZ = tempXYZ;
                _bStablePointRefPosValid = true;
                _stablePointStartTimeTicks = (DateTime.Now).Ticks;
                return false;
            }

            // Compare the current measure with the ref position
            var v2 = tempXYZ - _stablePointRefPosXYZ;
            var v3 = new NVector(v2);
            var v4 = v3.Length();
            // Leaving the radius clears _bAwaitStablePointMove, which is the only way
            // CheckAndSendStableMeasurement is allowed to record its next point.
            if (v4 > stablespace)
            {
                _bStablePointRefPosValid = false;
                _bAwaitStablePointMove = false;
                return false;
            }

            long tempTicks = (DateTime.Now).Ticks - _stablePointStartTimeTicks;
            // TimeSpan ticks are 100 ns, so the default 2 s becomes 20,000,000 ticks.
            double dsec = stabletime * TimeSpan.TicksPerSecond; // seconds to ticks
            int tempTime = (int)dsec;
            if (tempTicks < tempTime)
                return false;
            _bStablePointRefPosValid = false;
            return true;
        }

        /// <summary>
        /// Note the order: space in meters first, time in seconds second. The values apply from the
        /// next IsStable call.
        /// </summary>
        public void SetStablePointParams(double stableSpaceInMeters, double stableTimeInSecs)
        {
            _stableSpaceInMeters = stableSpaceInMeters;
            _stableTimeInSeconds = stableTimeInSecs;
        }

        public bool AwaitingStablePointMove
        {
            get { return _bAwaitStablePointMove; }
        }

        public bool IsTrackingActive()
        {
            return TrackingActive;
        }

        public bool IsTrackingWithStablePoint()
        {
            return TrackingActive && (CurTrackingState == CurrentStateType.ALRINOR_TRACK_AND_STABLE_RECORD);
        }

        public bool IsTrackingWithUpdatesOnly()
        {
            return TrackingActive && (CurTrackingState == CurrentStateType.ALRINOR_TRACK_AND_QUERY);
        }

        public bool IsTrackingWithMeasure()
        {
            return TrackingActive && (CurTrackingState == CurrentStateType.ALRINOR_TRACK_AND_RECORD);
        }

        /// <summary>
        /// Call before starting record tracking: it clears the separation anchor so the first new
        /// point is always kept. A packet size below 1 keeps the current flush threshold.
        /// </summary>
        public void PrepareTracking(int ptsPerPacket, double separationInMeters)
        {
            _lastSeparationMeasurement = null;
            _separationDistanceInMeters = separationInMeters;
            if (ptsPerPacket >= 1)
                TRACKING_WITH_RECORD_THRESHOLD = ptsPerPacket;
        }

        /// <summary>
        /// Mode 0 tracks only, 1 tracks with live updates, 2 tracks and records, and any other
        /// value tracks with stable-point recording, which also resets the stable-point state.
        /// Starting clears the current measurement and sets a tracking program. It disables the
        /// device's loss-of-lock search, then locks onto a prism target and starts continuous
        /// distances. Every failure after lock-on is attempted turns the lock off and restores the
        /// ATR state and search kind. Stopping undoes these settings.
        /// </summary>
        public bool SetAutoTrackingMode(bool bTrackingActive, int trackingMode)
        {
            BAP_TARGET_TYPE eTarget = BAP_TARGET_TYPE.BAP_TARGET_UNDEF;
            CurrentStateType eSetNewTrackingState;
            switch (trackingMode)
            {
                case 0:
                    {
                        eSetNewTrackingState = CurrentStateType.ALRINOR_TRACK_ONLY;
                        break;
                    }
                case 1:
                    {
                        eSetNewTrackingState = CurrentStateType.ALRINOR_TRACK_AND_QUERY;
                        break;
                    }
                case 2:
                    {
                        eSetNewTrackingState = CurrentStateType.ALRINOR_TRACK_AND_RECORD;
                        break;
                    }
                default: // case 3:
                    {
                        eSetNewTrackingState = CurrentStateType.ALRINOR_TRACK_AND_STABLE_RECORD;
                        _bStablePointRefPosValid = false;
                        _bAwaitStablePointStart = true;
                        _bAwaitStablePointMove = true;
                        _stablePointStartTimeTicks = 0;
                        break;
                    }
            }

            ON_OFF_TYPE eEnable = bTrackingActive ? ON_OFF_TYPE.ON : ON_OFF_TYPE.OFF;

            bool bRet = false;
            lock (this)
            {
                if (bTrackingActive)
                {
                    // These early returns leave the lock, and the tracking flags stay unchanged,
                    // so a failed start leaves TrackingActive as it was.
                    if (!StopMeasurementAndClearData())
                        return false;
                    _LastGeoComResult = _GeoCom.BAP_GetTargetType(ref eTarget);
                    if (_LastGeoComResult != 0)
                        return false;
                    // Only the measuring modes need a tracking distance program; the reflectorless
                    // target type gets its own variant, and every other type gets the prism one.
                    if (eSetNewTrackingState != CurrentStateType.ALRINOR_TRACK_ONLY)
                    {
                        BAP_USER_MEASPRG eMeasPrg;
                        switch (eTarget)
                        {
                            default:
                            case BAP_TARGET_TYPE.BAP_PRISM:
                                {
                                    eMeasPrg = BAP_USER_MEASPRG.BAP_DIST_PRISM_TRK_STANDARD;
                                    break;
                                }
                            case BAP_TARGET_TYPE.BAP_REFLESS:
                                {
                                    eMeasPrg = BAP_USER_MEASPRG.BAP_LO_DIST_PRISM_TRK_STANDARD;
                                    break;
                                }
                        }
                        _LastGeoComResult = _GeoCom.BAP_SetMeasPrg(eMeasPrg);
                        if (_LastGeoComResult != 0)
                            return false;
                    }
                    else
                    {
                        // Track-only mode keeps the ordinary single-shot program, so later single
                        // measurements still work while the lock is held.
                        CheckAndSetUserMeasPrg();
                    }

                    // Captured before the lock changes anything, so each unwind path and the stop
                    // path can put ATR back as it was.
                    this.ATRActive = GetAtrState();
                    // Get the current loss of track search method and disable it
                    string tempString = "%R1Q,9068:\r\n";
                    _LastGeoComResult = _connection.SendCommand(tempString);
                    if (_LastGeoComResult == 0)
                    {
                        string result;
                        _LastGeoComResult = _connection.ReceiveResult(out result);
                        if (_LastGeoComResult == 0)
                        {
                            // The search kind is taken from the last comma-separated field of the
                            // reply; a reply ending in ",2" stores 2. It is turned off only if it
                            // is not already disabled, so a later restore writes back a real
                            // setting.
                            string[] split = result.Split(',');
                            int count = split.Length - 1;
                            PrevLossOfLockSearchKind = Convert.ToInt32(split[count]);
                            if (PrevLossOfLockSearchKind != (int)LossOfLockSearchKind.Disabled)
                            {
                                tempString = "%R1Q,9067:0\r\n";
                                _LastGeoComResult = _connection.SendCommand(tempString);
                            }
                        }
                    }

                    // Lock-on and fine adjustment are skipped for reflectorless targets, which
                    // start distance measurement directly.
                    if (eTarget != BAP_TARGET_TYPE.BAP_REFLESS)
                    {
                        //Now lock and measure
                        _LastGeoComResult = _GeoCom.AUS_SetUserLockState(eEnable);
                        if (_LastGeoComResult != 0)
                            return false;
                        // Fine adjustment has to succeed before AUT_LockIn is called; on failure
                        // the same three-step unwind is used as the later failure paths.
                        if (!PerformFineAdjust())
                        {
                            _LastGeoComResult = _GeoCom.AUS_SetUserLockState(ON_OFF_TYPE.OFF);
                            SetAtrState(ATRActive);
                            if (PrevLossOfLockSearchKind != (int)LossOfLockSearchKind.Disabled)
                            {
                                tempString = string.Format("%R1Q,9067:{0}\r\n", PrevLossOfLockSearchKind);
                                _LastGeoComResult = _connection.SendCommand(tempString);
                            }
                            return false;
                        }
                        _LastGeoComResult = _GeoCom.AUT_LockIn();
                        bRet = _LastGeoComResult == 0;
                        if (!bRet)
                        {
                            _LastGeoComResult = _GeoCom.AUS_SetUserLockState(ON_OFF_TYPE.OFF);
                            SetAtrState(ATRActive);
                            if (PrevLossOfLockSearchKind != (int)LossOfLockSearchKind.Disabled)
                            {
                                tempString = string.Format("%R1Q,9067:{0}\r\n", PrevLossOfLockSearchKind);
                                _LastGeoComResult = _connection.SendCommand(tempString);
                            }
                            return false;
                        }
                    }
                    // Prism targets get TMC_RTRK_DIST and reflectorless targets TMC_LONG_DIST as
                    // the continuous program; track-only mode starts no distance measurement.
                    if (eSetNewTrackingState != CurrentStateType.ALRINOR_TRACK_ONLY)
                    {
                        TMC_MEASURE_PRG eMeasPrg;
                        switch (eTarget)
                        {
                            default:
                            case BAP_TARGET_TYPE.BAP_PRISM:
                                {
                                    eMeasPrg = TMC_MEASURE_PRG.TMC_RTRK_DIST;
                                    break;
                                }
                            case BAP_TARGET_TYPE.BAP_REFLESS:
                                {
                                    eMeasPrg = TMC_MEASURE_PRG.TMC_LONG_DIST;
                                    break;
                                }
                        }
                        _LastGeoComResult = _GeoCom.TMC_DoMeasure(eMeasPrg, TMC_INCLINE_PRG.TMC_USE_TILT);
                        if (_LastGeoComResult != 0)
                        {
                            _LastGeoComResult = _GeoCom.AUS_SetUserLockState(ON_OFF_TYPE.OFF);
                            SetAtrState(ATRActive);
                            if (PrevLossOfLockSearchKind != (int)LossOfLockSearchKind.Disabled)
                            {
                                tempString = string.Format("%R1Q,9067:{0}\r\n", PrevLossOfLockSearchKind);
                                _LastGeoComResult = _connection.SendCommand(tempString);
                            }
                            return false;
                        }
                    }
                    // The state is committed only after every device step succeeded, so the
                    // IsTracking* queries never report a half-started mode.
                    TrackingActive = true;
                    CurTrackingState = eSetNewTrackingState;
                    bRet = true;
                }
                else
                {
                    // The stop path does not check individual results, and each call overwrites
                    // _LastGeoComResult. It always returns true and leaves the state at
                    // ALRINOR_WAIT.
                    StopMeasurementAndClearData();
                    _LastGeoComResult = _GeoCom.AUS_SetUserLockState(eEnable);
                    _LastGeoComResult = _GeoCom.AUT_Search2(0, 0, false);
                    _LastGeoComResult = _GeoCom.EDM_SetEglIntensity(EDM_EGLINTENSITY_TYPE.EDM_OFF);
                    SetAtrState(ATRActive);
                    if (PrevLossOfLockSearchKind != (int)LossOfLockSearchKind.Disabled)
                    {
                        string tempString = string.Format("%R1Q,9067:{0}\r\n", PrevLossOfLockSearchKind);
                        _LastGeoComResult = _connection.SendCommand(tempString);
                    }
                    CheckAndSetUserMeasPrg();
                    // The state goes back to ALRINOR_WAIT only after the device settings have been
                    // restored, so IsTracking* report tracking until then.
                    TrackingActive = false;
                    CurTrackingState = CurrentStateType.ALRINOR_WAIT;
                    bRet = true;
                }
            } // !lock
            return bRet;
        }

        /// <summary>
        /// Returns false and an empty set when no reflectors were loaded. The target kind is chosen
        /// from the name: "Reflectorless" first, then "Tape", otherwise the default reflector.
        /// </summary>
        public bool GetSelectableTargets(out SelectableTargets t)
        {
            bool bRet = false;
            t = new SelectableTargets();
            if (reflectors.Count > 0)
            {
                foreach (var rdef in reflectors)
                {
                    var target = new SelectableTarget(
                        rdef.Name.Contains("Reflectorless") ? targetType.tt_reflectorless :
                        rdef.Name.Contains("Tape") ? targetType.tt_tape : targetType.tt_reflector_default,
                        true);
                    target.name = rdef.Name;
                    target.lastSelected = false;
                    // Both offsets are half the stored diameter; for example, a diameter of 0.0381
                    // m gives 0.01905 m.
                    target.planarOffset = rdef.Diameter / 2.0;
                    target.radialOffset = rdef.Diameter / 2.0;
                    t.targets.Add(target);
                }
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Pushes the first reflector whose name matches exactly; an unknown name returns false
        /// without any device call.
        /// </summary>
        public bool SelectTarget(string name)
        {
            bool retval = false;
            foreach (var rdef in reflectors)
            {
                if (rdef.Name == name)
                {
                    retval = PushPrismDefn(rdef);
                    break;
                }
            }
            return retval;
        }

        /// <summary>
        /// Collects the factory prism definitions, then three named user prisms on TDRA6000-series
        /// classes, then a reflectorless entry when available. The user prisms are read from the
        /// device, or created there with the given constants when missing. The result only reflects
        /// the last user-prism step, or stays true on other classes.
        /// </summary>
        private bool GetAllDefaultPrismDefs(out List<Reflector> defs)
        {
            bool bRet = true;

            defs = new List<Reflector>();
            // Queries indices 0 to 12 except 4, 5, 6, 9 and 11, so eight factory slots are asked
            // for. Each one that answers is marked as a manufacturer setting.
            for (int i = 0; i <= 12; ++i)
            {
                if (i == 9 || i == 4 || i == 5 || i == 6 || i == 11)
                    continue;
                Reflector refDef;
                if (GetDefaultPrismDef(i, out refDef))
                {
                    refDef.ManufacturerSetting = true;
                    defs.Add(refDef);
                }
            }

            if (IsTDRA6000Series())
            {
                double prismConst;
                int prismType;
                // If the device has no definition under this name, it is created with prism type 1
                // and the constant shown, without activating it. The entry is listed only if the
                // read or the creation succeeded.
                bRet = GetUserDefnPrism("Alrinor TBR 0.5", out prismType, out prismConst);
                if (!bRet)
                {
                    prismType = 1;
                    prismConst = 0.0292; // wild guess meters
                    bRet = SetUserDefnPrism("Alrinor TBR 0.5", "Alrinor Geosystems", prismType, prismConst, false);
                }
                if (bRet)
                {
                    Reflector refDef = new Reflector();
                    refDef.Name = "Alrinor TBR 0.5";
                    refDef.Constant = prismConst;
                    refDef.Diameter = 0.0127;
                    refDef.ReflectorType = 1;
                    refDef.ReflectorCode = (int)BAP_PRISMTYPE.BAP_PRISM_USER;
                    defs.Add(refDef);
                }

                bRet = GetUserDefnPrism("Alrinor RRR 1.5", out prismType, out prismConst);
                if (!bRet)
                {
                    prismType = 1;
                    prismConst = 0.0346; // wild guess meters
                    bRet = SetUserDefnPrism("Alrinor RRR 1.5", "Alrinor Geosystems", prismType, prismConst, false);
                }
                if (bRet)
                {
                    Reflector refDef = new Reflector();
                    refDef.Name = "Alrinor RRR 1.5";
                    refDef.Constant = prismConst;
                    refDef.Diameter = 0.0381;
                    refDef.ReflectorType = 1;
                    refDef.ReflectorCode = (int)BAP_PRISMTYPE.BAP_PRISM_USER;
                    defs.Add(refDef);
                }

                bRet = GetUserDefnPrism("Alrinor BRR 1.5", out prismType, out prismConst);
                if (!bRet)
                {
                    prismType = 1;
                    prismConst = 0.0346; // wild guess meters
                    bRet = SetUserDefnPrism("Alrinor BRR 1.5", "Alrinor Geosystems", prismType, prismConst, false);
                }
                if (bRet)
                {
                    Reflector refDef = new Reflector();
                    refDef.Name = "Alrinor BRR 1.5";
                    refDef.Constant = prismConst;
                    refDef.Diameter = 0.0381;
                    refDef.ReflectorType = 1;
                    refDef.ReflectorCode = (int)BAP_PRISMTYPE.BAP_PRISM_USER;
                    defs.Add(refDef);
                }
            }

            double reflConst;
            // The reflectorless entry needs both the capability and a successful constant read. It
            // has type 3, which PushPrismDefn uses to skip re-applying ATR.
            if (HasReflectorless() && GetReflectorlessConstant(out reflConst))
            {
                Reflector refDef = new Reflector();
                refDef.Name = "Reflectorless";
                refDef.Constant = reflConst;
                refDef.ReflectorType = 3;
                refDef.ReflectorCode = (int)BAP_PRISMTYPE.BAP_PRISM_REFLECTORLESS;
                defs.Add(refDef);
            }
            return bRet;
        }

        /// <summary>
        /// Converts the device definition for one prism index. On failure, it returns false with a
        /// fresh, unfilled Reflector so callers always get an object.
        /// </summary>
        private bool GetDefaultPrismDef(int prismType, out Reflector prismDef)
        {
            bool bRet = false;

            Reflector unknownPrism = new Reflector();
            prismDef = unknownPrism; // return unknown if failed
            BAP_PRISMTYPE eType = (BAP_PRISMTYPE)prismType;
            BAP_PRISMDEF prismDefn = new BAP_PRISMDEF();
            lock (this)
            {
                _LastGeoComResult = _GeoCom.BAP_GetPrismDef(eType, ref prismDefn);
            } // !lock
            if (_LastGeoComResult == 0)
            {
                prismDef.Name = new string(prismDefn.szName);
                prismDef.Constant = prismDefn.dAddConst;
                prismDef.ReflectorType = (int)prismDefn.eReflType;
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// On failure returns false with type -1 and constant 0; the creator string read from the
        /// device is discarded.
        /// </summary>
        private bool GetUserDefnPrism(string name, out int prismType, out double prismConstInMeters)
        {
            bool bRet = false;
            prismType = -1;
            prismConstInMeters = 0.0;

            double prismconst = 0.0;
            BAP_REFLTYPE prismtype = default(BAP_REFLTYPE);
            string creator = null;
            lock (this)
            {
                _LastGeoComResult = _GeoCom.BAP_GetUserPrismDef(name, ref prismconst, ref prismtype, ref creator);
            } // !lock
            if (_LastGeoComResult == 0)
            {
                prismConstInMeters = prismconst;
                prismType = (int)prismtype;
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Switches the target type to reflectorless just long enough to read the prism correction,
        /// then restores the previous type if it differed. All of this runs inside one lock, so no
        /// other locked call sees the temporary type.
        /// </summary>
        private bool GetReflectorlessConstant(out double reflConst)
        {
            bool bRet = false;
            reflConst = 0.0;
            BAP_TARGET_TYPE eTarget = BAP_TARGET_TYPE.BAP_TARGET_DEFAULT;
            if (HasReflectorless())
            {
                lock (this)
                {
                    _LastGeoComResult = _GeoCom.BAP_GetTargetType(ref eTarget);
                    if (_LastGeoComResult == 0 && _GeoCom.BAP_SetTargetType(BAP_TARGET_TYPE.BAP_REFLESS) == 0)
                    {
                        if (_GeoCom.TMC_GetPrismCorr(ref reflConst) == 0)
                            bRet = true;
                        // reset the target type
                        if (eTarget != BAP_TARGET_TYPE.BAP_REFLESS)
                            _GeoCom.BAP_SetTargetType(eTarget);
                    }
                }
            }
            return bRet;
        }


        /// <summary>
        /// Manufacturer prisms other than reflectorless are selected by code. If that fails and the
        /// code is not already the user type, selection is retried by name as a user prism. Any
        /// other definition sets a target type from its reflector type and, for reflector targets,
        /// writes and activates a user prism.
        /// </summary>
        private bool PushPrismDefn(Reflector defn)
        {
            bool bRet = false;
            if (defn.ManufacturerSetting && defn.ReflectorCode != (int)BAP_PRISMTYPE.BAP_PRISM_REFLECTORLESS)
            {
                lock (this)
                {
                    _LastGeoComResult = _GeoCom.BAP_SetPrismType2((BAP_PRISMTYPE)defn.ReflectorCode, defn.Name);
                    if (_LastGeoComResult != 0 && defn.ReflectorCode != (int)BAP_PRISMTYPE.BAP_PRISM_USER)
                    {
                        _LastGeoComResult = _GeoCom.BAP_SetPrismType2(BAP_PRISMTYPE.BAP_PRISM_USER, defn.Name);
                    }
                } // !lock
                bRet = _LastGeoComResult == 0;
            }
            else
            {
                int targetType;
                string targetName;
                int bladeType;
                // ReflectorType 1 maps to a prism, 2 to tape and 3 to reflectorless; every other
                // value is treated as unknown and reflectorless. Only the two reflector cases
                // reach the user-prism write below, so the result stays false on the reflectorless
                // branch.
                switch (defn.ReflectorType - 1)
                {
                    case 0: // Prism
                        bladeType = (int)BAP_BLADETYPE.BLADE_REFLECTOR;
                        targetType = 1;
                        targetName = "Prism";
                        break;
                    case 1: // Tape
                        bladeType = (int)BAP_BLADETYPE.BLADE_REFLECTOR;
                        targetType = 2;
                        targetName = "Tape";
                        break;
                    case 2: // Strip
                        bladeType = (int)BAP_BLADETYPE.BLADE_REFLESS;
                        targetType = -1;
                        targetName = "";
                        break;
                    case 3: // Unknown
                    default:
                        bladeType = (int)BAP_BLADETYPE.BLADE_REFLESS;
                        targetType = -1;
                        targetName = "Unknown";
                        break;
                }
                lock (this)
                {
                    if (_GeoCom.BAP_SetTargetType((BAP_TARGET_TYPE)bladeType) == 0 &&
                        bladeType != (int)BAP_TARGET_TYPE.BAP_REFLESS)
                    {
                        // For example, a tape definition produces a user prism named "GARSALIA
                        // Tape Def" carrying the reflector's constant.
                        var nameString = string.Format("GARSALIA {0} Def", targetName);
                        bRet = SetUserDefnPrism(nameString, "Inspire", targetType, defn.Constant, true);
                    }
                } // !lock
            }
            // Changing the prism can change the ATR setting, so the saved state is re-applied
            // except for reflectorless entries.
            if (defn.ReflectorType != 3)
                SetAtrState(ATRActive); // just in case manufacturere prototype changed state
            return bRet;
        }

        /// <summary>
        /// Writes a user prism definition and, when bActivate is set, selects it as the active user
        /// prism; the result is false if either step fails.
        /// </summary>
        private bool SetUserDefnPrism(string name, string creator, int prismType, double prismConstInMeters, bool bActivate)
        {
            bool bRet = false;
            lock (this)
            {
                _LastGeoComResult = _GeoCom.BAP_SetUserPrismDef(name, prismConstInMeters, (BAP_REFLTYPE)prismType, creator);
                if (_LastGeoComResult == 0)
                {
                    bRet = true;
                    if (bActivate)
                    {
                        _LastGeoComResult = _GeoCom.BAP_SetPrismType2(BAP_PRISMTYPE.BAP_PRISM_USER, name);
                        bRet = _LastGeoComResult == 0;
                    }
                }
            } // !lock
            return bRet;
        }


        /// <summary>
        /// Sets the EGL to middle intensity, reads the intensity back, then switches it off. The
        /// result reflects only the switch-off, and nothing happens without the EGL capability.
        /// </summary>
        public bool FlashEGL()
        {
            bool bRet = false;
            EDM_EGLINTENSITY_TYPE intensity = EDM_EGLINTENSITY_TYPE.EDM_OFF;
            if (HasEgl())
            {
                lock (this)
                {
                    _LastGeoComResult = _GeoCom.EDM_SetEglIntensity(EDM_EGLINTENSITY_TYPE.EDM_MIDDLE);
                    if (_LastGeoComResult == 0)
                    {
                        _GeoCom.EDM_GetEglIntensity(ref intensity);
                        _LastGeoComResult = _GeoCom.EDM_SetEglIntensity(EDM_EGLINTENSITY_TYPE.EDM_OFF);
                        bRet = _LastGeoComResult == 0;
                    }
                } // !lock
            }
            return bRet;
        }

        /// <summary>
        /// The discharge source is read but not returned; level and active stay at their defaults
        /// if the call fails.
        /// </summary>
        public bool GetBatteryLevel(out ushort level, out CSV_POWER_PATH active)
        {
            level = 0;
            active = default(CSV_POWER_PATH);
            CSV_POWER_PATH dischargeSource = default(CSV_POWER_PATH);
            lock (this)
            {
                _LastGeoComResult = _GeoCom.CSV_CheckPower(ref level, ref active, ref dischargeSource);
            }
            return _LastGeoComResult == 0;
        }

        public bool SetLaserPointer(bool bActive)
        {
            ON_OFF_TYPE eType = bActive ? ON_OFF_TYPE.ON : ON_OFF_TYPE.OFF;
            lock (this)
            {
                _LastGeoComResult = _GeoCom.EDM_Laserpointer(eType);
            }
            return _LastGeoComResult == 0;
        }

        /// <summary>
        /// True only for the MOT_LOCKING status; a failed query gives false.
        /// </summary>
        public bool IsLockActive()
        {
            bool bRet = false;
            MOT_LOCK_STATUS eLockStatus = MOT_LOCK_STATUS.MOT_LOCKED_OUT;
            lock (this)
            {
                _LastGeoComResult = _GeoCom.MOT_ReadLockStatus(ref eLockStatus);
            }
            if (_LastGeoComResult == 0)
            {
                bRet = (eLockStatus == MOT_LOCK_STATUS.MOT_LOCKING);
            }
            return bRet;
        }

        public bool GetTiltCompensator(out ON_OFF_TYPE state)
        {
            state = ON_OFF_TYPE.OFF;
            lock (this)
            {
                _LastGeoComResult = _GeoCom.TMC_GetInclineSwitch(ref state);
            }
            return _LastGeoComResult == 0;
        }

        public bool SetTiltCompensator(bool bActive)
        {
            ON_OFF_TYPE eAction = bActive ? ON_OFF_TYPE.ON : ON_OFF_TYPE.OFF;
            lock (this)
            {
                _LastGeoComResult = _GeoCom.TMC_SetInclineSwitch(eAction);
            }
            return _LastGeoComResult == 0;
        }

        /// <summary>
        /// A failed query counts as off, the same as a reported OFF.
        /// </summary>
        public bool GetAtrState()
        {
            ON_OFF_TYPE state = ON_OFF_TYPE.OFF;
            lock (this)
            {
                _LastGeoComResult = _GeoCom.AUS_GetUserAtrState(ref state);
            }
            if (_LastGeoComResult == 0)
                return state == ON_OFF_TYPE.ON ? true : false;
            return false;
        }

        /// <summary>
        /// ATRActive keeps the last state the device accepted, so later restores replay a value
        /// that actually took effect.
        /// </summary>
        public bool SetAtrState(bool bActive)
        {
            bool bRet;
            ON_OFF_TYPE eAction = bActive ? ON_OFF_TYPE.ON : ON_OFF_TYPE.OFF;
            lock (this)
            {
                _LastGeoComResult = _GeoCom.AUS_SetUserAtrState(eAction);
            }
            bRet = (_LastGeoComResult == 0) ? true : false;
            // ATRActive records the state the device accepted; a failed set leaves it unchanged.
            if (bRet)
                ATRActive = bActive;
            return bRet;
        }

        /// <summary>
        /// Changes face in normal positioning mode with ATR position mode; the result is only the
        /// device code.
        /// </summary>
        public bool ReverseFace()
        {
            lock (this)
            {
                _LastGeoComResult = _GeoCom.AUT_ChangeFace4(AUT_POSMODE.AUT_NORMAL, AUT_ATRMODE.AUT_POSITION, false);
            }
            return _LastGeoComResult == 0;
        }

        public bool GetCurrentFace(out TMC_FACE face)
        {
            face = default(TMC_FACE);
            lock (this)
            {
                _LastGeoComResult = _GeoCom.TMC_GetFace(ref face);
            }
            return _LastGeoComResult == 0;
        }


        /// <summary>
        /// Creates a scan and adds each region point's theta and phi in degrees, at distance 0. It
        /// derives angular resolution from the linear resolutions at the first point's range, then
        /// sets the range limits, rate and scan mode, and starts. The first point's radius is read,
        /// so the region needs at least one point. Any failed setup call returns false before the
        /// scan starts.
        /// </summary>
        public bool BeginRegionScan(List<NVectorSpheric> region, SCN_SCAN_DEF_TYPE scanType, SCN_MEMORY_TYPE memType, SCN_SCAN_RATE_TYPE freqType,
            double hzResInMeters, double vResInMeters,
            double minDistInMeters, double maxDistInMeters)
        {
            bool bRet = false;
            lock (this)
            {
                _LastGeoComResult = _GeoCom.SCN_CreateScan(scanType, memType);
                if (_LastGeoComResult == 0)
                {
                    foreach (var pt in region)
                    {
                        AddScanPoint(pt.theta, pt.phi, 0.0);
                    }
                    double tx_meters, hz_ang_meters, v_ang_meters;
                    tx_meters = DoubleExtensionMethods.Convert(region[0].r, UnitOfLength.UnitType.Meter, UnitOfLength.UnitType.Inch);
                    hz_ang_meters = DoubleExtensionMethods.Convert(hzResInMeters, UnitOfLength.UnitType.Meter, UnitOfLength.UnitType.Inch);
                    v_ang_meters = DoubleExtensionMethods.Convert(vResInMeters, UnitOfLength.UnitType.Meter, UnitOfLength.UnitType.Inch);

                    // Both lengths go through the same conversion, so only their ratio matters:
                    // 0.01 m resolution at 10 m range gives atan(0.001), about 0.001 rad.
                    double radHzAng = System.Math.Atan(hz_ang_meters / tx_meters);
                    double radVAng = System.Math.Atan(v_ang_meters / tx_meters);

                    _LastGeoComResult = _GeoCom.SCN_SetAngleResolution(radHzAng, radVAng);
                    if (_LastGeoComResult != 0)
                        return false;
                    // Distance limits are sent only for a positive maximum that is not below the
                    // minimum; otherwise the device keeps its own limits, and this call's result
                    // is not checked.
                    if (maxDistInMeters > 0.0 && maxDistInMeters >= minDistInMeters)
                    {
                        _LastGeoComResult = _GeoCom.SCN_SetMinMaxDist(minDistInMeters, maxDistInMeters);
                    }
                    _LastGeoComResult = _GeoCom.SCN_SetScanRate(freqType);
                    if (_LastGeoComResult != 0)
                        return false;
                    _LastGeoComResult = _GeoCom.SCN_SetScanMode(SCN_SCAN_MODE_TYPE.X_INCR_SCANPTS);
                    if (_LastGeoComResult != 0)
                        return false;
                    _LastGeoComResult = _GeoCom.SCN_StartScan();
                    bRet = _LastGeoComResult == 0;
                }
                else if (_LastGeoComResult == 2 && memType == SCN_MEMORY_TYPE.SCN_SDCARD)
                {
                    // Return code 2 while creating a scan on SD card memory is reported to the
                    // client as a likely missing card; other create failures only return false.
                    var hasSDcard = "Could not create scan, SD card installed?";
                    logger.Debug(hasSDcard);
                    ErrorCallback?.Invoke(hasSDcard);
                }
            } // !lock
            return bRet;
        }

        public bool GetScanProgress(out double percentComplete)
        {
            lock (this)
            {
                _LastGeoComResult = _GeoCom.SCN_GetScanProgress(out percentComplete);
            }
            return _LastGeoComResult == 0;
        }

        public bool WaitForScanCompletion(int timeoutMS)
        {
            lock (this)
            {
                _LastGeoComResult = _GeoCom.SCN_WaitForScan(timeoutMS);
            }
            return _LastGeoComResult == 0;
        }

        /// <summary>
        /// Requests the scan result through the client, then asks for the file name as raw text and
        /// parses the reply's last comma-separated field.
        /// </summary>
        public bool GetScanDataFileName(out string deviceFileName)
        {
            bool bRet = false;
            deviceFileName = null;
            lock (this)
            {
                _LastGeoComResult = _GeoCom.SCN_GetScanResult();
                string strRequest = "%R1Q,23817:" + "\r" + "\n";
                _LastGeoComResult = _connection.SendCommand(strRequest);
                if (_LastGeoComResult == 0)
                {
                    string result;
                    _LastGeoComResult = _connection.ReceiveResult(out result);
                    if (_LastGeoComResult == 0)
                    {
                        string[] split = result.Split(',');
                        int count = split.Length - 1;
                        string quotedName = split[count];
                        // The first character and the last two characters of the field are
                        // dropped; for example, an 8-character field keeps its middle 5. Doubled
                        // backslashes are then collapsed to single ones.
                        string shortName = quotedName.Substring(1, quotedName.Length - 3);
                        deviceFileName = shortName.Replace("\\\\", "\\");
                        bRet = true;
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Converts to radians and meters before sending; for example, 180 degrees becomes pi, and
        /// 39.37 inches becomes about 1 m.
        /// </summary>
        public bool AddScanPoint(double thetaInDeg, double phiInDeg, double distInches)
        {
            double thetaInRad = UnitOfAngle.Convert(thetaInDeg, UnitOfAngle.UnitType.Degree, UnitOfAngle.UnitType.Radian);
            double phiInRad = UnitOfAngle.Convert(phiInDeg, UnitOfAngle.UnitType.Degree, UnitOfAngle.UnitType.Radian);
            double distInMeters = DoubleExtensionMethods.Convert(distInches, UnitOfLength.UnitType.Inch, UnitOfLength.UnitType.Meter);
            lock (this)
            {
                _LastGeoComResult = _GeoCom.SCN_AddScanPoint(thetaInRad, phiInRad, distInMeters);
            } // !lock
            return _LastGeoComResult == 0;
        }

        /// <summary>
        /// Aborts any pending download, then sets up the transfer with a block size of 450 or 1800.
        /// Blocks 1 to N are written into a newly created local file, which replaces any existing
        /// one. A false from progressCallback cancels. A failed block is skipped but marks the
        /// result false while the loop continues: with 10 blocks and block 4 failing, 9 are written
        /// and no device files are deleted.
        /// </summary>
        public bool TransferFile(FTR_DEVICETYPE eDeviceType, FTR_FILETYPE eFileType, string deviceFileName, string localFileName, bool bLargeBlockTransfer, Func<uint, uint, bool> progressCallback)
        {
            bool bRet = false;
            lock (this)
            {
                _LastGeoComResult = _GeoCom.FTR_AbortDownload();

                ushort MaxBlockSize = (bLargeBlockTransfer == false) ? FTR_MAX_BLOCKSIZE :
                                                                    FTR_MAX_BLOCKSIZE_LARGE;

                uint TotalBlocksToDownload = (uint)0;
                if (bLargeBlockTransfer == true)
                {
                    _LastGeoComResult = _GeoCom.FTR_SetupDownloadLarge(eDeviceType, eFileType, deviceFileName, MaxBlockSize, ref TotalBlocksToDownload); //to read to files
                    bRet = (_LastGeoComResult == 0);
                }
                else
                {
                    ushort iTotalBlocksToDownload = (ushort)0;
                    _LastGeoComResult = _GeoCom.FTR_SetupDownload(eDeviceType, eFileType, deviceFileName, MaxBlockSize, ref iTotalBlocksToDownload); //to read to files
                    bRet = (_LastGeoComResult == 0);

                    TotalBlocksToDownload = iTotalBlocksToDownload;
                }

                if (bRet)
                {
                    FTR_BLOCK tempBlock = null;
                    FTR_BLOCK_LARGE tempLargeBlock = null;
                    using (var writer = new BinaryWriter(File.Create(localFileName)))
                    {
                        for (uint iBlockNo = (uint)1; iBlockNo <= TotalBlocksToDownload; iBlockNo++)
                        {
                            if (progressCallback != null && !progressCallback(iBlockNo, TotalBlocksToDownload))
                            {
                                bRet = false;
                                break;
                            }
                            if (bLargeBlockTransfer == false)
                            {
                                _LastGeoComResult = _GeoCom.FTR_Download((ushort)iBlockNo, ref tempBlock);
                            }
                            else
                            {
                                _LastGeoComResult = _GeoCom.FTR_DownloadXL(iBlockNo, ref tempLargeBlock);
                            }
                            if (_LastGeoComResult == 0)
                            {
                                if (bLargeBlockTransfer == false)
                                {
                                    writer.Write(tempBlock.FTR_BLOCK_val, 0, (int)tempBlock.FTR_BLOCK_len);
                                }
                                else
                                {
                                    writer.Write(tempLargeBlock.FTR_BLOCK_LARGE_val, 0, (int)tempLargeBlock.FTR_BLOCK_LARGE_len);
                                }
                            }
                            else
                            {
                                bRet = false;
                            }
                        } // !for
                        writer.Close();
                    } // !using

                    // Only after a download in which every block succeeded and that was not
                    // cancelled are device files matching the name followed by a wildcard deleted.
                    string delFile = deviceFileName + "*";
                    ushort NumFilesDeleted;
                    if (bRet)
                        FTRDeleteDeviceFile(eDeviceType, eFileType, delFile, out NumFilesDeleted);
                } // !bRet
            } // !lock
            return bRet;
        }

        /// <summary>
        /// Deletes device files matching the criteria and reports how many were removed; the
        /// modification date argument is always the same fixed value.
        /// </summary>
        public bool FTRDeleteDeviceFile(FTR_DEVICETYPE eDeviceType, FTR_FILETYPE eFileType, string fileCriteria, out ushort unNumOfFilesDeleted)
        {
            FTR_MODDATE ftr_moddate = new FTR_MODDATE(10, 10, 70);
            lock (this)
            {
                _LastGeoComResult = _GeoCom.FTR_Delete(eDeviceType, eFileType, ftr_moddate, fileCriteria, out unNumOfFilesDeleted);
            }
            return (_LastGeoComResult == 0);
        }

        public bool CameraSingleShotAutoFocus()
        {

            lock (this)
            {
                _LastGeoComResult = _GeoCom.CAM_AF_SingleShotAutofocus();
            }
            return _LastGeoComResult == 0;
        }

        /// <summary>
        /// The legacy flag stays true unless the version query succeeds and reports release 5 with
        /// a sublevel below 50. For example, 5.30 uses the size factor 2, while 5.60, or a failed
        /// query, uses the compression value 5000. The frame value is 10 in both cases.
        /// </summary>
        public bool StartVideo(CAM_ID_TYPE cameraID)
        {
            bool LegacyFlag = true;
            short iRelease, iSubLevel, iDevelopment;

            lock (this)
            {
                //Check SW Version Initially
                _LastGeoComResult = _GeoCom.CSV_GetSWVersion2(out iRelease, out iSubLevel, out iDevelopment);
            }
            if (_LastGeoComResult == 0)
            {
                if ((double)iRelease == 5.0 && (double)iSubLevel < 50.0)
                {
                    LegacyFlag = false;
                }
            }

            //According to the manual...
            //Legacy refresh cycle 1.0 second, otherwise 5 seconds
            short iVideoPictFrame = (short)10;
            short iVideoSizeFactor = (short)2;
            short iVideoCompression = (short)5000;
            short iCompressionFactorToUse = LegacyFlag ? iVideoCompression : iVideoSizeFactor;

            lock (this)
            {
                _LastGeoComResult = _GeoCom.CAM_StartRemoteVideo(cameraID, iVideoPictFrame, iCompressionFactorToUse);
            }
            return _LastGeoComResult == 0;
        }

        public bool StopVideo()
        {
            lock (this)
            {
                _LastGeoComResult = _GeoCom.CAM_StopRemoteVideo();
            }
            return _LastGeoComResult == 0;
        }

        /// <summary>
        /// Sets the camera properties, checks readiness, switches power on, names the image and
        /// takes it; each step has to succeed before the next, except the power switch, whose code
        /// is overwritten by the naming call.
        /// </summary>
        public bool TakeCameraPhoto(CAM_ID_TYPE cameraID, CAM_RESOLUTION_TYPE cameraResolution, CAM_COMPRESSION_TYPE cameraCompression, CAM_JPEG_COMPR_QUALITY_TYPE cameraJpegQuality, string photoName)
        {
            bool bRet = false;
            lock (this)
            {
                _LastGeoComResult = _GeoCom.CAM_SetCameraProperties(cameraID, cameraResolution, cameraCompression, cameraJpegQuality);
                if (_LastGeoComResult == 0)
                {
                    _LastGeoComResult = _GeoCom.CAM_IsCameraReady(cameraID);
                    if (_LastGeoComResult == 0)
                    {
                        _LastGeoComResult = _GeoCom.CAM_SetCameraPowerSwitch(cameraID, ON_OFF_TYPE.ON);
                        int eImageStorage = 1; // device
                        _LastGeoComResult = _GeoCom.CAM_SetActualImageName(cameraID, photoName, eImageStorage);
                        if (_LastGeoComResult == 0)
                        {
                            _LastGeoComResult = _GeoCom.CAM_TakeImage(cameraID);
                            bRet = (_LastGeoComResult == 0);
                        }
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Passes the requested stop mode to COM_SwitchOffTPS unchanged.
        /// </summary>
        public bool InstrumentPower(COM_TPS_STOP_MODE state)
        {
            lock (this)
            {
                _LastGeoComResult = _GeoCom.COM_SwitchOffTPS(state);
            }
            return _LastGeoComResult == 0;
        }

        /// <summary>
        /// Each part truncates toward zero: 10.25 gives 10, 15, 0, and -12.5 gives -12, -30, 0, so
        /// every part carries the sign.
        /// </summary>
        public static void DecimalToSexagesimal(double decimal_in, out int degrees, out int minutes, out int seconds)
        {
            degrees = (int)decimal_in; //Degrees simply truncates the decimal number
            double tempMinutes = (decimal_in - degrees) * 60.0;
            minutes = (int)tempMinutes;
            double tempSeconds = ((tempMinutes - minutes) * 60.0);
            seconds = (int)tempSeconds;
        }

        /// <summary>
        /// Inverse of the conversion above without rounding: 10, 15, 0 gives 10.25, and 0, 0, 36
        /// gives 0.01.
        /// </summary>
        public static void SexagesimalToDecimal(int degrees, int minutes, int seconds, out double dec)
        {
            dec = degrees + (minutes / 60.0) + (seconds / 3600.0);
        }
    }
}
