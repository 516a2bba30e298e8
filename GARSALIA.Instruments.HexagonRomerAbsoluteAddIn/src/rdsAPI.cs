/*
 * Turns the callbacks of the RDS arm library, inherited from cRDS_API, into calls on the owning
 * HexagonRomerAbsoluteAddIn parent. OnArmReceived tracks connection, battery and temperature. The
 * first connected or found message sets the degrees of freedom and model name and raises the
 * connection event, and Disconnect clears that state so the next connection is set up again.
 * OnPositionReceived decodes the event bit mask of each position packet into scan start and stop,
 * encoder-limit status, button clicks, single probe points and held-button point streams, and
 * forwards a thinned stream of live positions. OnScannerReceived and OnTileReceived pass scan
 * lines and area tiles on, using syncedScanData and the scan-line stopwatch that position handling
 * also sets.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using Romer.RDS_API;
using GARSALIA;
using GARSALIA.Instruments;
using System.Xml.Serialization;
using GARSALIA.Logging;
using GARSALIA.Core;

namespace GARSALIA.Instruments.HexagonRomerAbsoluteAddIn
{
    /// <summary>
    /// Holds an X, Y, Z position and three button state bytes, exposed through the public
    /// ArmMainValidInfo field.
    /// </summary>
    public struct sRDSArmMainInfo
    {
        public double Xpos;
        public double Ypos;
        public double Zpos;
        public byte Button1;
        public byte Button2;
        public byte Button3;
    }


    /// <summary>
    /// Overrides the server, arm, probe, position, scanner and tile callbacks of the RDS API class.
    /// The fields marked static are shared by every instance, not kept per arm.
    /// </summary>
    internal class rdsAPI : cRDS_API, IDisposable
    {
        /// <summary>
        /// Receives the forwarded events. Of the forwarding methods, only OnProbeMeas and
        /// OnProbeUpdate check it for null, so it must be set before the arm starts sending.
        /// </summary>
        public HexagonRomerAbsoluteAddIn parent = null;
        /// <summary>
        /// Threshold in milliseconds on scanLineUpdateSW. A thinned position update that finds no
        /// preview scan line forwarded for longer than this sets forceProbeUpdateWhileScanning.
        /// </summary>
        private static int msElapsedToForceScannerUpdate = 100;
        /// <summary>
        /// Milliseconds the measure button must stay down before held-button point streaming begins
        /// at the end of OnPositionReceived.
        /// </summary>
        private static int pointScanBeginButtonHoldTime = 250;
        /// <summary>
        /// Only every nth unsynced position is forwarded. With 5, packets 5, 10, 15 and so on are
        /// sent, and the other four in each five are dropped.
        /// </summary>
        private int nthUpdate = 5;
        /// <summary>
        /// Same thinning for unsynced scan lines in OnScannerReceived. With 1, every line passes.
        /// </summary>
        private int scanLineNthUpdate = 1;
        /// <summary>
        /// Static, so it is shared across instances. It is set on a measure-button down with a
        /// non-trigger probe and cleared on that button's up, and it gates the held-button check.
        /// </summary>
        private static bool measButtonDown = false;
        /// <summary>
        /// Static stopwatch that times the gap since the last forwarded preview scan line.
        /// Stopwatch.Stop keeps the elapsed time, so a later Start resumes the count, while Restart
        /// sets it back to zero.
        /// </summary>
        private static Stopwatch scanLineUpdateSW = new Stopwatch();
        /// <summary>
        /// Times how long the measure button has been held. It is restarted on button down and
        /// stopped on button up.
        /// </summary>
        private Stopwatch measButtonDownSW = new Stopwatch();
        /// <summary>
        /// Mirrors the EVENT_ENCODERS_LIMIT bit of the latest packet. While it is true, no probe
        /// points are taken and unsynced scan lines are dropped.
        /// </summary>
        public bool encoderOverLimit = false;
        /// <summary>
        /// Set by the first connected or found arm message. Position packets are ignored until
        /// then.
        /// </summary>
        public bool connectedToArm = false;
        public string armModelID;
        /// <summary>
        /// Counters for the two nth-update thinnings. Each is reset to zero when it reaches its
        /// limit.
        /// </summary>
        int updateInterval = 0;
        int scanLineUpdateInterval = 0;
        /// <summary>
        /// True when the current packet carries ScanTriggered with a reliable position. Then scan
        /// lines count as measurements and every position is forwarded.
        /// </summary>
        bool syncedScanData = false;
        /// <summary>
        /// Marks that connection setup in OnArmReceived has run. Disconnect clears it.
        /// </summary>
        bool firstMessageReceieved = false;
        /// <summary>
        /// Makes the first packet post an encoder HUD status whether or not the limit bit is set.
        /// </summary>
        bool firstPositionReceived = false;
        public bool rdsConfiguredForTracker = false;
        /// <summary>
        /// Last raw ExternalTemperature from the arm, before the 0.5 scaling and unit conversion.
        /// </summary>
        double lastTemperature = -1;
        bool thisArmHasATemperatureSensor = true;
        /// <summary>
        /// The initial value 247 is tested by SendInitialBatteryStatusAfterConnection to skip
        /// forwarding a level no arm message has stored.
        /// </summary>
        byte lastBatteryLevel = 247;
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("rdsAPI");
        /// <summary>
        /// Static flag raised while a packet is processed. An overlap is only logged, and the new
        /// packet is still handled.
        /// </summary>
        static bool processingPosition = false;

        /// <summary>
        /// Probe data cached by OnProbeReceived. Position handling uses probeType to treat trigger
        /// and tracker probes differently.
        /// </summary>
        Romer.RDS_API.cRDS_API.eProbeType probeType;
        string probeName;
        double probeDia;
        /// <summary>
        /// Set when a thinned update finds the scan-line stopwatch past
        /// msElapsedToForceScannerUpdate. It is cleared on scan start, on each synced update and on
        /// each forwarded preview line.
        /// </summary>
        public bool forceProbeUpdateWhileScanning = false;

        public sRDSArmMainInfo ArmMainValidInfo;

        /// <summary>
        /// DisplayStats is inherited from cRDS_API. The new button stopwatch reads zero until the
        /// first measure-button down restarts it.
        /// </summary>
        public rdsAPI(HexagonRomerAbsoluteAddIn _parent)
        {
            measButtonDownSW.Stop();
            parent = _parent;
            DisplayStats = true;
        }

        /// <summary>
        /// Stops the RDS session and leaves the server, then clears firstMessageReceieved so the
        /// next connected message repeats the full connection setup.
        /// </summary>
        public void Disconnect()
        {
            int stopResult = Stop();
            RemoveFromServer();
            firstMessageReceieved = false;

            logger.Info(String.Format("rds stop returned {0}. Removed from server.", stopResult));
        }

        public void SendInstrumentName(string name)
        {
            parent.SendInstrumentName(name);
        }

        public void SendMeasurementStatusMsg(string msg)
        {
            parent.SendMeasurementStatusMsg(msg);
        }

        public void SendHUDStatusMsg(GARSALIA.Instruments.hudStatusType hudStatus, string genStat)
        {
            parent.SendHUDStatusMsgwGenStatStrg(hudStatus, genStat);
        }

        public void SendHUDStatusMsgwGenStatStrg(GARSALIA.Instruments.hudStatusType hudStatus, string genStat)
        {
            parent.SendHUDStatusMsgwGenStatStrg(hudStatus, genStat);
        }

        /// <summary>
        /// Returns an empty string rather than null before any probe message has set the name.
        /// </summary>
        public string GetProbeName()
        {
            if (probeName is string)
                return probeName;
            else return "";
        }

        /// <summary>
        /// Ball diameter from the last probe message, or 0 before any has arrived.
        /// </summary>
        public double GetProbeDiameter()
        {
            return probeDia;
        }

        public Romer.RDS_API.cRDS_API.eProbeType GetProbeType()
        {
            return probeType;
        }

        public void RDS_PlaySound(uint Frequency, uint Duration, uint Volume, Romer.RDS_API.cRDS_API.eRDSPlaySoundPriority Priority = Romer.RDS_API.cRDS_API.eRDSPlaySoundPriority.eRDSPS_NORMAL)
        {
            this.PlaySound(Frequency, Duration, Volume, Priority);
        }

        void RDS_PlayMelody(Romer.RDS_API.cRDS_API.eRDSSounds rdsMelody)
        {
            this.PlayMelody(rdsMelody);
        }
        /// <summary>
        /// Opens the RDS settings panel with every section shown.
        /// </summary>
        public void ShowSettings()
        {
            this.DisplaySettings(Romer.RDS_API.cRDS_API.eRDSControlPanelSection.eRDSCPS_ALL);
        }



        /// <summary>
        /// Starts probe alignment with the KUGEL calibration method.
        /// </summary>
        public void RunAlignment()
        {
            this.RunProbeAlignment(Romer.RDS_API.cRDS_API.eRDSCalibMethod.eRDSCM_KUGEL);
        }

        /// <summary>
        /// longPress is true only for points from the held-button stream. Exceptions from the
        /// parent are logged at debug level and swallowed, so position handling carries on with the
        /// same packet.
        /// </summary>
        public void OnProbeMeas(cRDS_API.sRDSPosition pos, bool longPress)
        {
            try
            {
                if (parent != null)
                {
                    parent.OnProbeMeas(pos, longPress);
                }
            }
            catch (Exception e)
            {
                logger.Debug("******BINGO!*********** Intermitent ERROR in OnProbeMeas", e);
            }
        }

        public void OnProbeUpdate(cRDS_API.sRDSPosition pos)
        {
            if (parent != null)
                parent.OnProbeUpdate(pos);
        }

        /// <summary>
        /// The null checks only log and do not return. A null parent or measure button still
        /// throws, OnPositionReceived catches the exception, and the rest of that packet is
        /// dropped.
        /// </summary>
        public int GetMeasureButtonNumber()
        {
            if (parent == null)
            {
                logger.Debug("******Fifth Section*********** Parent is null in rdsAPI object!  That's been the null problem");
            }
            else if (parent.GetMeasureButton() == null)
            {
                logger.Debug("******Fifth Section*********** parent.GetMeasureButton() is null!  That's been the null problem");
            }
            return parent.GetMeasureButton().buttonNum;
        }

        /// <summary>
        /// hitType is the int value of a ProgrammableButton.eButtonHitType. The calls shown here
        /// pass shortClick only.
        /// </summary>
        public void OnButtonEvent(int buttonNum, int hitType)
        {
            ProgrammableButton pb = new ProgrammableButton(buttonNum, hitType);
            parent.OnButtonEvent(pb);
        }

        /// <summary>
        /// Takes a radius. OnProbeReceived passes half the ball diameter.
        /// </summary>
        public void SendProbeChange(double radiusMM, string name, Romer.RDS_API.cRDS_API.eProbeType type)
        {
            parent.OnProbeTipChanged(radiusMM, name, type);
        }

        public bool IsProbeMeasureCommandActive()
        {
            return parent.probeMeasureCommandActive;
        }

        public void OnScanData(Romer.RDS_API.cRDS_API.sRDSScannerHeader scannerHeader, Romer.RDS_API.cRDS_API.sRDSScannerPoint[] scannerPoint, bool isMeasurement)
        {
            parent.OnScannerData(scannerHeader, scannerPoint, isMeasurement);
        }

        public void OnWeatherConditionsUpdate(string sourceOrStatus, WeatherStationValue temperature)
        {
            parent.OnWeatherConditionsUpdate(sourceOrStatus, temperature);
        }

        public override void OnServerUp()
        {
            logger.Debug("SERVER UP!");
        }

        public override void OnServerDown()
        {
            logger.Debug("SERVER DOWN!");
        }

        public bool ThisArmHasATemperatureSensor()
        {
            return thisArmHasATemperatureSensor;
        }
        /// <summary>
        /// Re-sends the stored temperature using the same three ranges as the live path in
        /// OnArmReceived, so the parent can get a reading without waiting for the value to change.
        /// </summary>
        public void SendInitialTemperatureInfoAfterConnection()
        {
            WeatherStationValue TemperatureValue = new WeatherStationValue(); ;

            // A raw 255 is reported as no sensor, with a null value.
            if (lastTemperature == 255)
            {
                OnWeatherConditionsUpdate("No Sensor (This is Normal)", null);
            }
            else if (lastTemperature == 0 || lastTemperature > 170)
            {
                TemperatureValue.Value = -42;
                TemperatureValue.SetInvalid();
                OnWeatherConditionsUpdate("Value Outside Limit", TemperatureValue);
            }
            else if (lastTemperature != 0 && lastTemperature <= 170)
            {
                // The raw value times 0.5 is taken as Celsius. For example, raw 50 gives 25 °C,
                // which is sent as 77 °F.
                double calcVal = UnitOfTemperature.Convert(lastTemperature * 0.5, UnitOfTemperature.UnitType.Celsius, UnitOfTemperature.UnitType.Fahrenheit);

                TemperatureValue.Value = calcVal;
                OnWeatherConditionsUpdate("Arm Sensor", TemperatureValue);
            }
        }

        /// <summary>
        /// Forwards the stored level only once an arm message has replaced the initial 247.
        /// </summary>
        public void SendInitialBatteryStatusAfterConnection()
        {
            if (lastBatteryLevel != 247)
            {
                parent.SetPowerSourceInfo(lastBatteryLevel);
            }
        }

        /// <summary>
        /// Exceptions anywhere in the handling are logged as warnings, so a bad message never
        /// escapes into the RDS library.
        /// </summary>
        public override void OnArmReceived(Romer.RDS_API.cRDS_API.sRDSArm arm)
        {
            try
            {
                // Until a connected or found message sets the flag, every message refreshes the
                // tracker flag and the stored temperature. The tracker flag is only ever set here,
                // never cleared.
                if (!firstMessageReceieved)
                {
                    if (arm.ArmType == Romer.RDS_API.cRDS_API.eRDSArmType.ePhoenixWrist)
                    {
                        rdsConfiguredForTracker = true;
                    }
                    lastTemperature = arm.ExternalTemperature;
                }

                if (arm.ArmStatus == Romer.RDS_API.cRDS_API.eArmStatus.eArmStatus_Connected || arm.ArmStatus == Romer.RDS_API.cRDS_API.eArmStatus.eArmStatus_Found)
                {
                    if (!firstMessageReceieved)
                    {
                        // The flag is set first so this setup runs once. ConnectionEventReceived
                        // is called last, after the DOF count, model name and battery level are in
                        // place.
                        firstMessageReceieved = true;
                        parent.SetDOF((int)arm.NbAxis);
                        connectedToArm = true;
                        String status = ByteArrayToString(arm.ArmStatusText);
                        string msg = "Arm CONNECTED: " + status;
                        SetArmModelID(arm.NCAArmType, arm.Tube1Length, arm.Tube2Length);
                        SendInstrumentName(armModelID);
                        lastBatteryLevel = arm.BatteryLevel;
                        logger.Debug("RDS calling ConnectionEvent Received. Arm Status 0: " + msg);
                        HexagonRomerAbsoluteAddIn.ConnectionEventReceived(this);
                    }
                    else
                    {
                        String status = ByteArrayToString(arm.ArmStatusText);
                        logger.Debug("Arm Status 1: " + status);
                        logger.Debug("Battery level = " + arm.BatteryLevel.ToString());

                        if (arm.BatteryLevel != lastBatteryLevel)
                        {
                            parent.SetPowerSourceInfo(arm.BatteryLevel);  //We receive this much too frequently to overwhelm logging - fewer updates with If statement
                        }
                        lastBatteryLevel = arm.BatteryLevel;



                        if (lastTemperature != arm.ExternalTemperature)  //We receive this much too frequently to overwhelm logging - fewer updates with If statement
                        {
                            lastTemperature = arm.ExternalTemperature;
                            WeatherStationValue TemperatureValue = new WeatherStationValue();
                            // Same ranges as SendInitialTemperatureInfoAfterConnection. This
                            // branch runs only when the raw value differs from the stored one, so
                            // the stored value is updated first.
                            if (arm.ExternalTemperature == 255)
                            {
                                OnWeatherConditionsUpdate("No Sensor (This is Normal)", null);
                            }
                            else if ((arm.ExternalTemperature == 0) || (arm.ExternalTemperature > 170))
                            {
                                TemperatureValue.Value = (double)-42;
                                TemperatureValue.SetInvalid();
                                OnWeatherConditionsUpdate("Value Over Limit", TemperatureValue);
                            }
                            else if (arm.ExternalTemperature != 0 && arm.ExternalTemperature <= 170) //170 is the end of the valid range
                            {
                                // For example, raw 40 gives 20 °C, which is sent as 68 °F.
                                double calcVal = UnitOfTemperature.Convert(arm.ExternalTemperature * 0.5, UnitOfTemperature.UnitType.Celsius, UnitOfTemperature.UnitType.Fahrenheit);
                                TemperatureValue.Value = calcVal;
                                OnWeatherConditionsUpdate("Arm Sensor", TemperatureValue);
                            }
                        }
                    }
                }
                else if (connectedToArm && arm.ArmStatus == Romer.RDS_API.cRDS_API.eArmStatus.eArmStatus_Powered)
                {
                    // A Powered status after a connection is reported to the HUD as an error, with
                    // the arm's status text.
                    String status = ByteArrayToString(arm.ArmStatusText);
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error, "Arm DISCONNECTED! " + status);
                }
                else
                {
                    // Any other status only tracks the battery level and logs.
                    logger.Debug("Battery level = " + arm.BatteryLevel.ToString());

                    if (arm.BatteryLevel != lastBatteryLevel)
                    {
                        parent.SetPowerSourceInfo(arm.BatteryLevel);
                    }
                    lastBatteryLevel = arm.BatteryLevel;
                    logger.Debug("External Temperature = " + arm.ExternalTemperature.ToString() + " C");
                    String status = ByteArrayToString(arm.ArmStatusText);
                    logger.Debug("Arm Status 2: " + status);
                }


            }
            catch(Exception e)
            {
                logger.Warn(String.Format("Caught exception in RDS OnArmReceived: {0}", e));
            }
            
        }

        /// <summary>
        /// Keeps the enum name after its first underscore, so a name like "eArm_Model" yields
        /// "Model". Without an underscore, IndexOf returns -1 and the whole name is kept. The tube
        /// lengths are only logged.
        /// </summary>
        void SetArmModelID(eArmType armType, UInt32 tube1Length, UInt32 tube2Length)
        {
            string strArmType = armType.ToString();
            armModelID = strArmType.Substring(strArmType.IndexOf('_') + 1);
            logger.Debug("arm type = " + armModelID + ", tube 1 l =" + tube1Length.ToString() + ", tube 2 l = " + tube2Length.ToString());
        }

        /// <summary>
        /// Caches the probe data and sends half the ball diameter as the radius. For example, a 6
        /// mm ball gives 3 mm.
        /// </summary>
        public override void OnProbeReceived(Romer.RDS_API.cRDS_API.sRDSProbe probe)
        {
            try
            {
                probeType = probe.ProbeType;
                probeName = ByteArrayToString(probe.Name);
                probeDia = probe.BallDiameter;

                SendProbeChange(probe.BallDiameter / 2, probeName, probe.ProbeType);
                string msg = "PROBE! type= " + probe.ProbeType.ToString() + " dia=" + probe.BallDiameter.ToString() + " name=" + probeName;
                logger.Debug(msg);
            }
            catch (Exception e)
            {
                logger.Warn(String.Format("Caught exception in RDS OnProbeReceived: {0}", e));
            }

        }

        public void OnScannerSwitchedOn()
        {
            // Start resumes rather than resets, so the time from before switching off counts
            // toward the forced-update threshold.
            scanLineUpdateSW.Start();
        }

        public void OnScannerSwitchedOff()
        {
            scanLineUpdateSW.Stop();
        }

        /// <summary>
        /// Each event bit is tested on its own, so one packet can run several branches below, in
        /// the order written. Scan and encoder state is updated before the measure and button logic
        /// reads it.
        /// </summary>
        public override void OnPositionReceived(bool bReliablePos, Romer.RDS_API.cRDS_API.sRDSPosition pos)
        {
            try
            {
                if (!connectedToArm)
                    return;

                if (processingPosition)
                        logger.Warn("received position from arm, but still processing the last one");
                processingPosition = true;

                // The scan-line stopwatch is stopped while the scanner streams, so forced probe
                // updates are suppressed. It is started again on ScanFinished.
                if ((pos.EventType & (uint)Romer.RDS_API.cRDS_API.eRDSEventType.ScanStarting) != 0)
                {
                    // The stopwatch is stopped without a reset. Tracker probes do not notify the
                    // parent of scan start or stop.
                    scanLineUpdateSW.Stop();
                    forceProbeUpdateWhileScanning = false;
                    if (probeType != eProbeType.eRDSPT_RD_TRACKER)
                        parent.SendScanStarted();
                    syncedScanData = bReliablePos;
                    logger.Info("EVENT_SCANNING_START");
                }

                if ((pos.EventType & (uint)Romer.RDS_API.cRDS_API.eRDSEventType.ScanFinished) != 0)
                {
                    if (probeType != eProbeType.eRDSPT_RD_TRACKER)
                        parent.SendScanStopped();
                    syncedScanData = false;
                    // Resumes the gap count from where scan start froze it.
                    scanLineUpdateSW.Start();
                    logger.Info("EVENT_SCANNING_STOP");
                }

                if ((pos.EventType & (uint)Romer.RDS_API.cRDS_API.eRDSEventType.EVENT_ENCODERS_LIMIT) != 0)
                {
                    // The HUD warning is sent only on entering the limit or on the first packet.
                    // For example, three packets in a row with the bit set give one warning.
                    syncedScanData = false;
                    if (!encoderOverLimit || !firstPositionReceived)
                    {
                        firstPositionReceived = true;
                        SendHUDStatusMsg(hudStatusType.warning, "Encoder Over Limit");
                        logger.Debug("ENCODER OVER LIMIT");
                    }
                    encoderOverLimit = true;
                }
                else
                {
                    // Mirrors the warning: "ready" is posted only on leaving the limit or on the
                    // first packet.
                    if (encoderOverLimit || !firstPositionReceived)
                    {
                        firstPositionReceived = true;
                        SendHUDStatusMsg(hudStatusType.ready, "");
                        logger.Debug("Encoders OK");
                    }
                    encoderOverLimit = false;
                }

                // This step runs after the encoder-limit branch. It overwrites syncedScanData on
                // every packet, so the scan-start value only survives if the same packet also
                // carries ScanTriggered.
                if ((pos.EventType & (uint)Romer.RDS_API.cRDS_API.eRDSEventType.ScanTriggered) != 0)
                {
                    syncedScanData = bReliablePos;
                }
                else
                {
                    syncedScanData = false;
                }

                // Fetched once per packet. Arm event bits 1, 2 and 3 stand for button numbers 2, 1
                // and 3, and this number selects which of them measures.
                int measButtonNum = GetMeasureButtonNumber();
                // A pending measure command is used up by the next packet. The flag is cleared
                // even when the point is skipped for an encoder limit, a running scanner or a
                // trigger probe.
                if (IsProbeMeasureCommandActive())
                {
                    if (!encoderOverLimit && !parent.scannerOn && probeType != cRDS_API.eProbeType.eRDSPT_TRIGGER)
                    {
                        parent.SendProbingStarted();
                        OnProbeMeas(pos, false);
                        parent.SendProbingStopped();
                    }
                    parent.probeMeasureCommandActive = false;
                }
                // Trigger probes take points on EVENT_TRIGGER instead of on the measure button.
                if (probeType == Romer.RDS_API.cRDS_API.eProbeType.eRDSPT_TRIGGER)
                {
                    if ((pos.EventType & (uint)Romer.RDS_API.cRDS_API.eRDSEventType.EVENT_TRIGGER) != 0)
                    {
                        if (!encoderOverLimit && !parent.scannerOn)
                        {
                            parent.SendProbingStarted();
                            OnProbeMeas(pos, false);
                            parent.SendProbingStopped();
                        }
                    }
                }
                // Push events become short clicks for the non-measure buttons while the scanner is
                // off. The measure button's push is left to its down and up handling.
                if ((pos.EventType & (uint)Romer.RDS_API.cRDS_API.eRDSEventType.EVENT_BUTTON1_PUSH) != 0)
                {
                    if (!parent.scannerOn && measButtonNum != 2)
                        OnButtonEvent(2, (int)ProgrammableButton.eButtonHitType.shortClick);
                }
                if ((pos.EventType & (uint)Romer.RDS_API.cRDS_API.eRDSEventType.EVENT_BUTTON2_PUSH) != 0)
                {
                    if (!parent.scannerOn && measButtonNum != 1)
                        OnButtonEvent(1, (int)ProgrammableButton.eButtonHitType.shortClick);
                }
                if ((pos.EventType & (uint)Romer.RDS_API.cRDS_API.eRDSEventType.EVENT_BUTTON3_PUSH) != 0)
                {
                    if (!parent.scannerOn && measButtonNum != 3)
                        OnButtonEvent(3, (int)ProgrammableButton.eButtonHitType.shortClick);
                }
                // On the measure button with a non-trigger probe, a reliable in-limit position
                // gives one point at once, and the hold timer restarts. Down on another button is
                // reported as a short click.
                if ((pos.EventType & (uint)Romer.RDS_API.cRDS_API.eRDSEventType.EVENT_BUTTON1_DOWN) != 0)
                {
                    if (measButtonNum == 2)
                    {
                        if (probeType == Romer.RDS_API.cRDS_API.eProbeType.eRDSPT_TRIGGER)
                        {
                            SendHUDStatusMsg(hudStatusType.information, "Trigger Probe Attached");
                        }
                        else
                        {
                            if (!parent.scannerOn)
                            {
                                parent.SendProbingStarted();
                            }
                            measButtonDown = true;
                            if (!encoderOverLimit && !parent.scannerOn && bReliablePos)
                            {
                                OnProbeMeas(pos, false);
                            }
                            measButtonDownSW.Restart();
                        }
                    }
                    else
                        OnButtonEvent(2, (int)ProgrammableButton.eButtonHitType.shortClick);
                }

                // Same handling as the button-1 bit, for button number 1.
                if ((pos.EventType & (uint)Romer.RDS_API.cRDS_API.eRDSEventType.EVENT_BUTTON2_DOWN) != 0)
                {
                    logger.Trace("button 1 pressed");
                    if (measButtonNum == 1)
                    {
                        if (probeType == Romer.RDS_API.cRDS_API.eProbeType.eRDSPT_TRIGGER)
                        {
                            SendHUDStatusMsg(hudStatusType.information, "Trigger Probe Attached");
                        }
                        else
                        {
                            if (!parent.scannerOn)
                            {
                                parent.SendProbingStarted();
                            }
                            measButtonDown = true;
                            if (!encoderOverLimit && !parent.scannerOn && bReliablePos)
                                OnProbeMeas(pos, false);
                            measButtonDownSW.Restart();
                        }
                    }
                    else
                        OnButtonEvent(1, (int)ProgrammableButton.eButtonHitType.shortClick);
                }
                // Same handling, for button number 3.
                if ((pos.EventType & (uint)Romer.RDS_API.cRDS_API.eRDSEventType.EVENT_BUTTON3_DOWN) != 0)
                {
                    logger.Trace("button 3 pressed");
                    if (measButtonNum == 3)
                    {
                        if (probeType == Romer.RDS_API.cRDS_API.eProbeType.eRDSPT_TRIGGER)
                        {
                            SendHUDStatusMsg(hudStatusType.information, "Trigger Probe Attached");
                        }
                        else
                        {
                            if (!parent.scannerOn)
                            {
                                parent.SendProbingStarted();
                            }
                            measButtonDown = true;
                            if (!encoderOverLimit && !parent.scannerOn && bReliablePos)
                                OnProbeMeas(pos, false);
                            measButtonDownSW.Restart();
                        }
                    }
                    else
                        OnButtonEvent(3, (int)ProgrammableButton.eButtonHitType.shortClick);
                }



                // Only the measure button's up does anything. It ends the hold, stops point
                // streaming and freezes the hold timer.
                if (((pos.EventType & (uint)Romer.RDS_API.cRDS_API.eRDSEventType.EVENT_BUTTON1_UP) != 0))
                {
                    if (measButtonNum == 2)
                    {
                        if (!parent.scannerOn)
                        {
                            parent.SendProbingStopped();
                        }
                        measButtonDown = false;
                        parent.SendOnPointScanStopped();
                        measButtonDownSW.Stop();
                    }
                }

                if (((pos.EventType & (uint)Romer.RDS_API.cRDS_API.eRDSEventType.EVENT_BUTTON2_UP) != 0))
                {
                    logger.Trace("button 1 released");
                    if (measButtonNum == 1)
                    {
                        if (!parent.scannerOn)
                        {
                            parent.SendProbingStopped();
                        }
                        measButtonDown = false;
                        parent.SendOnPointScanStopped();
                        measButtonDownSW.Stop();
                    }
                }
                if (((pos.EventType & (uint)Romer.RDS_API.cRDS_API.eRDSEventType.EVENT_BUTTON3_UP) != 0))
                {
                    logger.Trace("button 3 released");
                    if (measButtonNum == 3)
                    {
                        if (!parent.scannerOn)
                        {
                            parent.SendProbingStopped();
                        }
                        measButtonDown = false;
                        parent.SendOnPointScanStopped();
                        measButtonDownSW.Stop();
                    }
                }

                // During a synced scan every packet is forwarded. Otherwise updates are thinned,
                // and none are sent while ButtonsStates[1] equals 1 with the scanner off.
                if (parent.scannerOn && syncedScanData)
                {
                    forceProbeUpdateWhileScanning = false;
                    OnProbeUpdate(pos);
                }
                else if (pos.ButtonsStates[1] != 1 || parent.scannerOn)
                {
                    // With nthUpdate 5, the counter runs 1 to 5, and on reaching 5 it resets and
                    // this packet is forwarded.
                    updateInterval++;
                    if (updateInterval == nthUpdate)
                    {
                        updateInterval = 0;
                        if (scanLineUpdateSW.ElapsedMilliseconds > msElapsedToForceScannerUpdate)
                            forceProbeUpdateWhileScanning = true;

                        OnProbeUpdate(pos);
                    }
                }

                // Stopwatch.Stop keeps the elapsed time, so once 250 ms has passed this stays true
                // on every later packet until button up clears measButtonDown. For example, with
                // down at 0 ms, packets at 260 and 270 ms each add a long-press point.
                if (measButtonDown && !parent.scannerOn && measButtonDownSW.ElapsedMilliseconds >= pointScanBeginButtonHoldTime)
                {
                    if (!encoderOverLimit && bReliablePos)
                        OnProbeMeas(pos, true);
                    measButtonDownSW.Stop();
                }

                // Cleared on both the normal and the exception path, so a failed packet does not
                // cause a warning for every later one.
                processingPosition = false;
            }
            catch (Exception e)
            {
                processingPosition = false;
                logger.Warn(String.Format("Caught exception in RDS OnPositionReceived: {0}", e));
            }
        }

        /// <summary>
        /// Null line arrays are ignored. Synced lines go on as measurements. Other lines are
        /// previews: they are dropped while over the encoder limit, thinned, and each forwarded one
        /// restarts the gap stopwatch and clears the forced-update flag.
        /// </summary>
        public override void OnScannerReceived(Romer.RDS_API.cRDS_API.sRDSScannerHeader scannerHeader, Romer.RDS_API.cRDS_API.sRDSScannerPoint[] scannerPoints)
        {
            try
            {
                if (scannerPoints != null)
                {
                    if (syncedScanData)
                    {
                        parent.OnScannerData(scannerHeader, scannerPoints, true);
                    }
                    else if (!encoderOverLimit)
                    {
                        scanLineUpdateInterval++;
                        if (scanLineUpdateInterval == scanLineNthUpdate)
                        {
                            scanLineUpdateInterval = 0;

                            forceProbeUpdateWhileScanning = false;
                            scanLineUpdateSW.Restart();
                            parent.OnScannerData(scannerHeader, scannerPoints, false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Warn(String.Format("Caught exception in RDS OnScannerReceived: {0}", e));
            }
        }

        /// <summary>
        /// Each non-empty tile is wrapped in scan start and stop calls and always passed as
        /// measurement data.
        /// </summary>
        public override void OnTileReceived(Romer.RDS_API.cRDS_API.sRDSTileHeader tileHeader, Romer.RDS_API.cRDS_API.sRDSTilePoint[] tilePoints)
        {
            try
            {
                if (tilePoints != null && tilePoints.Length != 0)
                {
                    parent.SendScanStarted();
                    parent.OnAreaScannerData(tileHeader, tilePoints, true);
                    parent.SendScanStopped();
                }
                else
                {
                    logger.Debug("NULL or empty tile data received!!");
                }
            }
            catch (Exception e)
            {
                logger.Warn(String.Format("Caught exception in RDS OnTileReceived: {0}", e));
            }
        }

        /// <summary>
        /// Waits without blocking a thread, using Task.Delay.
        /// </summary>
        public async Task WaitAsynchronously(int ms)
        {
            await Task.Delay(ms);
        }

        /// <summary>
        /// Blocks the calling thread until the timer's Elapsed event, raised on a thread-pool
        /// thread, signals the wait handle. The timer is then disposed so it does not keep firing.
        /// </summary>
        private void InsertDelay(int ms)
        {
            var waiter = new System.Threading.AutoResetEvent(false);
            var timer = new System.Timers.Timer(ms);
            timer.Elapsed += (sender, args) => waiter.Set();
            timer.Start();
            waiter.WaitOne();
            timer.Dispose();
        }


        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// Only records that disposal happened. The RDS session is ended by Disconnect, not here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }


        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

    }
}
