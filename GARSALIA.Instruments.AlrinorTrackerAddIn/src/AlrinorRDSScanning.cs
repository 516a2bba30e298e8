/*
 * Connects a Romer RDS scanning interface to the host scanning pipeline. ConnectToPhoenix creates
 * and starts an rdsAPIforLMF, waits up to a minute for it to report a scanner connection, and then
 * checks how RDS is configured. While connected, OnProbeData keeps scanTransform as the current
 * scanner frame, and OnRDSScannerData turns each incoming line into points in that frame.
 * Measurement lines are buffered in scannerMeas and either sent at once or flushed by a timer,
 * with scanLock guarding the buffer between those paths. Results leave through OnData and OnUpdate
 * to the host handlers, while status and weather calls are passed on to parent.
 */
using LMF.Tracker;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Logging;
using Romer.RDS_API;
using System.Timers;

namespace GARSALIA.Instruments.AlrinorTrackerAddIn
{
    class AlrinorRDSScanning : AlrinorTrackerScanningBase
    {
        /// <summary>
        /// Created on the first ConnectToPhoenix and kept for later reconnects; ConnectedToScanner
        /// reports false while it is null.
        /// </summary>
        private rdsAPIforLMF rds;  //for Alrinor Laserscanning 

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AlrinorRDSScanning");



        /// <summary>
        /// Guards scannerMeas.cloudData between OnRDSScannerData and the timer-driven SendScanData,
        /// which can run at the same time.
        /// </summary>
        object scanLock = new object();

        /// <summary>
        /// Accumulates measurement scan lines; it is reused, cleared after each send rather than
        /// replaced.
        /// </summary>
        private Measurement scannerMeas = new Measurement();

        /// <summary>
        /// Latest scanner frame built by OnProbeData; each new scan line takes its frame from here.
        /// </summary>
        private NTransform scanTransform = new NTransform();

        /// <summary>
        /// Static, so every instance shares it; OnScanTimer is attached only when scanSendDelay is
        /// above zero.
        /// </summary>
        private static readonly System.Timers.Timer scanTimer = new System.Timers.Timer();

        /// <summary>
        /// Both sources are recreated on each ConnectToPhoenix and cancelled by ConnectedToPhoenix;
        /// the wait source stops the polling loop and the received source ends the blocking wait.
        /// </summary>
        public static CancellationTokenSource connectionReceivedTokenSource = null;
        public static CancellationTokenSource connectionWaitTokenSource = null;

        // Amount of time between OnData send commands for a scanning instrument.
        // if 0, sends after each scan line recieved; else timer controls sending
        private int scanSendDelay = 0;
        // Public to allow other adjacent classes to modify the value
        public bool disconnecting = false;
        /// <summary>
        /// Largest line length seen so far, never below 500; it is the denominator of the coverage
        /// percentage.
        /// </summary>
        private int maxLineSize = 500;
        public override bool ConnectedToScanner
        {
            get
            {
                return rds?.connectedToScanner ?? false;
            }
        }

        /// <summary>
        /// Polls every 10 ms, first until rds exists and then until it reports a connection.
        /// Cancelling ct makes Task.Delay throw; that is caught and logged, so cancellation ends
        /// the loop and the current connection flag is returned.
        /// </summary>
        private async Task<bool> CheckForConnected(CancellationToken ct)
        {
            try
            {
                while (rds == null)
                {
                    await Task.Delay(10, ct);
                }
                while (!rds.connectedToScanner)
                {
                    await Task.Delay(10, ct);
                }
            }
            catch (OperationCanceledException e)
            {
                logger.Debug("CheckForConnected Cancelled... " + e.Message);
            }
            catch (Exception e)
            {
                logger.Debug("CheckForConnected Exception..." + e.Message);
            }

            return rds.connectedToScanner;
        }

        /// <summary>
        /// Blocks for at most 60000 ms. If ConnectedToPhoenix cancels connectionReceivedTokenSource
        /// first, Wait throws OperationCanceledException, which is logged, and the flag is then
        /// read directly. The finally cancels the wait source so the polling task stops even after
        /// a timeout.
        /// </summary>
        private bool WaitForConnected()
        {
            try
            {
                return CheckForConnected(connectionWaitTokenSource.Token).Wait(60000, connectionReceivedTokenSource.Token);
            }
            catch (OperationCanceledException e)
            {
                logger.Debug("WaitForConnected Cancelled... " + e.Message);
            }
            catch (Exception e)
            {
                logger.Debug("WaitForConnected Exception..." + e.Message);
            }
            finally
            {
                connectionWaitTokenSource.Cancel();
            }

            return rds.connectedToScanner;
        }

