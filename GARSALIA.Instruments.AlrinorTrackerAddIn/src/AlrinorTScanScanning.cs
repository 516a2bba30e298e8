/*
 * Bridges a TScan scanner to the host's scanning interface through one static TScanInteractor.
 * Connect rewrites the TScan ini file, connects and starts the scanner. The public On… callbacks
 * turn the interactor's positions, scan lines and status codes into Measurement objects and HUD
 * messages, which go to the parent add-in or to the registered host handlers. Every command to the
 * scanner runs synchronously on the parent's main dispatcher. On6DPosUpdate stores the pose that
 * OnScanData stamps on each scan line, and the static closing flag mutes the position and status
 * callbacks while disconnecting.
 */
using System;
using System.Text;
using System.Timers;
using System.Threading;
using System.IO;
using static GARSALIA.Instruments.AlrinorTrackerAddIn.AlrinorTrackerAddIn; // LMF
using GARSALIA.Core;
using GARSALIA.Logging;
using GARSALIA.Instruments.AddInView;
using System.Windows;

namespace GARSALIA.Instruments.AlrinorTrackerAddIn
{
    /// <summary>
    /// Lock, scan aggregation and lock-tracking state belong to each object, while ts and closing
    /// are static and so shared by all instances.
    /// </summary>
    internal class AlrinorTScanScanning : AlrinorTrackerScanningBase
    {
        #region Public
        /// <summary>
        /// Set by the first 6D update or scan line, so OnScannerSwitchedOn reaches the host once
        /// rather than on every callback.
        /// </summary>
        public bool scannerOnSent = false;

        public override bool ConnectedToScanner
        {
            get
            {
                return connected;
            }
        }

        /// <summary>
        /// The ini file is rewritten before ts.Connect is called. The result depends only on
        /// ts.Connect, so a false from the rewrite or from StartScanner still returns true. closing
        /// is cleared only after a successful connect, so callbacks stay muted until then.
        /// </summary>
        public bool Connect()
        {
            ts.SetParent(this);
            SetUpTScanIniFile();

            if (ts.Connect() == false)
                return false;
            connected = true;
            closing = false;
            StartScanner();
            return true;
        }

        /// <summary>
        /// Rewrites the TScan Collect ini file line by line. A line containing TrackerIPAddress is
        /// replaced with the IP from the first saved connection parameter, a TrackerInterfaceType
        /// line has its interface keyword swapped, and every other line is copied. Returns false
        /// without writing if no tracker is set, the file is missing, or it has 43 lines or fewer.
        /// </summary>
        public bool SetUpTScanIniFile()
        {
            if (AlrinorMF.Tkr == null)
                return false;
            string fFileName = @"C:\ProgramData\Steinbichler\T-SCAN\T-Scan Collect 10.34\TScanCol.ini";
            if (File.Exists((fFileName)) == false)
                return false;
            StringBuilder sb = new StringBuilder();
            string newLine = "";

            string[] lines = File.ReadAllLines((fFileName));
            if (lines.Length <= 43)
                return false;
            foreach (string line in lines)
            {
                if (line.Contains("TrackerIPAddress"))
                {
                    // Assumes parameters[0] is an IPAddressConnectionParameter; with any other
                    // type the as-cast yields null and the next line throws a
                    // NullReferenceException.
                    IPAddressConnectionParameter iPAddressConnectionParameter = parent.SavedConnectionAttributes.parameters[0] as IPAddressConnectionParameter;
                    newLine = "TrackerIPAddress = " + iPAddressConnectionParameter.ipAddress;
                    // Every line, changed or not, is written back with a CRLF ending, so the file
                    // ends up with Windows line breaks throughout.
                    sb.Append(newLine + "\r\n");
                    continue;
                }
                if (line.Contains("TrackerInterfaceType"))
                {
                    // A product name containing 960 turns EMSCON into LMF, any other turns LMF
                    // into EMSCON, so repeated runs with the same tracker leave the line as it is.
                    if (AlrinorMF.Tkr?.ProductName.Contains("960") ?? true)
                        newLine = line.Replace("EMSCON", "LMF");
                    else
                        newLine = line.Replace("LMF", "EMSCON");
                    sb.Append(newLine + "\r\n");
                    continue;
                }
                {
                    sb.Append(line + "\r\n");
                }
            }
            // Replaces the file's whole contents in one write.
            File.WriteAllText((fFileName), sb.ToString());

            return true;
        }

