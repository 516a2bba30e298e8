/*
 * Drives a total station on behalf of the host: it turns Cartesian targets into instrument angles,
 * runs ATR target searches, switches ATR, changes face, and reads or writes the power search
 * window. The host edits drive and search settings through Can/Set/Get method pairs. These pairs
 * lazily build the cached driveToPoint and targetSearch actions and copy values into them by
 * parameter name. Every device call goes through parent.Device, so SetParent must run first.
 * RegisterDriveEventHandler must run before DriveToPoint, which reports completion through that
 * handler. DoTargetSearch blocks by polling eSearchWaiting, which a background task or
 * AbortTargetSearch sets.
 */
using GeoComClient.GeoComTypes;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;


namespace GARSALIA.Instruments.AlrinorMS50TotalStationAddIn
{
    class AlrinorTotalStationDriving: DriveAddInView
    {
        /// <summary>
        /// Stored by RegisterDriveEventHandler and used only by DriveToPoint to report completion;
        /// if nothing has been registered, that call dereferences null.
        /// </summary>
        DriveHostEventHandlers _hostEventHandler;
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("AlrinorTotalStationDriving");
        /// <summary>
        /// Shared between the DoTargetSearch polling loop, the background search task and
        /// AbortTargetSearch; whichever of the last two writes last decides what DoTargetSearch
        /// returns.
        /// </summary>
        public procWaitStatus eSearchWaiting=procWaitStatus.pw_donesuccess;
        /// <summary>
        /// Set by SetParent; nearly every method dereferences it to reach Device, the HUD and the
        /// probing interface.
        /// </summary>
        AlrinorMS50TotalStationAddIn parent;

        /// <summary>
        /// Blocks the calling thread for about ms milliseconds: the timer's Elapsed handler runs on
        /// a pool thread and signals the event that WaitOne is waiting on.
        /// </summary>
        void InsertDelay(int ms)
        {
            AutoResetEvent waiter = new AutoResetEvent(false);

            System.Timers.Timer delayTimer = new System.Timers.Timer(ms);
            delayTimer.Elapsed += (sender, args) =>
            {
                waiter.Set();
            };

            delayTimer.Start();
            waiter.WaitOne();

            delayTimer.Dispose();
        }

        public override void RegisterDriveEventHandler(DriveHostEventHandlers handler)
        {
            _hostEventHandler = handler;
        }

        public override bool IsPowerLockEnabled()
        {
            return false;
        }

        public void SetParent(AlrinorMS50TotalStationAddIn _parent)
        {
            this.parent = _parent;
        }


        public override bool HasVideoDrive()
        {
            // Video driving is offered only when the device reports a Nova series instrument.
            return (this.parent.Device.IsNovaSeries());
        }

        public override bool PopVideoDrive()
        {
            this.parent.PopVlcGui();
            return true;
        }

        //Drive To Point----------------------------------------------
        void CreateDriveParameters()
        {
            // Builds the cached action only once, so later calls keep whatever values
            // SetDriveParameters has written into it. The Fine Adjust flag exists only on
            // ATR-capable devices, so the list holds zero or one parameter.
            if (this.driveToPoint == null)
            {
                driveToPoint = new InstrumentAction(InstrumentAction.AcType.DriveToPoint);
                driveToPoint.name = "Alrinor PositionTo";

                if (parent.Device.HasAtr())
                {
                    var fineAdjustParam = new ActionParamBool("Fine Adjust", true);
                    driveToPoint.parameters.Add(fineAdjustParam);
                }
            }
        }

        public override bool CanDriveToPoint(out InstrumentAction driveToPointParams)
        {
            CreateDriveParameters();

            // Hands the host a new action filled with the cached name and parameters rather than
            // the cached action object itself.
            driveToPointParams = new InstrumentAction(InstrumentAction.AcType.DriveToPoint);
            driveToPointParams.name = driveToPoint.name;
            foreach (InstrumentActionParameter ad in driveToPoint.parameters)
            {
                driveToPointParams.parameters.Add(ad);
            }

            return true;
        }

        public override bool SetDriveParameters(InstrumentAction driveToPointParameters)
        {
            CreateDriveParameters();

            driveToPoint.name = driveToPointParameters.name;
            foreach (InstrumentActionParameter ad in driveToPointParameters.parameters)
            {
                // Values are copied onto the cached parameters matched by name, so the cache keeps
                // its own parameter objects and only their values change.
                driveToPoint.GetParameterByName(ad.name).SetEqualTo(ad);
            }

            return true;
        }

