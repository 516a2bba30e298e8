/*
 * Simulates a line scanner for the host. BeginScan starts a static timer and an async loop that,
 * once per line period, builds a synthetic scan line of jittered points around a drifting root
 * position and adds it to a point cloud. Depending on the parent's flags, each line is sent at
 * once through the host handlers, or lines pile up until the timer callback flushes them. The loop
 * and the flush share scannerMeas under scanLock. SetParent and RegisterScannerEventHandler must
 * run before a scan, because the loop and the timer read the parent's flags and need the host
 * handlers.
 */
using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace GARSALIA.Instruments.FakeInstrumentAddIn
{
    internal class FakeScanning : ScannerAddInView
    {
        private ScannerHostEventHandlers _hostScanningEventHandlers = null;
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("FakeScanning");

        /// <summary>
        /// Set true by DoFakeScan once its checks pass and false by EndFakeScan; it gates line
        /// generation and decides whether the switch-off and button paths end a scan.
        /// </summary>
        bool isScanning;

        /// <summary>
        /// Guards scannerMeas between the scan loop and the timer's flush, which runs on a
        /// thread-pool thread.
        /// </summary>
        object scanLock = new object();
        private Measurement scannerMeas = new Measurement();

        FakeInstrumentAddIn parent;
        /// <summary>
        /// True only when ScanButtonHitInFakesWindow started the scan; EndScan resets it.
        /// </summary>
        bool scanStartedFromFakesWindow = false;
        public int ptsPerLine = 200;
        public double linesPerSecond = 10;
        /// <summary>
        /// Keeps the DoFakeScan loop running; once cleared, the loop exits after its current delay.
        /// </summary>
        bool loopCheck;
        CancellationTokenSource scanTokenSource = new CancellationTokenSource();

        public void SetParent(FakeInstrumentAddIn _parent)
        {
            parent = _parent;
        }
        public FakeScanning()
        { }
        /// <summary>
        /// Static, so one timer is shared by every FakeScanning instance.
        /// </summary>
        static System.Timers.Timer scanTimer = new System.Timers.Timer();

        public override string GetScannerName()
        {
            return "Fake Scanner";
        }

        public override bool InstrumentHasScannerSwitch()
        {
            return true;
        }

        /// <summary>
        /// Built once and cached in GARSALIALineScanFilter; later calls return the same object,
        /// which the scan loop reads for its Line Width value.
        /// </summary>
        public override InstrumentAction GetGARSALIAFilterParameters()
        {
            //used if the device exposes GARSALIA filter settings
            if (GARSALIALineScanFilter == null)
            {
                GARSALIALineScanFilter = new InstrumentAction(InstrumentAction.AcType.GARSALIALineScanFilter);
                GARSALIALineScanFilter.name = "Simulation Scanning Parameters";

                var lineWidthParam = new ActionParamDoubleWithRange("Line Width",40,40,100,InstrumentActionParameter.UnitType.percent);
                lineWidthParam.SetID(16);
                GARSALIALineScanFilter.parameters.Add(lineWidthParam);
            }
            return GARSALIALineScanFilter;
        }

        /// <summary>
        /// Copies incoming values onto the cached filter by parameter name. A negative id copies
        /// the parameter whatever its type; otherwise only a range parameter named Line Width or a
        /// string list named Reflection Filter is copied, and anything else is ignored. The result
        /// is true in every case.
        /// </summary>
        public override bool SetGARSALIAFilterParameters(InstrumentAction lineScanFilter)
        {
            // The cached filter must exist before names are looked up on it.
            if (GARSALIALineScanFilter == null)
            {
                GetGARSALIAFilterParameters();
            }

                foreach (InstrumentActionParameter ap in lineScanFilter.parameters)
                {
                    if (ap.id < 0)
                    {
                        //Global update
                        GARSALIALineScanFilter.GetParameterByName(ap.name).SetEqualTo(ap);
                    }
                    else
                    {
                        if (ap is ActionParamDoubleWithRange)
                        {
                            ActionParamDoubleWithRange apScalar = ap as ActionParamDoubleWithRange;
                            if (ap.name == "Line Width")
                            {
                                var w = (100 - apScalar.value) / 5;
                                GARSALIALineScanFilter.GetParameterByName(ap.name).SetEqualTo(ap);
                            }
                        }
                        else if (ap is ActionParamStringList)
                        {
                            ActionParamStringList apList = ap as ActionParamStringList;
                            if (ap.name == "Reflection Filter")
                            {
                                int n = apList.Modes.IndexOf(apList.GetSelected());
                                GARSALIALineScanFilter.GetParameterByName(ap.name).SetEqualTo(ap);
                            }
                        }
                    }
                }
            return true;
        }

        public override void ChangeSettings()
        {
        }

        public override bool SetScanRegion(InstrumentAction region)
        {
            return false;
        }

        public override bool MeasureScannerPosition()
        {
            return false;
        }

        public override bool CanAcceptBeginEndScanCommands()
        {
            return true;
        }

        public override bool BeginScan()
        {
            if (scannerMeas.cloudData != null)
            {
                logger.Debug("meas data count BEFORE scan " + scannerMeas.cloudData.Lines.Count + " lines\n");
                scannerMeas.cloudData = null;
            }

            // Interval is in milliseconds; with the default 10 lines per second this gives 5,
            // which the floor below raises to 10.
            scanTimer.Interval = linesPerSecond / 2;
            if (scanTimer.Interval < 10)
            {
                scanTimer.Interval = 10;
            }

            if (_hostScanningEventHandlers != null)
                _hostScanningEventHandlers.OnScanStarted();

            scanTimer.Start();
            // StartFakeScan is async void, so BeginScan returns as soon as the loop reaches its
            // first await.
            StartFakeScan();
            return true;
        }

        public override bool EndScan()
        {
            // Clearing the loop flags first stops new lines before the timer stops.
            EndFakeScan();
            scanTimer.Stop();
            // Blocks the calling thread for one timer interval before the cloud is cleared and the
            // host is told the scan stopped.
            InsertDelay((int)scanTimer.Interval);
            logger.Debug("clear..." + "\\" + "n");
            if (scannerMeas.cloudData != null)
            {
                scannerMeas.cloudData.Clear();
            }

            if (_hostScanningEventHandlers != null)
                _hostScanningEventHandlers.OnScanStopped();
            scanStartedFromFakesWindow = false;
            return true;
        }

        public override bool HasGraphicViewCameraTransform()
        {
            return true;
        }

        /// <summary>
        /// Places the view camera 5 units back along z with a default rotation.
        /// </summary>
        public override NTransform GetGraphicViewCameraTransform()
        {
            NTransform T = new NTransform();

            //back off the camera a little so the scan lines can be seen

            NVector v = new NVector(0, 0, -5);
            T.SetTranslation(v);

            NAngleVector angle = new NAngleVector();
            T.SetRotation(angle);

            return T;
        }

        public void OnScannerSwitchedOn()
        {
            if(_hostScanningEventHandlers != null)
                _hostScanningEventHandlers.OnScannerSwitchedOn();
        }

        public void OnScannerSwitchedOff()
        {
            // An active scan is ended before the host hears that the scanner is off.
            if (isScanning)
                EndScan();

            if (_hostScanningEventHandlers != null)
                _hostScanningEventHandlers.OnScannerSwitchedOff();
        }

        public override void RegisterScannerEventHandler(ScannerHostEventHandlers handler)
        {
            _hostScanningEventHandlers = handler;
            // Overwritten by BeginScan, which sets the interval from linesPerSecond.
            scanTimer.Interval = 300;
            scanTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnScanTimer);
        }

        /// <summary>
        /// Toggles scanning: ends a running scan, otherwise marks the scan as started here and
        /// begins one.
        /// </summary>
        public void ScanButtonHitInFakesWindow()
        {
            logger.Trace("SCAN BUTTON HIT!!!!!!!!!!");
            if (isScanning)
            {
                EndScan();
                if(!scanStartedFromFakesWindow) //did not start from our window, need to call system 
                    parent.SendHUDStatusMsg(hudStatusType.measureStopped);
                
            }
            else
            {
                scanStartedFromFakesWindow = true;
                BeginScan();
            }
        }

        private void EndFakeScan()
        {
            isScanning = false;
            loopCheck = false;
        }

        private async void StartFakeScan()
        {
            // loopCheck is set here, but isScanning only becomes true inside DoFakeScan after its
            // checks pass.
            loopCheck = true;

            if (scanTokenSource == null)
                return;

            await DoFakeScan(scanTokenSource.Token);
        }

        private async Task DoFakeScan(CancellationToken ct)
        {
            if (_hostScanningEventHandlers == null)
                return;

            try
            {
                // Line period in milliseconds: 10 lines per second gives 100 ms. A rate of 0.05
                // gives 20000 ms, which the range check rejects, so no scan runs.
                int linePeriodms = (int)(1000 / linesPerSecond);
                if (linePeriodms < 0 || linePeriodms > 10000)
                    return;

                isScanning = true;
                Random R = new Random();
                // Random start position; each generated line then moves xRoot by 1.
                double xRoot = R.NextDouble() * R.Next(175, 325);
                double yRoot = R.NextDouble() * R.Next(150, 300);
                double zRoot = R.NextDouble() * R.Next(-20, 40);

                while (loopCheck)
                {
                    // The wait happens outside the lock, so the timer's flush is not blocked while
                    // waiting; a cancelled token throws OperationCanceledException, caught below.
                    await Task.Delay(linePeriodms, ct);
                    lock (scanLock)
                    {
                        // Checked again inside the lock so no line is built after EndFakeScan ran
                        // during the delay.
                        if (isScanning)
                        {
                            NScanLine line = new NScanLine();
                            xRoot += 1;

                            line.scannerFrame = new NTransform(180, 0, 0);
                            NVector v = new NVector(xRoot, yRoot, zRoot);
                            line.scannerFrame.SetTranslation(v);

                            if (scannerMeas.scanInfo == null)
                                scannerMeas.scanInfo = new ScanInfo();

                            scannerMeas.scanInfo.pctCoverage = 100;

                            var n = ptsPerLine;
                            if (parent.varyNumberOfPtsPerScanLine)
                            {
                                //vary line coverage a bit
                                scannerMeas.scanInfo.pctCoverage = 90 + Globals.Rand.GetDouble(10);
                                // For example pctCoverage 95 with 200 points per line gives 190
                                // points.
                                n = (int)(ptsPerLine * scannerMeas.scanInfo.pctCoverage / 100);
                            }

                            // Scales the spacing of points along y; the default Line Width of 40
                            // gives a factor of 1.
                            double lineWidthSim = 1.0;
                            //Look for specialized GARSALIA filter that this device uses
                            var lineWidthParam = GARSALIALineScanFilter.GetParameterByName("Line Width");
                            if (lineWidthParam is ActionParamDoubleWithRange aps)
                            {
                                if (aps.value > 0)
                                    lineWidthSim = aps.value;
                            }

                            for (int i = 0; i < n; i++)
                            {
                                double x = xRoot + Globals.Rand.GetDouble(.001);
                                // Points step 1/20 along y, scaled by width/40. The
                                // (ptsPerLine-n)/2 offset, done in integer math, centers a
                                // shortened line: n = 190 of 200 shifts indices by 5. At width 80
                                // the step becomes 0.1.
                                double y = yRoot +  ((i +(ptsPerLine-n)/2) / 20.0d + Globals.Rand.GetDouble(.001)) * lineWidthSim/40;
                                double z = zRoot + Globals.Rand.GetDouble(.001);

                                NVector pv = new NVector(x, y, z);
                                line.points.Add(new NPoint(pv));
                            }

                            if (scannerMeas.cloudData == null)
                                scannerMeas.cloudData = new NScannedPointCloud();

                            scannerMeas.cloudData.AddScanLine(line);

                            // Per-line mode: update mode clears the cloud and sends only this line
                            // through OnUpdate, otherwise OnMeasurement gets the cloud. Clearing
                            // after the send keeps the cloud from growing; without this mode,
                            // lines pile up for OnScanTimer.
                            if (parent.send1ScanLinePerPacket)
                            {
                                if (parent.sendScanUpdatesOnly)
                                {
                                    scannerMeas.cloudData.Clear();
                                    scannerMeas.cloudData.AddScanLine(line);
                                    _hostScanningEventHandlers.OnUpdate(scannerMeas);
                                }
                                else
                                    _hostScanningEventHandlers.OnMeasurement(scannerMeas);

                                scannerMeas.cloudData.Clear();
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException ex)
            {
                // Cancellation and any other exception both end the loop and are only logged.
                logger.Debug("CheckForConnected Cancelled... " + ex.Message);
            }
            catch (Exception ex)
            {
                logger.Debug("CheckForConnected Exception..." + ex.Message);
            }

        }

        /// <summary>
        /// Runs on a thread-pool thread; flushes only in batch mode, because per-line mode has
        /// already sent each line.
        /// </summary>
        private void OnScanTimer(Object sender, EventArgs e)
        {
            if (!parent.send1ScanLinePerPacket)
                ProcessScanData();
        }

        private async void ProcessScanData()
        {
            await SendScanData();
        }

        /// <summary>
        /// Under scanLock, sends the cloud only when it holds data, then clears it so the next
        /// flush holds only newer lines.
        /// </summary>
        private async Task SendScanData()
        {
            if (_hostScanningEventHandlers == null)
                return;

            await Task.Run(

            () =>
            {
                {
                    lock (scanLock)
                    {
                        if (scannerMeas.cloudData != null && scannerMeas.cloudData.HasData())
                        {
                            if (parent.sendScanUpdatesOnly)
                                _hostScanningEventHandlers.OnUpdate(scannerMeas);
                            else
                                _hostScanningEventHandlers.OnMeasurement(scannerMeas);

                            scannerMeas.cloudData.Clear();
                        }
                    }
                }
            }
            );
        }

        /// <summary>
        /// Blocks the calling thread until a timer fires after ms milliseconds, then disposes the
        /// timer.
        /// </summary>
        private void InsertDelay(int ms)
        {
            AutoResetEvent waiter = new AutoResetEvent(false);

            var delayTimer = new System.Timers.Timer(ms);
            delayTimer.Elapsed += (object sender, ElapsedEventArgs args) =>
            {
                waiter.Set();
            };

            delayTimer.Start();
            waiter.WaitOne();
            delayTimer.Dispose();
        }
    }
}