        /// <summary>
        /// Tells the host the scanner is off, then sets closing before ts.Disconnect, so status and
        /// position callbacks arriving during the disconnect are ignored.
        /// </summary>
        public bool DisconnectFromTScan()
        {
            OnScannerSwitchedOff();
            closing = true;
            ts.Disconnect();
            connected = false;

            return true;
        }

        /// <summary>
        /// Wraps a reflector position as a 3D probe measurement whose direction is the point's own
        /// unit vector, stamped with the current local time.
        /// </summary>
        public void OnReflectorPosition(NVector saPt)
        {
            if (closing)
                return;
            var meas = new Measurement();
            meas.Add3dProbeMeas(saPt, saPt.ToUnitVector(), DateTime.Now);
            parent.SendReflectorPosition(meas);
        }

        /// <summary>
        /// scanTransform is updated before the tolerance check, so OnScanData uses the newest pose
        /// even when this update is not forwarded. A one-point scan line with a copy of the pose
        /// reaches the host and the parent only after a large enough move or turn.
        /// </summary>
        public void On6DPosUpdate(NTransform saT, NPoint saPt)
        {
            if (closing)
                return;
            scanTransform = saT.MakeCopy();
            if (!scannerOnSent)
            {
                OnScannerSwitchedOn();
                scannerOnSent = true;
            }

            // Returns unless the translation or the rotation exceeds the parent's tolerance; a
            // pose that changed within both tolerances produces no update.
            if (!(MeasurementUtilities.Moved3dBeyondTolerance(new NVector(saPt), parent.GetPos3dUpdateTolerance()) || MeasurementUtilities.RotatedBeyondTolerance(saT.GetRotation(), parent.GetRotationUpdateTolerance())))
                return;

            var meas = new Measurement();
            meas.cloudData = new NScannedPointCloud();

            NScanLine l = new NScanLine();
            l.points.Add(saPt);
            l.scannerFrame = scanTransform.MakeCopy();
            meas.cloudData.AddScanLine(l);

            OnUpdate(meas);
            parent.SendModelUpdateFromScanner(meas);
        }

        /// <summary>
        /// Stamps the line with the last pose stored by On6DPosUpdate, or a default NTransform if
        /// none has arrived. Under scanLock, one shared Measurement carries the line to the host,
        /// and its cloud is cleared right after OnData returns, so each OnData call sees exactly
        /// one line.
        /// </summary>
        public void OnScanData(NScanLine line)
        {
            if (!scannerOnSent)
            {
                OnScannerSwitchedOn();
                scannerOnSent = true;
            }
            line.scannerFrame = scanTransform.MakeCopy();
            lock (scanLock)
            {
                if (scannerMeas.cloudData == null)
                {
                    scannerMeas.cloudData = new NScannedPointCloud();
                }
                if (line.points.Count > maxLineSize)
                {
                    maxLineSize = line.points.Count;
                }
                if (scannerMeas.scanInfo == null)
                    scannerMeas.scanInfo = new ScanInfo();
                // Coverage compares this line's point count with the longest line seen so far,
                // starting at 200. A 150-point line gives 75%, while a 300-point line raises
                // maxLineSize to 300 and reports 100%.
                scannerMeas.scanInfo.pctCoverage = line.points.Count * 100.0 / maxLineSize;
                scannerMeas.cloudData.AddScanLine(line);
                OnData(scannerMeas);
                scannerMeas.cloudData.Clear();

            }
        }