        public override InstrumentAction GetDriveParameters()
        {
            CreateDriveParameters();

            return driveToPoint;
        }

        // make sure we are ready for drive to point.
        public override bool PrepareForDrivenMeasurement()
        {
            // Switches to the "Single Point" profile. Only an AlrinorTotalStationProbing interface
            // is told about the change; any other probing interface is left alone. Returns false
            // if the profile could not be set.
            if (parent.SetActiveAcProfile("Single Point"))
            {
                (this.parent.GetProbingInterface() as AlrinorTotalStationProbing)?.OnMeasureProfileChange("Single Point");
                return true;
            }
            return false;
        }


        // drive the TPS to the point provided in driven window and return true if success.
        public override bool DriveToPoint(InstrumentAction driveToPointParams, NVector driveToPoint)
        {
            logger.Debug(">>>>>>>>>>>In DriveToPoint");
            // Saves the previous target before anything else, even if this drive later fails.
            // After a successful call, lastDrivenPoint holds the point driven to before this one.
            this.lastDrivenPoint = this.currentDrivePoint;
            // Without ATR the action has no Fine Adjust parameter, so the cast yields null and
            // fine adjustment defaults to false.
            bool fineAdjust = (driveToPointParams.GetParameterByName("Fine Adjust") as ActionParamBool)?.value ?? false;

            NVectorSpheric targetDHV;
            // A zero-length vector has no direction, so the drive is reported to the host as
            // failed and the instrument is not moved.
            if (!SetDriveDHVfromXYZ(driveToPoint, out targetDHV))
            {
                parent.SendHUDStatusMsg(hudStatusType.error);
                this._hostEventHandler.OnDriveToPointCompleted(false);
                return false;
            }

            parent.SendHUDStatusMsg(hudStatusType.driving); // server app will change to measuring

            // theta is the horizontal angle, already mirrored and wrapped by SetDriveDHVfromXYZ;
            // phi is the vertical angle.
            parent.Device.SetOutAngles(targetDHV.theta, targetDHV.phi);

            // Fine adjustment is skipped while reflectorless targeting is active, in line with
            // TogglePowerLock, which refuses ATR in that mode.
            if (fineAdjust && !this.parent.Device.IsReflectorlessActive())
            {
                this.parent.Device.PerformFineAdjust();
            }

            // Recorded only on the success path, so a failed conversion leaves currentDrivePoint
            // unchanged.
            this.currentDrivePoint = driveToPoint;

            this.parent.ModelUpdate(targetDHV);

            parent.SendHUDStatusMsg(hudStatusType.ready);
            this._hostEventHandler.OnDriveToPointCompleted(true);
            return true;
        }

        //this is used by plugin hud to reset alrinor compensator in case of compensation error
        public override bool GetLastDrivenPoint(out NVector _lastDrivenPt)
        {
            // Returns false while no earlier drive target has been recorded.
            _lastDrivenPt = this.lastDrivenPoint;
            if (this.lastDrivenPoint == null)
                return false;
            return true;
        }

        /// <summary>
        /// SetCartesian fills dhv before the length check, so dhv holds the converted values even
        /// when the method returns false.
        /// </summary>
        public bool SetDriveDHVfromXYZ(NVector xyz, out NVectorSpheric dhv)
        {
            dhv = new NVectorSpheric();
            dhv.SetCartesian(xyz);
            if (xyz.Length() <= 0)
                return false;

            // Example: theta 30 becomes 330. Theta 0 becomes 360 and stays 360, because the loops
            // below only subtract when the value is above 360.
            dhv.theta = 360 - dhv.theta; // Alrinor takes left as positive and our DHV is right

            while (dhv.theta > 360) dhv.theta -= 360;
            while (dhv.theta < 0) dhv.theta += 360;
            while (dhv.phi > 360) dhv.phi -= 360;
            while (dhv.phi < 0) dhv.phi += 360;

            return true;
        }
        #region Target Search

        public override bool AbortDriveTo()
        {
            // The HUD is set back to ready whatever PerformFullAbort returns.
            var ret = this.parent.Device.PerformFullAbort();
            parent.SendHUDStatusMsg(hudStatusType.ready);
            return ret;
        }