        public bool IsRDSConfiguredForTracker()
        {
            return rds.rdsConfiguredForTracker;
        }
        /// <summary>
        /// There are three outcomes. Connected and configured starts the timer, requests initial
        /// probe data and returns true. Configured but not connected reports an error. Not
        /// configured disconnects, reports it and opens the RDS control panel at its stages
        /// section.
        /// </summary>
        private bool HandlePhoenixConnected()
        {
            if (rds.connectedToScanner == true && rds.rdsConfiguredForTracker == true)
            {
                //success
                scanTimer.Start();
                rds.GetProbeData();  //send initial position
                return true;
            }
            else if (rds.rdsConfiguredForTracker == true)
            {
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error,
                        "Failed to connect to RDS. Check RDS install and connection, and reconnect to try again.");
            }
            else
            {
                DisconnectFromPhoenix();
                SendHUDStatusMsgwGenStatStrg(hudStatusType.error,
                        "RDS is not configured for Tracker. Set it in RDS Control Panel, close Control Panel, let RDS finish, and then reconnect.");
                rds.DisplaySettings(cRDS_API.eRDSControlPanelSection.stages);
            }
            return false;
        }



        /// <summary>
        /// Static, and it works only on the static token sources. Cancelling both makes
        /// WaitForConnected return early instead of waiting out the 60 s timeout.
        /// </summary>
        public static void ConnectedToPhoenix()
        {
            if (connectionWaitTokenSource != null)
            {
                connectionWaitTokenSource.Cancel();
            }
            if (connectionReceivedTokenSource != null)
            {
                connectionReceivedTokenSource.Cancel();
            }


        }

        /// <summary>
        /// The token sources exist and SetParent has run before Start, so anything reacting to
        /// Start finds them in place. The bool from WaitForConnected is not used;
        /// HandlePhoenixConnected reads the flags again and decides the result.
        /// </summary>
        public override bool ConnectToPhoenix(out string errMsg)
        {
            logger.Debug("calling rds start...");
            errMsg = "";
            disconnecting = false;

            if (rds == null)
            {
                rds = new rdsAPIforLMF();
            }

            connectionReceivedTokenSource = new CancellationTokenSource();
            connectionWaitTokenSource = new CancellationTokenSource();

            rds.SetParent(this);


            rds.Start();
            // With a zero delay no handler is attached, and OnRDSScannerData sends each
            // measurement line as it arrives.
            if (scanSendDelay > 0)
            {
                scanTimer.Interval = (double)scanSendDelay;
                scanTimer.Elapsed += OnScanTimer;
            }
            WaitForConnected();
            return HandlePhoenixConnected();
        }
        public void OnDisconnectSignal()
        {
            // Handle Phoenix Disconnect button pressed
            parent.DisconnectFromPhoenix();
        }

        /// <summary>
        /// Sets disconnecting before stopping the timer and the RDS link. The disposed token
        /// sources are replaced on the next ConnectToPhoenix, and the method returns true in every
        /// case.
        /// </summary>
        public bool DisconnectFromPhoenix()
        {
            disconnecting = true;
            scanTimer.Stop();
            rds?.Disconnect();
            connectionWaitTokenSource?.Dispose();
            connectionReceivedTokenSource?.Dispose();
            return true;
        }


        public void OnRDSWeatherConditionsUpdate(string sourceOrStatus, double temperature)
        {
            parent.OnRDSWeatherConditionsUpdate(sourceOrStatus, temperature);
        }

        public void OnRDSProbeUpdate(cRDS_API.sRDSProbe probe)
        {

            string probeDataStg = string.Format("Name={0}, Type={1}, Diameter={2}",
                cRDS_API.ByteArrayToString(probe.Name), cRDS_API.ByteArrayToString(probe.TypeName), probe.BallDiameter.ToString());
            logger.Trace(">>>>RDSProbeUpdate: " + probeDataStg);

        }

