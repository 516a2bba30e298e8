/*
 * Subclasses the cRDS_API client to track arm connection state and forward probe positions and
 * scanner lines to an AlrinorRDSScanning parent. The first arm message with a known type decides
 * rdsConfiguredForTracker, the first found or connected message calls ConnectedToPhoenix, and a
 * connected arm dropping to powered calls OnDisconnectSignal. Position events carry scan start,
 * finish and trigger bits that set syncedScanData, which then decides whether the following
 * scanner lines go out as measurement data. A shared stopwatch, run by scanner switch-on and scan
 * finish and restarted by unsynced scanner lines, raises forceProbeUpdateWhileScanning after 200
 * ms without a line. Locking twice in a row on the same non-probe target asks the parent to
 * disconnect.
 */
using System;
using System.Text;
using System.Threading;

using Romer.RDS_API;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.AlrinorTrackerAddIn
{
  /// <summary>
  /// Bridges the arm/scanner server callbacks to the host through AlrinorRDSScanning; every handler
  /// returns early while parent.disconnecting is set, so parent must be assigned before callbacks
  /// arrive.
  /// </summary>
  class rdsAPIforLMF : cRDS_API
  {
    #region Private Members
    /// <summary>
    /// At 1 every unsynced position is forwarded; a value of 3 would let updateInterval reach it on
    /// every third event before it resets to 0.
    /// </summary>
    private int nthUpdate = 1;
    /// <summary>
    /// Milliseconds on scanLineUpdateSW after which a forwarded unsynced position sets
    /// forceProbeUpdateWhileScanning.
    /// </summary>
    private static int msElapsedToForceScannerUpdate = 200;
    /// <summary>
    /// -1 never equals a byte reading, so the first temperature seen always counts as a change.
    /// </summary>
    private double lastTemperature = -1;
    private readonly static ILogIt logger = LogItFactory.Instance.GetLogger("rdsAPIforLMF");

    private int updateInterval;
    /// <summary>
    /// Maintained by OnServerUp and OnServerDown; OnArmReceived detaches from the server when a
    /// found or connected arm arrives while this is false.
    /// </summary>
    private bool serverUp;
    /// <summary>
    /// True only when the first arm message with a known type reports ePhoenixWrist.
    /// </summary>
    public bool rdsConfiguredForTracker = true;
    #endregion

    #region Public Members
    public AlrinorRDSScanning parent;
    public bool connectedToScanner = false;
    /// <summary>
    /// Set from position events and read by OnScannerReceived to mark lines as measurement data.
    /// </summary>
    private bool syncedScanData = false;
    private bool firstMessageReceieved = false;
    /// <summary>
    /// Static, so it is shared across instances; it measures time since the last unsynced scanner
    /// line.
    /// </summary>
    private static System.Diagnostics.Stopwatch scanLineUpdateSW = new System.Diagnostics.Stopwatch();
    private bool connectedReceived = false;
    /// <summary>
    /// Probe type of the last non-probe lock, or -1 for none; a second consecutive lock of the same
    /// type triggers a disconnect.
    /// </summary>
    private int lastLockedTarget = -1;
    public bool forceProbeUpdateWhileScanning = false;
    #endregion

    public rdsAPIforLMF() : base()
    {
    }

    /// <summary>
    /// Blocks the calling thread for the given time using a timer that is disposed after its first
    /// signal.
    /// </summary>
    private void InsertDelay(int ms)
    {
      AutoResetEvent waiter = new AutoResetEvent(false);
      System.Timers.Timer delayTimer = new System.Timers.Timer(ms);
      delayTimer.Elapsed += delegate (object sender, System.Timers.ElapsedEventArgs args)
               { waiter.Set(); };
      delayTimer.Start();
      waiter.WaitOne();
      delayTimer.Dispose();
    }

    /// <summary>
    /// Clearing these flags makes the next arm messages re-run the tracker-type check and the
    /// first-connect handling.
    /// </summary>
    public void SetParent(AlrinorRDSScanning _parent)
    {
      parent = _parent;
      connectedReceived = false;
      firstMessageReceieved = false;
      DisplayStats = true;
    }

    #region LibWrap Calls
    public void Disconnect()
    {
      try
      {
        // Detaching is followed by eight seconds of blocking waits in two steps; the flags below
        // are cleared even when removal throws.
        base.RemoveFromServer();
        InsertDelay(3000);
        InsertDelay(5000);
      }
      catch (Exception e)
      {
        logger.Debug(string.Format("exception stopping rds... {0}", e.Message));
        parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.error, string.Format("exception stopping rds... {0}", e.Message));
      }

      connectedReceived = false;
      firstMessageReceieved = false;
      connectedToScanner = false;
    }

    public void SendGeneralStatusMsg(string msg)
    {
      parent.SendGeneralStatusMsg(msg);
    }

    public void SendMeasurementStatusMsg(string msg)
    {
      parent.SendMeasurementStatusMsg(msg);
    }

    public void SendHUDStatusMsg(hudStatusType hudStatus, string genStat)
    {
      parent.SendHUDStatusMsgwGenStatStrg(hudStatus, genStat);
    }

    public void SendHUDStatusMsgwGenStatStrg(hudStatusType hudStatus, string genStat)
    {
      parent.SendHUDStatusMsgwGenStatStrg(hudStatus, genStat);
    }

    public void RDS_PlaySound(uint Frequency, uint Duration, uint Volume,
                              eRDSPlaySoundPriority Priority = eRDSPlaySoundPriority.PlayRDSSoundPriority_High)
    {
      base.PlaySound(Frequency, Duration, Volume, Priority);
    }

    private void RDS_PlayMelody(eRDSSounds rdsMelody)
    {
      base.PlayMelody(rdsMelody);
    }

    public void ShowSettings()
    {
      base.DisplaySettings(eRDSControlPanelSection.eRDSControlPanel_Configuration);
    }

    public void RunAlignment()
    {
      base.RunProbeAlignment(eRDSCalibMethod.eTouchOffIn3D);
    }

    public void OnScanData(sRDSScannerHeader scannerHeader, sRDSScannerPoint[] scannerPoint, bool isMeasurement)
    {
      parent.OnRDSScannerData(scannerHeader, scannerPoint, isMeasurement);
    }

    public void OnWeatherConditionsUpdate(string sourceOrStatus, double temperature)
    {
      parent.OnRDSWeatherConditionsUpdate(sourceOrStatus, temperature);
    }
    #endregion

    public override void OnServerUp()
    {
      serverUp = true;
    }

    public override void OnServerDown()
    {
      serverUp = false;
      logger.Debug("SERVER DOWN!");
    }

    public override void OnArmReceived(sRDSArm arm)
    {
      try
      {
        logger.Trace(string.Format(">>>>armreceived (LAS), status={0} type={1}", arm.ArmStatus.ToString(), arm.ArmType.ToString()));

        // Checked after the trace log, so arm messages are still logged while disconnecting.
        if (parent.disconnecting)
        {
          return;
        }

        // Only the first message whose type is not -1 decides the tracker setting, and a
        // non-Phoenix arm also triggers ConnectedToPhoenix here.
        if (!firstMessageReceieved && (int)arm.ArmType != -1)
        {
          firstMessageReceieved = true;

          if (arm.ArmType != eRDSArmType.ePhoenixWrist)
          {
            rdsConfiguredForTracker = false;

            AlrinorRDSScanning.ConnectedToPhoenix(); // Send message that current scanner is not Phoenix
          }
          else
          {
            rdsConfiguredForTracker = true;
          }
        }

        if (arm.ArmStatus == eArmStatus.eArmStatus_Found || arm.ArmStatus == eArmStatus.eArmStatus_Connected)
        {
          // A found or connected arm seen while the server is reported down detaches this client.
          if (!serverUp)
          {
            base.RemoveFromServer();
          }

          // Only the first found or connected message after SetParent or Disconnect marks the
          // scanner connected; later ones take the status branch.
          if (!connectedReceived)
          {
            connectedReceived = true;
            connectedToScanner = true;

            string text = ByteArrayToString(arm.ArmStatusText);
            string msg = string.Format("Arm CONNECTED: {0}", text);

            string rdsArm = string.Format("ArmHex|Hexagon Arm|{0}", ByteArrayToString(arm.SerialNumber));

            AlrinorRDSScanning.ConnectedToPhoenix();
          }
          else
          {
            string text = ByteArrayToString(arm.ArmStatusText);

            logger.Debug("Battery level = " + arm.BatteryLevel.ToString());
            logger.Debug("External Temperature = " + arm.ExternalTemperature.ToString() + " byte value");

            // The temperature is only examined when the byte reading has changed.
            if (lastTemperature != arm.ExternalTemperature)
            {
              lastTemperature = arm.ExternalTemperature;

              // Readings of 0, 255 and above 170 are skipped; accepted readings are in half-degree
              // Celsius steps, so 100 becomes 50 °C and then 122 °F.
              if ((arm.ExternalTemperature <= 170) && (arm.ExternalTemperature != (byte)255) && (arm.ExternalTemperature != (byte)0))
              {
                double thermometerTemperature = arm.ExternalTemperature * 0.5;
                double thermCConversion = UnitOfTemperature.Convert(thermometerTemperature, UnitOfTemperature.UnitType.Celsius, UnitOfTemperature.UnitType.Fahrenheit);
              }
            }

          }
        }
        else if (connectedToScanner && arm.ArmStatus == eArmStatus.eArmStatus_Powered)
        {
          string text = ByteArrayToString(arm.ArmStatusText);

          parent.OnDisconnectSignal();
        }
        else
        {
          logger.Debug("Battery level = " + arm.BatteryLevel.ToString());
          logger.Debug("External Temperature = " + arm.ExternalTemperature.ToString() + "C");

          string text = ByteArrayToString(arm.ArmStatusText);
        }
      }
      catch (Exception ex)
      {
        // Exceptions are logged and swallowed so they do not propagate back into the server
        // callback.
        logger.Warn(string.Format("Caught exception in RDS for LAS OnArmReceived: {0}", ex));
      }
    }

    public void OnScannerSwitchedOn()
    {
      // Start resumes without resetting, so elapsed time carries over from before switch-off.
      scanLineUpdateSW.Start();
    }
    public void OnScannerSwitchedOff()
    {
      scanLineUpdateSW.Stop();
    }

    public override void OnProbeReceived(sRDSProbe probe)
    {
      try
      {
        logger.Trace($">>>>>>OnProbeReceived, type = {probe.ProbeType.ToString()}");

        if (parent.disconnecting)
        {
          return;
        }

        // Seconds within the current minute plus a millisecond fraction, e.g. 12 s and 345 ms
        // gives 12.345; used only in the logged properties.
        double jogSec = (double)DateTime.Now.Second + ((double)DateTime.Now.Millisecond)/1000.0;

        string probeProperties =
          string.Format(@"Name={0}, Type={1}, Diameter={2}, TimeSeconds={3}",
          ByteArrayToString(probe.Name), ByteArrayToString(probe.TypeName), probe.BallDiameter.ToString(), jogSec);

        logger.Info(@"OnProbeReceived: " + probeProperties);

        if (probe.ProbeType != eProbeType.eProbeType_TProbe &&
            probe.ProbeType != eProbeType.eProbeType_SMRProbe)
        {
          // An unknown tip named "No tip" leaves lastLockedTarget unchanged, so it does not count
          // toward the two-lock sequence.
          if (probe.ProbeType == eProbeType.eProbeType_Unknown_Tip && ByteArrayToString(probe.Name).Contains("No tip"))
          {
            logger.Info("TPROBE locked - we should now get a second OnProbeReceived due to the subsequent tip changed event.");
          }
          else if (lastLockedTarget == (int)probe.ProbeType)
          {
            // Second consecutive lock on the same type: warn, forget the type and ask the parent
            // to disconnect.
            SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "");

            lastLockedTarget = -1;

            parent.OnDisconnectSignal();
          }
          else
          {
            // First lock on this type: remember it and prompt the user to repeat the lock to
            // disconnect.
            lastLockedTarget = (int)probe.ProbeType;

            SendHUDStatusMsgwGenStatStrg(hudStatusType.notReady, "");
            SendHUDStatusMsgwGenStatStrg(hudStatusType.ready, string.Format("Break beam and lock again on {0} to Disconnect from LAS", probe.ProbeType.ToString()));
          }
        }
        else if (probe.ProbeType == eProbeType.eProbeType_SMRProbe)
        {
          SendHUDStatusMsgwGenStatStrg(hudStatusType.notReady, "");
        }
        else if (probe.ProbeType == eProbeType.eProbeType_TProbe)
        {
          // A T-probe lock clears lastLockedTarget, so a later non-probe lock starts the two-lock
          // sequence over.
          if (lastLockedTarget != (int)eProbeType.eProbeType_TProbe)
          {
            SendHUDStatusMsgwGenStatStrg(hudStatusType.warning, "");
          }

          lastLockedTarget = -1;

          SendHUDStatusMsgwGenStatStrg(hudStatusType.ready, "");
        }
      }
      catch (Exception ex)
      {
        logger.Warn(string.Format("Caught exception in RDS for LAS OnProbeReceived: {0}", ex));
      }
    }

    public override void OnPositionReceived(bool bReliablePos, sRDSPosition pos)
    {
      try
      {
        // Positions are ignored until OnArmReceived has marked the scanner connected.
        if (!connectedToScanner || parent.disconnecting)
        {
          return;
        }

        // EventType is a bit set; several flags can arrive in one event and are tested
        // independently in this order.
        if ((pos.EventType & (uint)(eRDSEventType.ScanStarting)) > 0)
        {
          scanLineUpdateSW.Stop();
          forceProbeUpdateWhileScanning = false;
          parent.OnScanStarted();
          syncedScanData = bReliablePos;
        }

        if ((pos.EventType & (uint)(eRDSEventType.ScanFinished)) > 0)
        {
          parent.OnScanStopped();
          syncedScanData = false;
          scanLineUpdateSW.Start();
        }

        // This check runs for every event, so it sets syncedScanData last: true only when the
        // event is triggered and the position reliable.
        if ((pos.EventType & (uint)(eRDSEventType.ScanTriggered)) > 0)
        {
          syncedScanData = bReliablePos;
        }
        else
        {
          syncedScanData = false;
        }

        if (syncedScanData)
        {
          forceProbeUpdateWhileScanning = false;
          parent.OnProbeData(pos);
        }
        else
        {
          // Unsynced positions are thinned by nthUpdate; the stopwatch is tested only on forwarded
          // ones, and Restart opens a fresh 200 ms window.
          updateInterval++;
          if (updateInterval == nthUpdate)
          {
            updateInterval = 0;

            if (scanLineUpdateSW.ElapsedMilliseconds > msElapsedToForceScannerUpdate)
            {
              forceProbeUpdateWhileScanning = true;
              scanLineUpdateSW.Restart();
            }

            parent.OnProbeData(pos);
          }
        }
      }
      catch (Exception ex)
      {
        logger.Warn(string.Format("Caught exception in RDS for LAS OnPositionReceived: {0}", ex));
      }
    }

    public override void OnScannerReceived(sRDSScannerHeader scannerHeader, sRDSScannerPoint[] scannerPoints)
    {
      try
      {
        if (parent.disconnecting)
        {
          return;
        }

        // Null point arrays are dropped without touching the stopwatch or the force flag.
        if (scannerPoints != null)
        {
          if (syncedScanData)
          {
            // Lines arriving while the last position event was synced go out as measurement data.
            OnScanData(scannerHeader, scannerPoints, true);
          }
          else
          {
            // An unsynced line clears the force flag and restarts the stopwatch, so the flag is
            // raised again only after 200 ms without scanner lines.
            forceProbeUpdateWhileScanning = false;
            scanLineUpdateSW.Restart();
            OnScanData(scannerHeader, scannerPoints, false);
          }
        }
      }
      catch (Exception ex)
      {
        logger.Warn(string.Format("Caught exception in RDS for LAS OnScannerReceived: {0}", ex));
      }
    }

  }
}