        void CreateTargetSearchParameters()
        {
            // Built once. The device reports its ATR search window in radians; the values are
            // shown in degrees and limited to the range 5 to 60.
            if (this.targetSearch == null)
            {
                targetSearch = new InstrumentAction(InstrumentAction.AcType.TargetSearch);
                targetSearch.name = "Find Target";

                parent.Device.GetATRSearchWindow(out double hzWindow, out double vtWindow);
                hzWindow = UnitOfAngle.Convert(hzWindow, UnitOfAngle.UnitType.Radian, UnitOfAngle.UnitType.Degree);
                vtWindow = UnitOfAngle.Convert(vtWindow, UnitOfAngle.UnitType.Radian, UnitOfAngle.UnitType.Degree);

                var atrHzSearchParam = new ActionParamDoubleWithRange("ATR Hz Search", hzWindow, 5, 60, InstrumentActionParameter.UnitType.angle);
                var atrVertSearchParam = new ActionParamDoubleWithRange("ATR Vert Search", vtWindow, 5, 60, InstrumentActionParameter.UnitType.angle);

                targetSearch.parameters.Add(atrHzSearchParam);
                targetSearch.parameters.Add(atrVertSearchParam);

                // The power search window controls are only added when the probing interface is a
                // AlrinorTotalStationProbing.
                if (this.parent.GetProbingInterface() is AlrinorTotalStationProbing)
                {
                    // A string parameter with an empty value, named "Define Search Window", placed
                    // ahead of the power search window parameters.
                    var region = new ActionParamString("", false);
                    region.name = "Define Search Window";
                    targetSearch.parameters.Add(region);

                    // The window parameters are added flat into targetSearch so that
                    // SetTargetSearchParameters and ProcessPowerSearchWindow can later find them
                    // by name.
                    this.DefinePowerSearchWindowAction(out InstrumentAction act);
                    targetSearch.parameters.AddRange(act.parameters);
                }

            }
        }

        public override bool CanDoTargetSearch(out InstrumentAction targetSearchParams)
        {
            CreateTargetSearchParameters();

            targetSearchParams = new InstrumentAction(InstrumentAction.AcType.TargetSearch);
            targetSearchParams.name = targetSearch.name;
            foreach (InstrumentActionParameter ad in targetSearch.parameters)
            {
                targetSearchParams.parameters.Add(ad);
            }

            return true;
        }

        public override bool SetTargetSearchParameters(InstrumentAction targetSearchParams)
        {
            CreateTargetSearchParameters();

            targetSearch.name = targetSearchParams.name;
            foreach (InstrumentActionParameter ad in targetSearchParams.parameters)
            {
                targetSearch.GetParameterByName(ad.name).SetEqualTo(ad);
            }

            // Sends the window to the device. Its result is ignored and this method still returns
            // true. When the probing interface is not AlrinorTotalStationProbing, the window
            // parameters are absent, so the call returns false without contacting the device.
            this.ProcessPowerSearchWindow(targetSearch);
            return true;
        }

        public override InstrumentAction GetTargetSearchParameters()
        {
            CreateTargetSearchParameters();

            return targetSearch;
        }


        #region NEW_ASYNC

        public override bool DoTargetSearch(InstrumentAction targetSearchParams)
        {
            // no search when reflectorless is active or ATR is off
            if (this.parent.Device.IsReflectorlessActive() || !this.parent.Device.IsAtrActive())
                return true;

            parent.SendHUDStatusMsg(hudStatusType.searching);  // server app will change to measuring
            // Set to waiting before the task starts so the loop below waits for its first result.
            // The loop rechecks about every 100 ms until the task or AbortTargetSearch changes the
            // value; an abort makes this method return false.
            this.eSearchWaiting = procWaitStatus.pw_waiting;
            RunTargetSearchAsync();
            while (this.eSearchWaiting == procWaitStatus.pw_waiting)
                InsertDelay(100);

            return this.eSearchWaiting == procWaitStatus.pw_donesuccess;
        }

        public override bool AbortTargetSearch()
        {
            var ret = this.parent.Device.PerformFullAbort();
            parent.SendHUDStatusMsg(hudStatusType.ready); 
            // Setting doneabort releases the polling loop in DoTargetSearch.
            this.eSearchWaiting = procWaitStatus.pw_doneabort;
            return ret;
        }