        /// <summary>
        /// Measurement lines go into scannerMeas. Other lines are forwarded as live updates only
        /// when the frame has moved or turned past the parent's tolerances, and are otherwise
        /// dropped.
        /// </summary>
        public void OnRDSScannerData(cRDS_API.sRDSScannerHeader scannerHeader, cRDS_API.sRDSScannerPoint[] scannerPoints, bool isMeasurement)
        {
            if (scannerPoints == null)
            {
                logger.Debug("NULL SCANNER DATA!");
                return;
            }
            // Send immediately or add measurement to list and let the timer handle sending it.
            var scanLine = new NScanLine
            {
                scannerFrame = scanTransform.MakeCopy()
            };
            for (var i = 0; i < scannerPoints.Length; i++)
            {
                // Axes are remapped from RDS system coordinates: (x, y, z) becomes (y, -x, z), so
                // (1, 2, 3) becomes (2, -1, 3). OnProbeData applies the same remap to the probe
                // position.
                scanLine.points.Add(new NPoint(scannerPoints[i].SystemXYZ[1], -scannerPoints[i].SystemXYZ[0],
                    scannerPoints[i].SystemXYZ[2]));
            }

            if (isMeasurement)
            {
                lock (scanLock)
                {

                    if (scannerMeas.cloudData == null)
                    {
                        scannerMeas.cloudData = new NScannedPointCloud();
                    }

                    scannerMeas.cloudData.AddScanLine(scanLine);


                    // Send if we're not using the delay (1 line measurement)
                    if (scanSendDelay == 0)
                    {
                        // Coverage example: with maxLineSize at 500, a 250-point line gives 50%. A
                        // 600-point line raises maxLineSize to 600 and gives 100%, and a later
                        // 300-point line then gives 50%.
                        if (scannerPoints.Length > maxLineSize)
                        {
                            maxLineSize = scannerPoints.Length;
                        }

                        if (scannerMeas.scanInfo == null)
                        {
                            scannerMeas.scanInfo = new ScanInfo();
                        }

                        // add coverage % to dataPacket...  
                        scannerMeas.scanInfo.pctCoverage = ((double)scannerPoints.Length / maxLineSize) * 100.0;


                        // Sending and clearing both happen inside the lock, so no line added by
                        // another call can land between the send and the Clear.
                        OnData(scannerMeas);
                        scannerMeas.cloudData.Clear();
                    }
                }
            }
            else if (MeasurementUtilities.Moved3dBeyondTolerance(scanLine.scannerFrame.GetTranslation(), parent.GetPos3dUpdateTolerance()) ||
                     MeasurementUtilities.RotatedBeyondTolerance(scanLine.scannerFrame.GetRotation(), parent.GetRotationUpdateTolerance()))
            {
                // A fresh Measurement keeps live updates apart from the buffered scannerMeas.
                Measurement updateMeasurement = new Measurement();
                updateMeasurement.cloudData = new NScannedPointCloud();
                updateMeasurement.cloudData.AddScanLine(scanLine);
                OnUpdate(updateMeasurement);
            }


        }

        private void OnScanTimer(object sender, EventArgs e)
        {
            // Timer has run out, process the queue of scan data
            ProcessScanData();
        }

        /// <summary>
        /// Being async void lets the timer's Elapsed handler start the send without waiting for it.
        /// </summary>
        private async void ProcessScanData()
        {
            await SendScanData();
        }

        private async Task SendScanData()
        {
            // Runs on the thread pool. HasData is checked before scanLock is taken, and the send
            // and Clear happen under it.
            await Task.Run(() =>
            {
                if (scannerMeas.cloudData != null)
                {
                    if (scannerMeas.cloudData.HasData())
                    {
                        lock (scanLock)
                        {
                            OnData(scannerMeas);
                            scannerMeas.cloudData.Clear();
                        }

                    }
                }
            }
            );
        }
        /// <summary>
        /// Synchronous flush of any buffered lines; it does nothing when cloudData is null or holds
        /// no data.
        /// </summary>
        public void SendAndClearScanData()
        {
            if (scannerMeas.cloudData != null)
            {
                if (scannerMeas.cloudData.HasData())
                {
                    logger.Debug("SENDANDCLEAR sending " + scannerMeas.cloudData.Lines.Count.ToString() + " scan lines");
                    OnData(scannerMeas);
                    scannerMeas.cloudData.Clear();

                }
            }

        }