        /// <summary>
        /// Translates TScan status codes into HUD messages, host scan events and the two-lock
        /// disconnect sequence.
        /// </summary>
        public void OnScanStatus(int scanStatus)
        {
            // Closing or disconnected from TScan, so ignore no locked message
            // since otherwise it resets the laser locked on message in TrackerPilot
            if (closing || (!connected && scanStatus != (int)LMFStatusMessages.PhoenixIsNotRunning))
                return;

            // The LaserLocked branch sets this flag on a first lock on a non-TScan target. The
            // next status is then dropped and the flag cleared.
            if (parent.justCaughtBeamOffTScan)
            {
                parent.justCaughtBeamOffTScan = false;
                return;
            }

            logger.Debug("&&&&&&&&&&&&&TScan status: " + scanStatus.ToString());

            switch (scanStatus)
            {
                case (int)LMFStatusMessages.SixD_Ok:
                    logger.Debug("6D Status OK");
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.notReady,
                        "TScan 6D Status OK");
                    break;
                case (int)LMFStatusMessages.SixD_Invalid:
                    logger.Debug("Invalid 6D Status");
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.warning,
                        "TScan Invalid 6D Status");
                    break;
                case (int)LMFStatusMessages.Scan_Started:
                    OnScanStarted();
                    logger.Debug(">>>>>>SCAN STARTED");
                    break;
                case (int)LMFStatusMessages.Scan_Stopped:
                    OnScanStopped();
                    logger.Debug(">>>>>>SCAN STOPPED");
                    break;
                // Reached even while disconnected, because the guard above lets this code through.
                case (int)LMFStatusMessages.PhoenixIsNotRunning:
                    SendHUDStatusMsg(hudStatusType.notReady);
                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error
                        , "Could not connect to TScan. Check connection/Collect installation/TwinCAT status, and retry.");
                    SendHUDStatusMsg(hudStatusType.disconnected);
                    break;
                // Ends the session: DisconnectFromTScan sets closing and disconnects, so later
                // statuses are ignored until Connect runs again.
                case (int)LMFStatusMessages.CompensationMissing:
                    SendHUDStatusMsg(hudStatusType.notReady);

                    SendHUDStatusMsgwGenStatStrg(hudStatusType.error
                        , "Scanner has not yet been compensated. Check compensation or import cal. file in TrackePilot, and retry.");
                    DisconnectFromTScan(); // Need this because call to "StartScanner()" keeps scanner on
                    OnScannerSwitchedOff(); // also needed

                    SendHUDStatusMsg(hudStatusType.disconnected);

                    break;
                case (int)LMFStatusMessages.LaserLocked:
                    // The int from ts.LockedTarget is read as a laserLockedOn ordinal, where
                    // onReflector is 1 and onTScan is 3.
                    int targetType = ts.LockedTarget();
                    logger.Info("Target Type = " + targetType.ToString());
                    logger.Debug("LASER LOCKED " + ((laserLockedOn)targetType).ToString());

                    // Lock back on the TScan. If PointToPosition drove the tracker, this thread
                    // waits 500 ms and restarts the scanner. Resetting lastLockedTarget cancels
                    // any pending two-step disconnect.
                    if (targetType == (int)laserLockedOn.onTScan)
                    {
                        if (lastLockedTarget != (int)laserLockedOn.onTScan)
                        {
                            SendHUDStatusMsg(hudStatusType.notReady);
                        }

                        if (drivenToPosition)
                        {
                            Thread.Sleep(500);
                            drivenToPosition = false;
                            if (StartScanner())
                            {
                                logger.Info("scanner restarted");

                            }
                            else
                            {
                                logger.Info("could not restart scanner");
                            }
                        }

                        lastLockedTarget = -1;
                        SendHUDStatusMsg(hudStatusType.notReady);
                        break;

                    }