        /// <summary>
        /// Just start the search, this function returns immediatly
        /// </summary>
        private async void RunTargetSearchAsync()
        {
            // assume that awaited task cannot throw an exception
            await Task.Run(() =>
            {
                // RequestATRSearch blocks until the search finishes, so it runs on a pool thread.
                // Any exception it throws becomes pw_donefail plus an error HUD message, which
                // still releases the waiting loop.
                try
                {
                    bool bGood = false;
                    bGood = this.parent.Device.RequestATRSearch(true /* wait for finish */);
                    parent.SendHUDStatusMsg(bGood ? hudStatusType.ready : hudStatusType.error);
                    this.eSearchWaiting = bGood ? procWaitStatus.pw_donesuccess : procWaitStatus.pw_donefail;
                }
                catch (Exception)
                {
                    parent.SendHUDStatusMsg(hudStatusType.error);
                    this.eSearchWaiting = procWaitStatus.pw_donefail;
                }
            });
        }

        #endregion

        #endregion

        #region Power Lock

        public override bool HasPowerLock(out string powerLockName)
        {
            // No power lock is advertised here, yet TogglePowerLock still switches ATR on or off
            // when it is called.
            powerLockName = null;
            return false;
        }

        public override bool TogglePowerLock(bool powerLockOn)
        {
            // In reflectorless mode ATR is refused and the user is told why; otherwise the
            // device's result is returned.
            if (this.parent.Device.IsReflectorlessActive())
            {
                parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.information, "ATR ignored during Reflectorless targeting.");
                return false;
            }
            return this.parent.Device.SetAtrState(powerLockOn);
        }

        #endregion


        #region Change Face
        public override bool CanChangeFace(out string changeFaceName)
        {
            changeFaceName = "Change Face";
            return true;
        }

        public override bool ChangeFace()
        {
            parent.SendHUDStatusMsg(hudStatusType.changingFace);

            bool bRet = this.parent.Device.ReverseFace();

            // The HUD returns to ready with an empty message whether or not ReverseFace succeeded.
            parent.SendHUDStatusMsgwGenStatStrg(hudStatusType.ready, "");

            return bRet;
        }
        #endregion

        #region Power search window action
        /// <summary>
        /// Builds a SearchWindow action with an enable flag followed by two corners, each made of a
        /// horizontal angle, a vertical angle and a read button. The values are then filled from
        /// the device. Returns true even if reading fails, in which case every value stays at 0.
        /// </summary>
        public bool DefinePowerSearchWindowAction(out InstrumentAction region)
        {
            region = new InstrumentAction(InstrumentAction.AcType.SearchWindow);
            region.parameters.Add(new ActionParamBool("Enable", false));

            region.parameters.Add(new ActionParamDoubleWithRange("HzLeft", 0.0, 0.0, 360.0, InstrumentActionParameter.UnitType.angle));
            region.parameters.Add(new ActionParamDoubleWithRange("VUpper", 0.0, 0.0, 360.0, InstrumentActionParameter.UnitType.angle));
            region.parameters.Add(new ActionParamButton("ReadAndSetLeft"));
            region.parameters.Add(new ActionParamDoubleWithRange("HzRight", 0.0, 0.0, 360.0, InstrumentActionParameter.UnitType.angle));
            region.parameters.Add(new ActionParamDoubleWithRange("VLower", 0.0, 0.0, 360.0, InstrumentActionParameter.UnitType.angle));
            region.parameters.Add(new ActionParamButton("ReadAndSetRight"));

            UpdatePowerSearchWindowFromDevice(region);

            return true;
        }