        /// <summary>
        /// Rebuilds scanTransform from the arm pose and, when forceProbeUpdateWhileScanning is set,
        /// pushes a live position update.
        /// </summary>
        public void OnProbeData(cRDS_API.sRDSPosition armPos)
        {

            NVector r = new NVector(armPos.ProbeXYZ[0], armPos.ProbeXYZ[1], armPos.ProbeXYZ[2]);
            

            // A probe position shorter than 1e-7 is treated as no data and leaves scanTransform
            // unchanged.
            if (r.Length() < 1e-7)
            {
                return;
            }
           
            r = new NVector(r) { x = r.y, y = -r.x };
            
            NUnitVector xAxis = new NUnitVector(armPos.ArmMatrixX[0], armPos.ArmMatrixX[1], armPos.ArmMatrixX[2]);
            // The X axis is taken as given, while Y and Z are negated before the axes are set.
            NUnitVector yAxis = new NUnitVector(-armPos.ArmMatrixY[0], -armPos.ArmMatrixY[1], -armPos.ArmMatrixY[2]);
            NUnitVector zAxis = new NUnitVector(-armPos.ArmMatrixZ[0], -armPos.ArmMatrixZ[1], -armPos.ArmMatrixZ[2]);
            
            NTransform t = new NTransform();
            t.SetAxes(xAxis, yAxis, zAxis);

            NTransform q = new NTransform(0, 0, -90);
            t = q * t;

            // Point set back along the probe axis
            t.SetTranslation(r - t.GetZAxis() * 200);
            
            // The frame origin is r moved 200 units back against the final Z axis, and later scan
            // lines take this frame.
            scanTransform = t;


            // The tolerance checks use the probe position r rather than the set-back frame origin,
            // yet the point sent below is that frame origin.
            if (rds.forceProbeUpdateWhileScanning)
            {
                //Did I move or rotate beyond tolerance?
                if (MeasurementUtilities.Moved3dBeyondTolerance(r, parent.GetPos3dUpdateTolerance())
                    || MeasurementUtilities.RotatedBeyondTolerance(scanTransform.GetRotation(), parent.GetRotationUpdateTolerance()))

                {
                    // Send the scanner update

                    NScanLine probeLine = new NScanLine();
                    probeLine.scannerFrame = scanTransform.MakeCopy();
                    // A one-point line at the frame origin carries the position; the same
                    // measurement is also handed to parent for the instrument model.
                    probeLine.points.Add(scanTransform.GetTranslation().ToNPoint());

                    Measurement updateMeasurement = new Measurement();
                    updateMeasurement.cloudData = new NScannedPointCloud();
                    updateMeasurement.cloudData.AddScanLine(probeLine);

                    OnUpdate(updateMeasurement);

                    // also capture info to send for main instr position
                    parent.SendModelUpdateFromScanner(updateMeasurement);
                }
            }

        }

        public void SendGeneralStatusMsg(string msg)
        { }

        public void SendInstrumentName(string name)
        {
            parent.SendInstrumentName(name);
        }
        public void SendMeasurementStatusMsg(string msg)
        {
        }

        public void SendHUDStatusMsg(hudStatusType hudStatus, string genStat)
        {
            parent.SendHUDStatusMsgwGenStatStrg(hudStatus, genStat, false);
        }

        public void SendHUDStatusMsgwGenStatStrg(hudStatusType hudStatus, string genStat)
        {
            // Just call outer
            parent.SendHUDStatusMsgwGenStatStrg(hudStatus, genStat, false);
        }

        // Temporary, until RDS gets this info.
        public override string GetScannerName()
        {
            return "LAS";
        }

        public override bool CanAcceptBeginEndScanCommands()
        {
            return false;
        }

        public override bool BeginScan()
        {
            return false;
        }

        public override bool EndScan()
        {
            return false;
        }

        public override InstrumentAction GetGARSALIAFilterParameters()
        {
            // Only the action type and name are set here.
            var paramSetter = new InstrumentAction(InstrumentAction.AcType.GARSALIALineScanFilter);
            paramSetter.name = "Alrinor RDS Scanner Parameters";
            return paramSetter;
        }

        public override bool SetGARSALIAFilterParameters(InstrumentAction lineScanFilter)
        {
            // The argument is not read; this opens the RDS setup panel when rds exists and returns
            // true either way.
            rds?.DisplaySettings(cRDS_API.eRDSControlPanelSection.setup);
            return true;
        }

        public override bool HasGraphicViewCameraTransform()
        {
            return true;
        }

        public override NTransform GetGraphicViewCameraTransform()
        {
            NTransform transf = new NTransform();
            NVector v3d = new NVector(0, 0, -18); // moved 18 inches back from 0
            transf.SetTranslation(v3d);
            NAngleVector av1 = new NAngleVector();
            transf.SetRotation(av1);
            return transf;
        }

        public void OnScannerSwitchedOn()
        {
            // The RDS object is told first, then the host handlers if any are registered;
            // OnScannerSwitchedOff follows the same order.
            rds.OnScannerSwitchedOn();
            _hostScanningEventHandlers?.OnScannerSwitchedOn();
        }

        public void OnScannerSwitchedOff()
        {
            rds.OnScannerSwitchedOff();
            _hostScanningEventHandlers?.OnScannerSwitchedOff();
        }

        public void OnScanStarted()
        {
            _hostScanningEventHandlers?.OnScanStarted();
        }

        public void OnScanStopped()
        {
            _hostScanningEventHandlers?.OnScanStopped();
        }


        public void OnData(Measurement data)
        {
            // Both OnData and OnUpdate do nothing when no host handlers are registered.
            _hostScanningEventHandlers?.OnMeasurement(data);
        }

        public void OnUpdate(Measurement data)
        {
            _hostScanningEventHandlers?.OnUpdate(data);

        }
    }
}
