/*
 * Runs one region scan on the total station and hands the result to the host as a point cloud. The
 * host edits a scan window (a distance plus four angles) held in ScanRegion, and BeginScan turns
 * it into four corner points and starts a device scan. BeginScan then blocks while
 * RunAutoScanWaiter polls progress on a pool thread; the waiter leaves a device file name in
 * ScanDeviceFileName and a result in eScanWaiting. BeginScan then copies that file into the temp
 * folder, converts it to .pts, loads it and raises OnData. EndScan aborts on the device and
 * changes the shared status, which stops both the poll loop and the transfer progress callback;
 * SetParent must be called before any scan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;

namespace GARSALIA.Instruments.AlrinorMS50TotalStationAddIn
{
    class AlrinorTotalStationScanning : ScannerAddInView
    {
        /// <summary>
        /// Host callbacks, null until RegisterScannerEventHandler runs; the trigger methods use ?.
        /// so events raised before registration are dropped.
        /// </summary>
        ScannerHostEventHandlers _hostScanningEventHandlers;
        /// <summary>
        /// Every device call and HUD message goes through this, so SetParent must run first; in
        /// BeginScan a null parent ends up in the catch and gives false.
        /// </summary>
        AlrinorMS50TotalStationAddIn parent;

        /// <summary>
        /// Built once by DefineScanRegionAction and then reused; the same object is handed to
        /// callers, so their edits change the bounds used by the next BeginScan.
        /// </summary>
        InstrumentAction ScanRegion;
        GeoComClient.GeoComTypes.SCN_MEMORY_TYPE ScanMemoryType = GeoComClient.GeoComTypes.SCN_MEMORY_TYPE.SCN_INTMEMORY;
        /// <summary>
        /// ScanFreqType, ScanMinDistance and ScanMaxDistance keep their defaults (the enum's zero
        /// value and 0.0) until SetScanOptions is called.
        /// </summary>
        GeoComClient.GeoComTypes.SCN_SCAN_RATE_TYPE ScanFreqType;
        double ScanMinDistance;
        double ScanMaxDistance;
        double ScanHorzResolution = 0.5;
        double ScanVertResolution = 0.5;
        string ScanDeviceFileName = null;

        /// <summary>
        /// Shared by BeginScan's thread, the waiter task and EndScan; pw_waiting keeps the poll
        /// loop going, and pw_doneabort or pw_donefail makes _TransferProgress return false.
        /// </summary>
        procWaitStatus eScanWaiting = procWaitStatus.pw_donesuccess;
        /// <summary>
        /// True from the start of RunAutoScanWaiter until the end of its task body; BeginScan spins
        /// on it.
        /// </summary>
        bool bScanWaiterRunning = false;
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AlrinorTotalStationScanning");

        public AlrinorTotalStationScanning() { }

        public void SetParent(AlrinorMS50TotalStationAddIn _parent)
        {
            parent = _parent;
        }

        public override string GetScannerName()
        {
            return "";
        }

        /// <summary>
        /// Blocks the calling thread until the timer's first Elapsed event sets the event, so about
        /// ms milliseconds; the timer is then disposed, so it does not keep ticking.
        /// </summary>
        void InsertDelay(int ms)
        {
            AutoResetEvent loopWaiter = new AutoResetEvent(false);
            var waitTimer = new System.Timers.Timer(ms);
            waitTimer.Elapsed += (sender, args) =>
            {
                loopWaiter.Set();
            };
            waitTimer.Start();
            // Wait for the timer to exit.
            loopWaiter.WaitOne();
            waitTimer.Dispose();
        }

        public override bool InstrumentHasScannerSwitch() { return false; }
        // Filter parameters
        public override InstrumentAction GetGARSALIAFilterParameters()
        {
            // Created on first request and returned as the same instance after that.
            if (GARSALIALineScanFilter == null)
            {
                GARSALIALineScanFilter = new InstrumentAction(InstrumentAction.AcType.GARSALIALineScanFilter);
                GARSALIALineScanFilter.name = "Hexagon RDS Scanner Parameters";
            }

            return GARSALIALineScanFilter;
        }

        /// <summary>
        /// Always rejects the filter; nothing is stored.
        /// </summary>
        public override bool SetGARSALIAFilterParameters(InstrumentAction lineScanFilter)
        {
            return false;
        }

        public bool DefineScanRegion(out InstrumentAction region)
        {
            return DefineScanRegionAction(out region);
        }
        
        public override bool SetScanRegion(InstrumentAction region) { return false; }
        /// <summary>
        /// Copies only the values of the five range parameters that the incoming action holds,
        /// matched by name; any that are missing keep their current values, and button parameters
        /// are ignored. For example, an action holding only HzLeft = 10 changes HzLeft and leaves
        /// Distance, VUpper, HzRight and VLower as they were. It always returns true.
        /// </summary>
        public bool ProcessScanRegion(InstrumentAction region)
        {
            if (ScanRegion == null)
            {
                // Builds ScanRegion first so that the destination lookups below have parameters to
                // write into.
                InstrumentAction tempRegion;
                DefineScanRegionAction(out tempRegion);
            }

            // Copy settings from received action into our current region action.
            var sourceDistance = region.GetParameterByName("Distance") as ActionParamDoubleWithRange;
            // The "as" cast gives null for a parameter that is missing or of another type, so that
            // name is skipped.
            if (sourceDistance != null)
            {
                var dest = ScanRegion.GetParameterByName("Distance") as ActionParamDoubleWithRange;
                dest.value = sourceDistance.value;
            }

            var sourceHzLeft = region.GetParameterByName("HzLeft") as ActionParamDoubleWithRange;
            if (sourceHzLeft != null)
            {
                var dest = ScanRegion.GetParameterByName("HzLeft") as ActionParamDoubleWithRange;
                dest.value = sourceHzLeft.value;
            }

            var sourceVUpper = region.GetParameterByName("VUpper") as ActionParamDoubleWithRange;
            if (sourceVUpper != null)
            {
                var dest = ScanRegion.GetParameterByName("VUpper") as ActionParamDoubleWithRange;
                dest.value = sourceVUpper.value;
            }
            var sourceHzRight = region.GetParameterByName("HzRight") as ActionParamDoubleWithRange;
            if (sourceHzRight != null)
            {
                var dest = ScanRegion.GetParameterByName("HzRight") as ActionParamDoubleWithRange;
                dest.value = sourceHzRight.value;
            }

            var sourceVLower = region.GetParameterByName("VLower") as ActionParamDoubleWithRange;
            if (sourceVLower != null)
            {
                var dest = ScanRegion.GetParameterByName("VLower") as ActionParamDoubleWithRange;
                dest.value = sourceVLower.value;
            }

            return true;
        }


        /// <summary>
        /// Creates the window once: Distance defaults to 50 m within 0 to 2500, the four angles
        /// default to 0 within 0 to 360, and three buttons are placed between them. Later calls
        /// return the same instance unchanged.
        /// </summary>
        bool DefineScanRegionAction(out InstrumentAction region)
        {
            if (ScanRegion == null)
            {
                ScanRegion = new InstrumentAction(InstrumentAction.AcType.ScanWindow);
                ScanRegion.parameters.Add(new ActionParamDoubleWithRange("Distance", 50, 0, 2500, InstrumentActionParameter.UnitType.length_meter));
                ScanRegion.parameters.Add(new ActionParamButton("ReadDistance"));
                ScanRegion.parameters.Add(new ActionParamDoubleWithRange("HzLeft", 0, 0, 360, InstrumentActionParameter.UnitType.angle));
                ScanRegion.parameters.Add(new ActionParamDoubleWithRange("VUpper", 0, 0, 360, InstrumentActionParameter.UnitType.angle));
                ScanRegion.parameters.Add(new ActionParamButton("ReadAndSetLeft"));
                ScanRegion.parameters.Add(new ActionParamDoubleWithRange("HzRight", 0, 0, 360, InstrumentActionParameter.UnitType.angle));
                ScanRegion.parameters.Add(new ActionParamDoubleWithRange("VLower", 0, 0, 360, InstrumentActionParameter.UnitType.angle));
                ScanRegion.parameters.Add(new ActionParamButton("ReadAndSetRight"));
            }
            region = ScanRegion;
            return true;
        }

        /// <summary>
        /// Reads the current values out of ScanRegion, so it assumes the region has been built;
        /// BeginScan checks this before calling it.
        /// </summary>
        void GetScanRegionValues(out double regionHzLeft, out double regionVUpper, out double regionHzRight, out double regionVLower, out double distanceInMeters)
        {
            var actDistance = ScanRegion.GetParameterByName("Distance") as ActionParamDoubleWithRange;
            distanceInMeters = actDistance.value;
            var pHzLeft= ScanRegion.GetParameterByName("HzLeft") as ActionParamDoubleWithRange;
            regionHzLeft = pHzLeft.value;
            var pVUpper = ScanRegion.GetParameterByName("VUpper") as ActionParamDoubleWithRange;
            regionVUpper = pVUpper.value;
            var pHzRight = ScanRegion.GetParameterByName("HzRight") as ActionParamDoubleWithRange;
            regionHzRight = pHzRight.value;
            var pVLower = ScanRegion.GetParameterByName("VLower") as ActionParamDoubleWithRange;
            regionVLower = pVLower.value;
        }

        /// <summary>
        /// Stores the options for the next BeginScan without checking them; minDist and maxDist go
        /// to the device as its distance filter.
        /// </summary>
        public void SetScanOptions(GeoComClient.GeoComTypes.SCN_MEMORY_TYPE memType,
                                    GeoComClient.GeoComTypes.SCN_SCAN_RATE_TYPE freq,
                                    double HzRes, double VertRes, double minDist, double maxDist)
        {
            ScanMemoryType = memType;
            ScanFreqType = freq;
            ScanHorzResolution = HzRes;
            ScanVertResolution = VertRes;
            ScanMinDistance = minDist;
            ScanMaxDistance = maxDist;
        }

        public override NTransform GetGraphicViewCameraTransform()
        {
            throw new NotSupportedException();
        }

        // Register CS Host Event Handler
        public override void RegisterScannerEventHandler(ScannerHostEventHandlers handler)
        {
            _hostScanningEventHandlers = handler;
        }
        public override void ChangeSettings()
        {
            throw new NotSupportedException();
        }


        public override bool MeasureScannerPosition()
        {
            return false;
        }

        public override bool CanAcceptBeginEndScanCommands()
        {
            // Not async yet.
            return false;
        }

        /// <summary>
        /// Progress callback for TransferFile: it shows "Transferring Block: n of m" on the HUD and
        /// returns false once EndScan or a failed waiter has set the status, true otherwise.
        /// </summary>
        bool _TransferProgress(uint blockNumber, uint numOfBlocks)
        {
            string msg = String.Format("Transferring Block: {0} of {1}", blockNumber, numOfBlocks);
            parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.information, msg);
            if (eScanWaiting == procWaitStatus.pw_doneabort || eScanWaiting == procWaitStatus.pw_donefail)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Returns false at once when no region has been defined, without raising start or stop
        /// events; otherwise OnScanStarted and OnScanStopped bracket the whole scan, even when an
        /// exception is caught.
        /// </summary>
        public override bool BeginScan()
        {
            bool retVal = false;

            if (ScanRegion != null)
            {
                OnScanStarted();
                // Gather region bounds
                double regionHzLeft;
                double regionVUpper;
                double regionHzRight;
                double regionVLower;
                double distanceInMeters;

                GetScanRegionValues(out regionHzLeft, out regionVUpper, out regionHzRight, out regionVLower, out distanceInMeters);
                // Corners go clockwise from upper left, all at the same distance. For example,
                // HzLeft 10, HzRight 40, VUpper 80, VLower 100 and distance 50 give (50,10,80),
                // (50,40,80), (50,40,100), (50,10,100).
                List<GARSALIA.Core.NVectorSpheric> region = new List<NVectorSpheric>();

                // Upper Left
                region.Add(new NVectorSpheric(distanceInMeters, regionHzLeft, regionVUpper));
                // Upper Right
                region.Add(new NVectorSpheric(distanceInMeters, regionHzRight, regionVUpper));
                // Lower Right
                region.Add(new NVectorSpheric(distanceInMeters, regionHzRight, regionVLower));
                // Lower Left
                region.Add(new NVectorSpheric(distanceInMeters, regionHzLeft, regionVLower));

                try
                {
                    // Starts a region-type scan with the stored memory, rate, resolution and
                    // distance options; the call returns once the scan has started, and progress
                    // is followed by the waiter.
                    retVal = parent.Device.BeginRegionScan(region, GeoComClient.GeoComTypes.SCN_SCAN_DEF_TYPE.SCN_DEF_REG, ScanMemoryType, ScanFreqType,
                                                            ScanHorzResolution, ScanVertResolution, ScanMinDistance, ScanMaxDistance);
                    if (retVal)
                    {
                        // Start separate 'auto' thread to look at our scanner progress 
                        RunAutoScanWaiter();
                        // Wait here until the background waiter has finished. EndScan sets eABORTED,
                        // and RunAutoScanWaiter then exits its loop and replaces it with eSUCCEEDED
                        // or eFAILED once it has asked for the file name; an EndScan after that
                        // leaves eABORTED, which stops the transfer below. This depends on
                        // RunAutoScanWaiter having marked itself running before this check, which
                        // it does synchronously before its first await.
                        while(bScanWaiterRunning)
                        {
                            // Polls every 100 ms and blocks the calling thread for the length of
                            // the scan.
                            InsertDelay(100);
                        }

                        // Retrieve transfer this scan filename somehow (or allow full path)                    
                        if (ScanDeviceFileName != null)
                        {
                            // Get local tmp folder
                            string directoryPath = Path.GetTempPath();
                            // Use the Name of the .sdb for our own local file
                            string fileName = Path.GetFileName(ScanDeviceFileName);

                            // This should be for our temporary file - 
                            string localPath = directoryPath + fileName;

                            // The connection type is passed on so that TransferFile can handle
                            // cable and TCP links differently.
                            bool isTcpConnected = parent.Device.IsTcpConnection();

                            GeoComClient.GeoComTypes.FTR_DEVICETYPE dTarget;
                            // The file is read back from the memory it was written to: internal
                            // memory maps to INTERNAL, and any other memory type maps to MEMCARD.
                            if ( ScanMemoryType == GeoComClient.GeoComTypes.SCN_MEMORY_TYPE.SCN_INTMEMORY)
                                dTarget = GeoComClient.GeoComTypes.FTR_DEVICETYPE.INTERNAL;
                            else
                                dTarget = GeoComClient.GeoComTypes.FTR_DEVICETYPE.MEMCARD;

                            // The local copy keeps the device file's name inside the temp folder,
                            // e.g. device file scan1.sdb becomes <temp>\scan1.sdb; GetTempPath
                            // ends with a separator, so plain concatenation gives a valid path.
                            retVal = parent.Device.TransferFile(dTarget, GeoComClient.GeoComTypes.FTR_FILETYPE.FTR_FILETYPE_ROCEXEFORMAT, 
                                                                fileName, localPath, isTcpConnected, _TransferProgress);
                            if ( retVal )
                            {
                                AlrinorScanningSDK sdk = new AlrinorScanningSDK();
                                // Convert local SDB to Pts
                                if (sdk.ConvertAlrinorSDBtoPTS(directoryPath, localPath, ""))
                                {
                                    // The converter is expected to write next to the input with
                                    // the same base name, so scan1.sdb is read back as scan1.pts.
                                    string ptsFileName = Path.GetFileNameWithoutExtension(localPath) + ".pts";
                                    string filePath = directoryPath + ptsFileName;
                                    AlrinorPointProcessor alrinorProcessor = new AlrinorPointProcessor();
                                    NScannedPointCloud pointData = null;
                                    if(alrinorProcessor.LoadScanPts(filePath, out pointData))
                                    {
                                        // A loaded cloud with no points is reported on the HUD
                                        // instead of being sent to the host.
                                        if ( pointData.HasData())
                                        {
                                            Measurement measurement = new Measurement();
                                            measurement.scanInfo = new ScanInfo();
                                            measurement.cloudData = pointData;

                                            // Delegate this to our Ui that we have point cloud to view
                                            OnData(measurement);
                                        }
                                        else
                                            parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "Cloud without data.  Check distance filter settings.");
                                    } // loaded debug file
                                    // Clean our temporary scan file and debug .pts
                                    File.Delete(filePath);
                                } // temp sdb converts
                                // The local copy is deleted whenever the transfer succeeded,
                                // whether or not conversion worked; the .pts file is deleted only
                                // when conversion reported success.
                                File.Delete(localPath);
                            }           // file Transfers

                        }               // has data filename
                        else
                            retVal = false;                        
                    }     //Began scanning
                    // Didn't start scanning - SCN_E_ACTIVE
                    else if (parent.Device.LastGeoComResult != (short)GeoComClient.GeoComTypes.RC.SCN_E_ACTIVE)
                    {
                        // A scan that is already active (SCN_E_ACTIVE) is not reported; any other
                        // start failure is shown through the device's error notification.
                        parent.Device.NotifyLastGeoComError();
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are only logged at debug level and turned into a false result;
                    // OnScanStopped below still runs.
                    logger.Debug("BeginScan: ", ex);
                    retVal = false;
                }

                OnScanStopped();
            }

            return retVal;
        }

        /// <summary>
        /// Can run on another thread while BeginScan is blocked, and is also called by the waiter
        /// itself on a TPS error.
        /// </summary>
        public override bool EndScan()
        {
            // The status below is set whatever the abort returns, so the local wait and transfer
            // stop even if the device rejects the abort.
            bool retVal = parent.Device.AbortScan();
            
            // Signal to blocking start thread that we have adjusted and the command is complete.
            eScanWaiting = procWaitStatus.pw_doneabort;

            return retVal;
        }

        public override bool HasGraphicViewCameraTransform() { return false; }

        // Triggers
        public void OnScannerSwitchedOn() { _hostScanningEventHandlers?.OnScannerSwitchedOn(); }

        public void OnScannerSwitchedOff() { _hostScanningEventHandlers?.OnScannerSwitchedOff(); }

        public void OnScanStarted() { _hostScanningEventHandlers?.OnScanStarted(); }

        public void OnScanStopped() { _hostScanningEventHandlers?.OnScanStopped(); }
        /// <summary>
        /// Forwards to the host's OnMeasurement; BeginScan calls it once per scan that yields a
        /// non-empty cloud.
        /// </summary>
        public void OnData(Measurement data) { _hostScanningEventHandlers?.OnMeasurement(data); }

        public void OnUpdate(Measurement data) { _hostScanningEventHandlers?.OnUpdate(data); }
        /// <summary>
        /// Being async void, this cannot be awaited by BeginScan, so completion is signalled only
        /// through bScanWaiterRunning and eScanWaiting.
        /// </summary>
        private async void RunAutoScanWaiter()
        {
            // These must be set before the await. BeginScan's wait loop starts right after this
            // call returns, and it would fall straight through if the waiter were not yet marked
            // running; the loop below would not run if the status were still eSUCCEEDED from an
            // earlier run.
            eScanWaiting = procWaitStatus.pw_waiting;
            bScanWaiterRunning = true;

            await Task.Run(() =>
            {
                try
                {
                    // Loop while we are scanning.
                    bool bScannCompleted = false;
                    int retries = 0;
                    // The loop ends when the scan reaches 100 percent, on a TPS error, after three
                    // failed progress reads in a row, or when EndScan moves the status away from
                    // pw_waiting.
                    while (bScannCompleted == false && eScanWaiting == procWaitStatus.pw_waiting)
                    {
                        double currPerc;
                        if (parent.Device.GetScanProgress(out currPerc))
                        {
                            // The device reports a percentage, which is divided by 100 for the P1
                            // format; 42.5 is shown as 42.5 % with one decimal.
                            string csDisplayMessage = string.Format("{0}: {1:P1}", "Scan Progress", currPerc / 100.00);
                            parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.information, csDisplayMessage);

                            if (currPerc >= 100.0)
                            {
                                // At 100 percent the device is given up to 4000 ms to finish
                                // writing before the file name is asked for.
                                parent.Device.WaitForScanCompletion(4000);// 4 seconds
                                bScannCompleted = true;
                            }
                            // Resetting after each successful read means only consecutive failures
                            // count toward the limit of three.
                            retries = 0;
                        }
                        else
                        {
                            // Properly notify user of TPS error
                            if (parent.Device.LastGeoComResult == (short)GeoComClient.GeoComTypes.RC.TPS_CALC_STARTED)
                            {
                                // A TPS_CALC_STARTED result is shown to the user, and the scan is
                                // aborted through EndScan, which also sets the abort status.
                                parent.Device.NotifyLastGeoComError();
                                this.EndScan();
                                bScannCompleted = true;
                            }
                            else
                            {
                                // Keep trying 
                                if (++retries == 3)
                                    bScannCompleted = true;
                            }
                        }
                    }
                    // Check If the scan file is valid
                    // and in BB21 device mode get filename.
                    ScanDeviceFileName = null;
                    // The final status comes only from this query, so it runs and replaces any
                    // abort status even after a retry limit or abort; a true result with a name is
                    // what lets BeginScan go on to the transfer.
                    if (!parent.Device.GetScanDataFileName(out ScanDeviceFileName))
                    {
                        eScanWaiting = procWaitStatus.pw_donefail;
                    }
                    else
                    {
                        // Allows quantum to resume as expected
                        eScanWaiting = procWaitStatus.pw_donesuccess;
                    }
                }
                catch (Exception ex)
                {
                    logger.Debug("RunAutoScanWaiter: ", ex);
                    // On any exception the host gets a measureStopped HUD message and the status
                    // is marked as failed.
                    parent.SendHUDStatusMsg(hudStatusType.measureStopped);
                    eScanWaiting = procWaitStatus.pw_donefail;
                }
                // Cleared on both the normal and the exception path inside the task, which
                // releases BeginScan's wait loop.
                bScanWaiterRunning = false;
            });
        }
    } // class AlrinorTotalStationScanning
}