        /// <summary>
        /// The device describes the area as centre and range in radians; here it becomes two
        /// corners in degrees. Example: centre Hz 10 and range 40 give a left value of -10 before
        /// UnwrapAngle360 and a right value of 30. Centre V 90 and range 20 give an upper value of
        /// 80 and a lower value of 100, with no wrapping.
        /// </summary>
        bool UpdatePowerSearchWindowFromDevice(InstrumentAction region)
        {
            bool bRet = false;

            if (this.parent.Device.GetPowerSearchArea(out AUT_SEARCH_AREA searchArea))
            {
                searchArea.dRangeV = UnitOfAngle.Convert(searchArea.dRangeV, UnitOfAngle.UnitType.Radian, UnitOfAngle.UnitType.Degree);
                searchArea.dCenterV = UnitOfAngle.Convert(searchArea.dCenterV, UnitOfAngle.UnitType.Radian, UnitOfAngle.UnitType.Degree);
                searchArea.dCenterHz = UnitOfAngle.Convert(searchArea.dCenterHz, UnitOfAngle.UnitType.Radian, UnitOfAngle.UnitType.Degree);
                searchArea.dRangeHz = UnitOfAngle.Convert(searchArea.dRangeHz, UnitOfAngle.UnitType.Radian, UnitOfAngle.UnitType.Degree);

                double hzLeft = searchArea.dCenterHz - searchArea.dRangeHz / 2;
                hzLeft = hzLeft.UnwrapAngle360();

                double hzRight = searchArea.dCenterHz + searchArea.dRangeHz / 2;
                hzRight = hzRight.UnwrapAngle360();

                double vUp = (searchArea.dCenterV - searchArea.dRangeV / 2);

                double vLow = (searchArea.dCenterV + searchArea.dRangeV / 2);

                // Each parameter is written only if it is present and has the expected type, so an
                // action missing some of these names is still filled as far as possible.
                var enableParam = region.GetParameterByName("Enable") as ActionParamBool;
                if(enableParam!=null)
                    enableParam.value = searchArea.bEnabled;

                var hzLeftParam = region.GetParameterByName("HzLeft") as ActionParamDoubleWithRange;
                if (hzLeftParam != null)
                    hzLeftParam.value = hzLeft;

                var vUpperParam = region.GetParameterByName("VUpper") as ActionParamDoubleWithRange;
                if (vUpperParam != null)
                    vUpperParam.value = vUp;

                var hzRightParam = region.GetParameterByName("HzRight") as ActionParamDoubleWithRange;
                if (hzRightParam != null)
                    hzRightParam.value = hzRight;

                var vLowerParam = region.GetParameterByName("VLower") as ActionParamDoubleWithRange;
                if (vLowerParam != null)
                    vLowerParam.value = vLow;

                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Returns false without contacting the device if any of the five parameters is missing or
        /// has the wrong type.
        /// </summary>
        public bool ProcessPowerSearchWindow(InstrumentAction region)
        {
            if (!(region.GetParameterByName("HzLeft") is ActionParamDoubleWithRange hzLeftParam) || !(region.GetParameterByName("HzRight") is ActionParamDoubleWithRange hzRightParam)
                || !(region.GetParameterByName("VUpper") is ActionParamDoubleWithRange vUpperParam) || !(region.GetParameterByName("VLower") is ActionParamDoubleWithRange vLowerParam)
                || !(region.GetParameterByName("Enable") is ActionParamBool enableParam))
                return false;
            double hzLeft = hzLeftParam.value;
            double hzRight = hzRightParam.value;
            double vUp = vUpperParam.value;
            double vLow = vLowerParam.value;
            bool bEnable = enableParam.value;


            var searchArea = new AUT_SEARCH_AREA();

            searchArea.bEnabled = bEnable;
            // Example: left 350 and right 30 give -320; adding 360 gives a range of 40, and the
            // centre is 350 + 20 = 370 before UnwrapAngle360. The vertical range is lower minus
            // upper and is not wrapped, so a lower value smaller than the upper value gives a
            // negative range.
            searchArea.dRangeHz = hzRight - hzLeft;
            if (searchArea.dRangeHz < 0)
            {
                searchArea.dRangeHz += 360; //left right switched.
            }
            searchArea.dRangeV = vLow - vUp;

            searchArea.dCenterHz = hzLeft + searchArea.dRangeHz / 2;
            searchArea.dCenterHz = searchArea.dCenterHz.UnwrapAngle360();

            searchArea.dCenterV = vUp + searchArea.dRangeV / 2;

            // Conversion to radians happens only after the centre has been computed and wrapped in
            // degrees, because the 360 wrap above is done in degrees.
            searchArea.dRangeV = UnitOfAngle.Convert(searchArea.dRangeV, UnitOfAngle.UnitType.Degree, UnitOfAngle.UnitType.Radian);
            searchArea.dCenterV = UnitOfAngle.Convert(searchArea.dCenterV, UnitOfAngle.UnitType.Degree, UnitOfAngle.UnitType.Radian);
            searchArea.dCenterHz = UnitOfAngle.Convert(searchArea.dCenterHz, UnitOfAngle.UnitType.Degree, UnitOfAngle.UnitType.Radian);
            searchArea.dRangeHz = UnitOfAngle.Convert(searchArea.dRangeHz, UnitOfAngle.UnitType.Degree, UnitOfAngle.UnitType.Radian);

            // The result comes straight from the device.
            return parent.Device.SetPowerSearchArea(searchArea);
        }

        #endregion


    }
}