                    // A lock on another target disconnects only on the second lock in a row on the
                    // same target, or on the first in automation mode. Example: a reflector lock
                    // (1) stores 1 and asks for a beam break. A second reflector lock matches and
                    // disconnects, but a TScan lock in between resets the count to -1.
                    if ((targetType == lastLockedTarget) || parent.automationModeOn)
                    {
                        // second time in a row so disconnect

                        closing = true;  // Prevents crash if scan is on or spinning down (prevents dbl attempt to disconnect)
                        SendHUDStatusMsg(hudStatusType.notReady);


                        lastLockedTarget = -1;
                        OnScannerSwitchedOff();
                        if (targetType == (int)laserLockedOn.onReflector)
                        {
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Disconnecting TScan. When complete, you may reconnect to the tracker as desired."
                                );
                        }
                        else
                        {
                            SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Disconnecting TScan. When complete, you may reconnect to the tracker. " +
                                "You may need to break the beam again once connected to get a valid tip change from the probe."
                                );
                        }

                        parent.SendHUDStatusMsg(hudStatusType.disconnected);

                        break;
                    }
                    else
                    {
                        // First lock on this target: remember it, and set justCaughtBeamOffTScan
                        // so the next status report is skipped.
                        lastLockedTarget = targetType;
                        SendHUDStatusMsg(hudStatusType.warning);

                        parent.justCaughtBeamOffTScan = true;

                        SendHUDStatusMsgwGenStatStrg(hudStatusType.waitingForController, "Break beam and lock again " + ((laserLockedOn)targetType).ToString() + " to Disconnect from TScan");
                        break;
                    }
                case (int)LMFStatusMessages.LaserNotLocked:
                    logger.Debug("LASER NOT LOCKED");

                    SendHUDStatusMsg(hudStatusType.warning);
                    break;
            }
        }
        #endregion
        #region Scanner Functions
        /// <summary>
        /// Builds the filter action once and caches it. The SetID numbers are the parameter ids
        /// that SetGARSALIAFilterParameters passes to ts.SetMeasurementParameter, and the names are
        /// how it finds the cached entries.
        /// </summary>
        public override InstrumentAction GetGARSALIAFilterParameters()
        {
            if (GARSALIALineScanFilter == null)
            {
                GARSALIALineScanFilter = new InstrumentAction(InstrumentAction.AcType.GARSALIALineScanFilter) { name = "Alrinor TScan Scanner Parameters" };
                ActionParamDoubleWithRange ptpPar = new ActionParamDoubleWithRange("Point to Point",
                    0.5, 0.0, 10.0, InstrumentActionParameter.UnitType.length);
                ptpPar.SetID(1);
                ActionParamDoubleWithRange ltlPar = new ActionParamDoubleWithRange("Line to Line",
                    0.1, 0.0, 10.0, InstrumentActionParameter.UnitType.length);
                ltlPar.SetID(2);
                ActionParamDoubleWithRange maAngPar = new ActionParamDoubleWithRange("Max Angle",
                    55.0, 0.0, 90.0, InstrumentActionParameter.UnitType.angle);
                maAngPar.SetID(3);
                ActionParamDoubleWithRange clopenPar = new ActionParamDoubleWithRange("Close Gap Size",
                   0.0, 0.0, 10.0, InstrumentActionParameter.UnitType.length);
                clopenPar.SetID(7);
                ActionParamDoubleWithRange expTimeP = new ActionParamDoubleWithRange("Exposure Time",
                    1, 0.25, 20, InstrumentActionParameter.UnitType.time_milliSec);
                expTimeP.SetID(13);
                ActionParamDoubleWithRange greySizeP = new ActionParamDoubleWithRange("Line Width",
                    95.0, 40.0, 100.0, InstrumentActionParameter.UnitType.percent);
                greySizeP.SetID(16);
                // Low is the default selection, and the order of the AddMode calls fixes the
                // 1-based index sent to the scanner, from Standard at 1 through High at 4.
                ActionParamStringList reflectionFilter = new ActionParamStringList("Reflection Filter", "Low");
                reflectionFilter.AddMode("Standard", false);
                reflectionFilter.AddMode("Low", true);
                reflectionFilter.AddMode("Medium", false);
                reflectionFilter.AddMode("High", false);
                reflectionFilter.SetID(17);
                GARSALIALineScanFilter.parameters.Add(ptpPar);
                GARSALIALineScanFilter.parameters.Add(ltlPar);
                GARSALIALineScanFilter.parameters.Add(maAngPar);
                GARSALIALineScanFilter.parameters.Add(clopenPar);
                GARSALIALineScanFilter.parameters.Add(expTimeP);
                GARSALIALineScanFilter.parameters.Add(greySizeP);
                GARSALIALineScanFilter.parameters.Add(reflectionFilter);
            }
            return GARSALIALineScanFilter;
        }
        /// <summary>
        /// Sends each incoming parameter to the scanner and copies it into the cached action only
        /// if the scanner accepts it. Parameters with a negative id are copied without being sent,
        /// string lists other than Reflection Filter are ignored, and the method returns true even
        /// if every send fails.
        /// </summary>
        public override bool SetGARSALIAFilterParameters(InstrumentAction lineScanFilter)
        {
            if (GARSALIALineScanFilter == null)
            {
                GetGARSALIAFilterParameters();
            }
            foreach (InstrumentActionParameter par in lineScanFilter.parameters)
            {
                if (par.id < 0)
                {
                    // Throws if the incoming name is not among the parameters built in
                    // GetGARSALIAFilterParameters.
                    GARSALIALineScanFilter.GetParameterByName(par.name).SetEqualTo(par);      // copy everything but value
                }
                else if (par is ActionParamDoubleWithRange)
                {
                    ActionParamDoubleWithRange p = par as ActionParamDoubleWithRange;
                    if (par.name == "Line Width")
                    {
                        // Line Width is inverted and scaled to 5-percent steps, truncated: 95
                        // gives 1, 100 gives 0, 40 gives 12 and 97 gives 0.
                        int convertedValue = (int)((100 - p.value) / 5);
                        if (SetMeasurementParameter(par.id, convertedValue))
                        {
                            GARSALIALineScanFilter.GetParameterByName(par.name).SetEqualTo(par);      // copy everything but value
                        }
                    }
                    else if (SetMeasurementParameter(par.id, (float)p.value))
                    {
                        GARSALIALineScanFilter.GetParameterByName(par.name).SetEqualTo(par);      // copy everything but value
                    }
                }
                else if (par is ActionParamStringList)
                {
                    ActionParamStringList lPar = par as ActionParamStringList;
                    if (par.name == "Reflection Filter")
                    {
                        // Sends the selected mode's 1-based position in the incoming list; with
                        // the order built above, Low gives 2.
                        int convertedValue = lPar.Modes.IndexOf(lPar.GetSelected()) + 1;
                        if (SetMeasurementParameter(par.id, convertedValue))
                        {
                            GARSALIALineScanFilter.GetParameterByName(par.name).SetEqualTo(par);      // copy everything but value
                        }
                    }
                }
            }
            return true;
        }
        #endregion
        public override void RegisterScannerEventHandler(ScannerHostEventHandlers handler)
        {
            _hostScanningEventHandlers = handler;
        }




        /// <summary>
        /// The command wrappers from here on share one pattern: return false if ts is null, else
        /// run the interactor call synchronously on the parent's main dispatcher and return its
        /// result.
        /// </summary>
        public override bool MeasureScannerPosition()
        {
            if (ts == null)
                return false;
            bool result = false;
            parent.MainDispatcher.Invoke(() => { return (result = ts.RecordPosition()); });
            return result;
        }

        public override bool CanAcceptBeginEndScanCommands()
        {
            return true;
        }

        /// <summary>
        /// Called from Connect and again after a drive, once the laser locks back on the TScan.
        /// </summary>
        public bool StartScanner()
        {
            if (ts == null)
                return false;
            bool result = false;
            parent.MainDispatcher.Invoke(() => { return (result = ts.StartScanner()); });
            return result;
        }

        public bool StopScanner()
        {
            if (ts == null)
                return false;
            bool result = false;
            parent.MainDispatcher.Invoke(() => { return (result = ts.StopScanner()); });
            return result;
        }

        public bool SetMeasurementParameter(int param, float fValue)
        {
            if (ts == null)
                return false;
            bool result = false;
            parent.MainDispatcher.Invoke(() => { return (result = ts.SetMeasurementParameter(param, fValue)); });
            return result;
        }

        public bool SetTargetSearchParameters(float radius, long timeout)
        {

            if (ts == null)
                return false;
            bool result = false;
            parent.MainDispatcher.Invoke(() => { return (result = ts.SetSearchParameters(radius, timeout)); });
            return result;
        }
        public bool SetTargetParameters(StringBuilder probeID, long faceID)
        {
            if (ts == null)
                return false;
            bool result = false;
            parent.MainDispatcher.Invoke(() => { return (result = ts.SetTargetParameters(probeID, faceID)); });
            return result;
        }


        public bool FindReflector(double seedMeters)
        {
            if (ts == null)
                return false;
            bool result = false;
            parent.MainDispatcher.Invoke(() => { return (result = ts.FindReflector(seedMeters)); });
            return result;
        }

        /// <summary>
        /// drivenToPosition is set even when SetPosition fails, so the next lock on the TScan waits
        /// 500 ms and restarts the scanner.
        /// </summary>
        public bool PointToPosition(NVector pos)
        {
            if (ts == null)
                return false;
            bool result = false;
            parent.MainDispatcher.Invoke(() => { return (result = ts.SetPosition(pos.x, pos.y, pos.z)); });
            drivenToPosition = true;
            return result;
        }

        public override bool BeginScan()
        {
            if (ts == null)
                return false;
            bool result = false;
            parent.MainDispatcher.Invoke(() => { return (result = ts.StartScannerMeasurement()); });
            return result;
        }

        public override bool EndScan()
        {
            if (ts == null)
                return false;
            bool result = false;
            parent.MainDispatcher.Invoke(() => { return (result = ts.StopScannerMeasurement()); });
            return result;
        }

        public override bool HasGraphicViewCameraTransform()
        { return true; }

        /// <summary>
        /// A fixed camera pose, translation (0, 0, -18) with a default NAngleVector rotation,
        /// regardless of scanner state.
        /// </summary>
        public override NTransform GetGraphicViewCameraTransform()
        {
            NTransform t = new NTransform();
            NVector transPos = new NVector(0, 0, -18);
            t.SetTranslation(transPos);
            NAngleVector rotPos = new NAngleVector();
            t.SetRotation(rotPos);
            return t;
        }

        public void SendHUDStatusMsg(hudStatusType hudStatus)
        {
            parent.SendHUDStatusMsg(hudStatus);
        }
        /// <summary>
        /// Always passes false as the third argument to the parent.
        /// </summary>
        public void SendHUDStatusMsgwGenStatStrg(hudStatusType hudStatus, string genStat)
        {
            parent.SendHUDStatusMsgwGenStatStrg(hudStatus, genStat, false);
        }

        #region Scanner Event Calls

        /// <summary>
        /// Each event call in this region does nothing until RegisterScannerEventHandler has stored
        /// a handler.
        /// </summary>
        public void OnScannerSwitchedOn()
        {

            if (_hostScanningEventHandlers != null)
                _hostScanningEventHandlers.OnScannerSwitchedOn();
        }

        public void OnScannerSwitchedOff()
        {
            if (_hostScanningEventHandlers != null)
                _hostScanningEventHandlers.OnScannerSwitchedOff();

        }

        public void OnScanStarted()
        {
            if (_hostScanningEventHandlers != null)
                _hostScanningEventHandlers.OnScanStarted();
        }

        public void OnScanStopped()
        {
            if (_hostScanningEventHandlers != null)
                _hostScanningEventHandlers.OnScanStopped();
        }

        public void OnData(Measurement data)
        {
            if (_hostScanningEventHandlers != null)
                _hostScanningEventHandlers.OnMeasurement(data);
        }

        public void OnUpdate(Measurement data)
        {
            if (_hostScanningEventHandlers != null)
                _hostScanningEventHandlers.OnUpdate(data);
        }
        #endregion

        #region Private
        object scanLock = new object();
        /// <summary>
        /// Reused for every scan line under scanLock, and its cloud is emptied after each OnData.
        /// </summary>
        private Measurement scannerMeas = new Measurement();
        private NTransform scanTransform = new NTransform();
        /// <summary>
        /// Starting denominator for coverage; the code here only ever raises it to the longest line
        /// seen.
        /// </summary>
        private int maxLineSize = 200;
        private bool connected;
        /// <summary>
        /// Set by PointToPosition and cleared by the next lock on the TScan.
        /// </summary>
        private bool drivenToPosition;
        /// <summary>
        /// Static, so all instances share one interactor and one connection.
        /// </summary>
        private static TScanInteractor ts = new TScanInteractor();
        /// <summary>
        /// Static, so it is shared by every instance; set while disconnecting and cleared again
        /// on a successful connect.
        /// </summary>
        public static bool closing = false;
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AlrinorTScanScanning");
        public enum laserLockedOn { notLocked, onReflector, onTProbe, onTScan, onTMac, onTMacMultiSide }
        /// <summary>
        /// -1 means no lock is waiting for its confirming second lock.
        /// </summary>
        private int lastLockedTarget = -1;
        #endregion
        #region Helpers
        /// <summary>
        /// Blocks the calling thread until a timer fires after ms milliseconds, then disposes the
        /// timer.
        /// </summary>
        private void InsertDelay(int ms)
        {
            AutoResetEvent waiter = new AutoResetEvent(false);
            System.Timers.Timer delayTimer = new System.Timers.Timer(ms);
            delayTimer.Elapsed += (sender, args) => waiter.Set();
            delayTimer.Start();
            waiter.WaitOne();
            delayTimer.Dispose();
        }
        #endregion
    }
}
