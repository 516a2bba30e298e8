/*
 * Simulates a probing instrument for the host. It offers four reflector targets, programmable
 * buttons and two acquisition profiles, and it fabricates measurements instead of reading
 * hardware. Measure dispatches on the profile name. "Single Point" waits the configured sample
 * time and sends one random or drifted point. "Spatial Scan" toggles a background loop that
 * appends spiral points to a shared Measurement and flushes it to the host. The fields ptScanLock,
 * isPtScanning and loopCheck coordinate that loop with the flushing tasks, and a handler must be
 * registered for any measurement to reach the host.
 */
using GARSALIA.Core;
using GARSALIA.Instruments;
using GARSALIA.Instruments.AddInView;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;

namespace GARSALIA.Instruments.FakeInstrumentAddIn
{
    internal class FakeProbing : ProbeAddInView
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("FakeProbing");

        /// <summary>
        /// Created by GetSelectableTargets. GetProbeName, GetTipRad, GetCurrentTarget and
        /// SelectTarget use it without a null check, so GetSelectableTargets must have run before
        /// them.
        /// </summary>
        public SelectableTargets fakeSelectableTargets;
        private ProbeHostEventHandlers _hostProbingEventHandlers = null;

        private FakeInstrumentAddIn parent;

        public ProgrammableButtons programmableButtons;
        public ProgrammableButtons programmableRemoteButtons;

        /// <summary>
        /// Set to true by DoFakeScan only after its checks pass, and cleared by EndFakeScan.
        /// Measure reads it to decide whether a "Spatial Scan" request starts the scan or ends it.
        /// </summary>
        private bool isPtScanning = false;
        /// <summary>
        /// Both values stay at zero until SetAcquisitionProfiles copies "Points Per Second" and
        /// "Points Per Packet". GetAcquisitionProfiles does not set them, so a scan cannot start
        /// until the host has sent the profiles back.
        /// </summary>
        public int ptsPerSecond;
        public int ptsPerPacket;
        /// <summary>
        /// Guards against re-entry: while a single point is being taken, Measure returns true
        /// without starting another.
        /// </summary>
        private bool isMeasuringSinglePt = false;
        /// <summary>
        /// Serializes the scan loop's appends to ptScanMeas with the send-and-clear in
        /// SendPtScanData.
        /// </summary>
        private object ptScanLock = new object();
        private bool loopCheck = false;
        /// <summary>
        /// One accumulator is reused for every packet and every scan. It is cleared after each send
        /// to the host, and also when a new scan begins.
        /// </summary>
        private Measurement ptScanMeas = new Measurement();
        /// <summary>
        /// Its token is passed to every Task.Delay in the scan loop. Cancelling the token ends the
        /// wait with OperationCanceledException, which DoFakeScan catches and logs.
        /// </summary>
        CancellationTokenSource scanTokenSource = new CancellationTokenSource();

        public void SetParent(FakeInstrumentAddIn _parent)
        {
            this.parent = _parent;
        }

        #region Probing

        public override string GetProbeName()
        {
            return fakeSelectableTargets.GetLastSelectedName();
        }

        public override double GetTipRad()
        {
            var targ = fakeSelectableTargets.GetSelected();
            if (targ != null)
            {
                return targ.planarOffset;
            }
            return 0.0;
        }

        public override bool GetCurrentTarget(out double radiusMM, out string name, out bool isTargetSelectable, out TargetAttributes targAtt)
        {
            // If fakeInst is null it counts as not in probing mode. When the instrument is not
            // probing and a scanning interface exists, a zero-radius scanner target is reported
            // instead of the selected reflector.
            if (!(parent.fakeInst?.IsInProbingMode() ?? false) && parent.GetScanningInterface() != null) //fake target if in scanning mode
            {
                radiusMM = 0.0;
                name = "Fake Scanner";
                isTargetSelectable = true;
                targAtt = new TargetAttributes { targType = targetType.tt_scantarget };
                return true;
            }
            else
            {
                var targ = fakeSelectableTargets.GetSelected();
                if (targ == null)
                {
                    radiusMM = 0.0;
                    name = null;
                    isTargetSelectable = false;
                    targAtt = null;
                    return false;
                }
                radiusMM = targ.planarOffset;
                name = targ.name;
                isTargetSelectable = true;
                targAtt = new TargetAttributes { targType = targetType.tt_reflector_default };
                return true;
            }
        }

        public override bool GetLastSelectedSelectableTarget(out double radiusMM, out string name, out TargetAttributes targAtt)
        {
            var targ = fakeSelectableTargets.GetSelected();
            if (targ == null)
            {
                radiusMM = 0.0;
                name = null;
                targAtt = null;
                return false;
            }
            radiusMM = targ.planarOffset;
            name = targ.name;
            targAtt = new TargetAttributes { targType = targetType.tt_reflector_default };
            return true;
        }

        public override SelectableTargets GetSelectableTargets()
        {
            if (fakeSelectableTargets == null)
            {
                fakeSelectableTargets = new SelectableTargets();
                // The offsets are half of each diameter in mm. For example, 38.1 mm is 1.5 in, and
                // halving it gives 19.05; 12.7 mm halved gives 6.35.
                fakeSelectableTargets.targets.Add(new SelectableTarget(targetType.tt_reflector_rrr, true) { name = "RRR 1.5in Rad", planarOffset = 38.1 / 2.0 * 1.0, radialOffset = 38.1 / 2.0 * 1.0 });
                fakeSelectableTargets.targets.Add(new SelectableTarget(targetType.tt_reflector_rrr, true) { name = "RRR 0.5in Rad", planarOffset = 12.7 / 2.0 * 1.0, radialOffset = 12.7 / 2.0 * 1.0 });
                fakeSelectableTargets.targets.Add(new SelectableTarget(targetType.tt_reflector_brr, true) { name = "BRR 1.5in Rad", planarOffset = 38.1 / 2.0 * 1.0, radialOffset = 38.1 / 2.0 * 1.0 });
                fakeSelectableTargets.targets.Add(new SelectableTarget(targetType.tt_reflector_brr, true) { name = "BRR 0.5in Rad", planarOffset = 12.7 / 2.0 * 1.0, radialOffset = 12.7 / 2.0 * 1.0 });

                // A fresh list starts with the "RRR 1.5in Rad" entry flagged as last selected.
                fakeSelectableTargets.targets[0].lastSelected = true;
            }
            return fakeSelectableTargets;
        }

        public override bool SelectTarget(string name)
        {
            // Succeeds only when SetSelected accepts the name and the code is not running under
            // unit tests. It then notifies the owning instrument and the host, and each receives
            // new TargetAttributes that copy only the target type.
            if (fakeSelectableTargets.SetSelected(name) && !Globals.InUnitTest)
            {
                var targ = fakeSelectableTargets.GetSelected();
                if (!Globals.InUnitTest)
                {
                    parent.fakeInst.OnTargetSelected(targ.planarOffset, targ.name, new TargetAttributes { targType = targ.targAtt.targType });
                }
                this.OnTipChange(targ.planarOffset, targ.name, true, new TargetAttributes { targType = targ.targAtt.targType });
                return true;
            }
            return false;
        }

        public override bool CanAcceptMeasureStopMeasureCommands()
        {
            return true;
        }

        /// <summary>
        /// The addin can send button events to the host via the handlers, otherwise indicate support via the CanOpenProgrammableButtons()
        /// </summary>
        public override ProgrammableButtons GetInitialProgrammableButtons()
        {
            // A set named "Not Set" counts as absent, so it is discarded and the default set below
            // is built in its place.
            if (programmableButtons != null)
            {
                if (programmableButtons.name == "Not Set")
                {
                    this.programmableButtons = null;
                }
            }

            if (programmableButtons == null || programmableButtons?.name == "Not Set")
            {
                // Keys made of a digit alone are short clicks and keys with an "L" suffix are long
                // holds. Only the four short clicks are bound to functions below, and "Send
                // Update" is registered but left unbound.
                var progButtons = new Dictionary<string, ProgrammableButton>(){ // name to buttonnum and hittype
                    { "1", new ProgrammableButton(){buttonNum = 1, hitType = (int)ProgrammableButton.eButtonHitType.shortClick } },
                    { "1L", new ProgrammableButton(){buttonNum = 1, hitType = (int)ProgrammableButton.eButtonHitType.longHold} },
                    { "2", new ProgrammableButton(){buttonNum = 2, hitType = (int)ProgrammableButton.eButtonHitType.shortClick } },
                    { "2L", new ProgrammableButton(){buttonNum = 2, hitType = (int)ProgrammableButton.eButtonHitType.longHold } },
                    { "3", new ProgrammableButton(){buttonNum = 3, hitType = (int)ProgrammableButton.eButtonHitType.shortClick } },
                    { "3L", new ProgrammableButton(){buttonNum = 3, hitType = (int)ProgrammableButton.eButtonHitType.longHold } },
                    { "4", new ProgrammableButton(){buttonNum = 4, hitType = (int)ProgrammableButton.eButtonHitType.shortClick } },
                    { "4L", new ProgrammableButton(){buttonNum = 4, hitType = (int)ProgrammableButton.eButtonHitType.longHold } }
                };
                programmableButtons = new ProgrammableButtons("Fake Buttons", progButtons);
                programmableButtons.AddFunction("Measure/Stop");
                programmableButtons.AddFunction("Send Update");
                programmableButtons.AddFunction("Delete Last Pt");
                programmableButtons.AddFunction("Next/Confirm");
                programmableButtons.AddFunction("Delete Last Feature");
                programmableButtons.SetButtonFunction(progButtons["1"], "Measure/Stop");
                programmableButtons.SetButtonFunction(progButtons["2"], "Delete Last Pt");
                programmableButtons.SetButtonFunction(progButtons["3"], "Next/Confirm");
                programmableButtons.SetButtonFunction(progButtons["4"], "Delete Last Feature");
            }
            return programmableButtons;
        }

        public override bool SetProgrammableButtons(ProgrammableButtons progButtons)
        {
            if (progButtons == null)
            {
                return false;
            }

            // Set copies the new values into the existing object, so GetInitialProgrammableButtons
            // must have created it first. The same holds for the remote buttons below.
            this.programmableButtons.Set(progButtons);
            return true;
        }

        public override bool ProgrammableButtonsAreActive()
        {
            return true;
        }
        public override ProgrammableButtons GetInitialProgrammableRemoteButtons()
        {

            if (this.programmableRemoteButtons == null)
            {
                this.programmableRemoteButtons = new ProgrammableButtons();
            }
            return this.programmableRemoteButtons;
        }

        public override bool SetProgrammableRemoteButtons(ProgrammableButtons progButtons)
        {
            if (progButtons == null)
            {
                return false;
            }
            this.programmableRemoteButtons.Set(progButtons);
            return true;
        }

        public override ActionProfiles GetAcquisitionProfiles()
        {
            if (this.acProfiles == null)
            {
                this.acProfiles = new ActionProfiles();
            }
            // Each profile is added only when no profile of that name exists, so repeated calls
            // keep values the host has already changed.
            if (!this.acProfiles.HasActionByName("Single Point"))
            {
                InstrumentAction sp = new InstrumentAction(InstrumentAction.AcType.SinglePt);
                sp.name = "Single Point";
                // The sample time defaults to 0.1 s within 0.05 to 10 s. SendSingleMeasurement
                // converts it to a delay in milliseconds.
                ActionParamDoubleWithRange SampleTimeParam = new ActionParamDoubleWithRange("Sample Time", 0.1, 0.05, 10.0, InstrumentActionParameter.UnitType.time_sec);  // value,Min,Max
                sp.parameters.Add(SampleTimeParam);

                this.acProfiles.acs.Add(sp);
            }
            if (!this.acProfiles.HasActionByName("Spatial Scan"))
            {
                InstrumentAction ptScan = new InstrumentAction(InstrumentAction.AcType.SpatialScan);
                ptScan.name = "Spatial Scan";
                ActionParamDoubleWithRange SpatialParam = new ActionParamDoubleWithRange("Separation", 2.0, 0.1, 25.0, InstrumentActionParameter.UnitType.length);  // value,Min,Max
                ActionParamInt PtsPerSecond = new ActionParamInt("Points Per Second", 20);
                ActionParamInt PtsPerPacket = new ActionParamInt("Points Per Packet", 10);
                ptScan.parameters.Add(SpatialParam);
                ptScan.parameters.Add(PtsPerSecond);
                ptScan.parameters.Add(PtsPerPacket);

                this.acProfiles.acs.Add(ptScan);
            }
            return this.acProfiles;
        }

        public override bool SetAcquisitionProfiles(ActionProfiles acquisitionProfiles)
        {
            // With an empty name, StopMeasure only posts the measure-stopped HUD status and
            // returns false.
            StopMeasure("");
            if (this.acProfiles == null)
            {
                this.acProfiles = new ActionProfiles();
            }

            bool resp = false;
            foreach (InstrumentAction p in acquisitionProfiles.acs)
            {
                // Profiles whose names are unknown are ignored. resp turns true as soon as one
                // parameter of a known profile has been copied.
                if (this.acProfiles.HasActionByName(p.name))
                {
                    foreach (InstrumentActionParameter parameter in p.parameters)
                    {
                        this.acProfiles.GetActionByName(p.name).GetParameterByName(parameter.name).SetEqualTo(parameter);
                        resp = true;
                        // The scan rate and packet size are also cached in fields, because
                        // DoFakeScan reads the fields and not the profile. The cast requires these
                        // parameters to be ActionParamInt.
                        if (parameter.name == "Points Per Second")
                        {
                            ptsPerSecond = ((ActionParamInt)parameter).value;
                        }
                        if (parameter.name == "Points Per Packet")
                        {
                            ptsPerPacket = ((ActionParamInt)parameter).value;
                        }
                    }
                }
            }
            return resp;
        }

        public override string GetCurrentAcquisitionProfile()
        {
            return parent.GetActiveAcProfile();
        }

        public override bool SetCurrentAcquisitionProfile(string acProfileName)
        {
            StopMeasure("");
            return parent.SetActiveAcProfile(acProfileName);
        }

        public override bool InstrumentActionButtonPress(InstrumentAction profile, out InstrumentAction updatedProfile)
        {
            updatedProfile = null;
            return false;
        }

        public override void RegisterProbeEventHandler(ProbeHostEventHandlers handler)
        {
            this._hostProbingEventHandlers = handler;
        }

        //send event to GARSALIA
        public void OnTipChange(double radiusMM, string name, bool isTargetSelectable, TargetAttributes targ_Att)
        {
            _hostProbingEventHandlers.OnTipChange(radiusMM, name, isTargetSelectable, targ_Att);
            parent.OnTipChange(targ_Att);
        }

        //send event to GARSALIA
        public void OnMeasureProfileChange(string name)
        {
            this._hostProbingEventHandlers?.OnMeasureProfleChange(name);
        }

        public void OnPointScanStarted()
        {
            this._hostProbingEventHandlers?.OnPointScanStarted();
        }

        public void OnPointScanStopped()
        {
            this._hostProbingEventHandlers?.OnPointScanStopped();
        }

        //send event to GARSALIA
        public void OnProbingStarted()
        {
            this._hostProbingEventHandlers?.OnPointProbingStarted();
        }
        public void OnProbingStopped()
        {
            this._hostProbingEventHandlers?.OnPointProbingStopped();
        }

        public override bool Measure(string acquisition)
        {
            if (isMeasuringSinglePt)
            {
                return true;
            }
            parent.SendHUDStatusMsg(hudStatusType.measuring);
            // Profile names other than the two handled here fall through and return false.
            if (acquisition == "Single Point")
            {
                // This blocks for the sample time. The random shift after it moves lastDrivenPoint
                // again, so the next single point starts from a different place.
                bool result = SendSingleMeasurement(); //specify distance or other conditions
                var r1 = new Random();
                double X = r1.NextDouble() * r1.Next(-1, 1) * 500.0;
                double Y = r1.NextDouble() * r1.Next(-1, 1) * 500.0;
                double Z = r1.NextDouble() * r1.Next(-1, 1) * 500.0;
                parent.lastDrivenPoint.x += X;
                parent.lastDrivenPoint.y += Y;
                parent.lastDrivenPoint.z += Z;
                parent.SendHUDStatusMsg(hudStatusType.measureStopped);
                parent.SendHUDStatusMsg(hudStatusType.ready);
                return result;
            }
            else if (acquisition == "Spatial Scan")
            {
                // A second "Spatial Scan" request while a scan is running ends that scan, so the
                // same command starts and stops the scan.
                if (isPtScanning)
                {
                    parent.SendHUDStatusMsg(hudStatusType.measureStopped);
                    return this.EndSpatialScan();
                }
                else
                {
                    // These values are zero until SetAcquisitionProfiles supplies them, so without
                    // that call the user sees this message box and no scan starts.
                    if (ptsPerSecond <= 0 || ptsPerPacket <= 0)
                    {
                        MessageBox.Show("Valid data please.", "C'mon");
                        return false;
                    }
                    return this.BeginSpatialScan();
                }
            }
            return false;
        }

        public override bool StopMeasure(string acquisition)
        {
            parent.SendHUDStatusMsg(hudStatusType.measureStopped);
            // A single point cannot be interrupted, so stopping it simply reports true. A "Spatial
            // Scan" that is not running returns false.
            if (acquisition == "Single Point")
            {
                return true;
            }
            else if (acquisition == "Spatial Scan")
            {
                if (this.isPtScanning)
                {
                    return this.EndSpatialScan();
                }
            }
            return false;
        }

        public override bool QueryPosition(out InstrumentAction pos)
        {
            pos = null;
            return false;
        }

        public override bool HasGraphicViewCameraTransform()
        {
            return true;
        }

        public override NTransform GetGraphicViewCameraTransform()
        {
            // The camera sits at (0, 0, -50) with zero rotation.
            NTransform camview = new NTransform();
            NVector x = new NVector(0.0, 0.0, -50.0);
            camview.SetTranslation(x);
            NAngleVector y = new NAngleVector();
            camview.SetRotation(y);
            return camview;
        }

        #endregion
        #region Settoolkit

        /// <summary>
        /// Blocks the caller until the timer's Elapsed handler sets the event on a pool thread. The
        /// timer is then disposed, which stops its default repeating.
        /// </summary>
        private void InsertDelay(int ms)
        {
            AutoResetEvent waiter = new AutoResetEvent(false);
            System.Timers.Timer delayTimer = new System.Timers.Timer(ms);
            delayTimer.Elapsed += delegate (object sender, ElapsedEventArgs args)
            {
                waiter.Set();
            };
            delayTimer.Start();

            waiter.WaitOne();
            delayTimer.Dispose();
        }

        public bool SendSingleMeasurement()
        {
            isMeasuringSinglePt = true;
            bool result = false;
            // With no handler registered, nothing is delayed or sent, and the method returns false
            // after clearing the busy flag.
            if (this._hostProbingEventHandlers != null)
            {
                // This 0.001 s fallback applies when the parameter is missing or out of range. A
                // valid 0.1 s becomes a 100 ms delay.
                double time = 0.001;
                var param = this.acProfiles.GetActionByName("Single Point").GetParameterByName("Sample Time") as ActionParamDoubleWithRange;
                if (param != null)
                {
                    if (param.value >= param.min && param.value <= param.max)
                    {
                        time = param.value;
                    }
                }
                this.InsertDelay((int)(time * 1000.0));

                Measurement meas3d = new Measurement();
                NVector coord = new NVector();
                NUnitVector approach;
                // When the parent already has a driven point, that point is jittered slightly and
                // measured. Otherwise a new random point becomes the driven point.
                if (parent.hasDrivenPoint)
                {
                    Random r1 = new Random();
                    double X = r1.NextDouble() * r1.Next(-1, 1) * 0.1;
                    double Y = r1.NextDouble() * r1.Next(-1, 1) * 0.1;
                    double Z = r1.NextDouble() * r1.Next(-1, 1) * 0.1;
                    parent.lastDrivenPoint.x += X;
                    parent.lastDrivenPoint.y += Y;
                    parent.lastDrivenPoint.z += Z;
                    coord = parent.lastDrivenPoint;
                }
                else
                {
                    Random r1 = new Random();
                    // Next(775, 1325) gives an integer from 775 to 1324, and scaling by NextDouble
                    // puts X between 0 and just under 1324. For example, 0.5 times 1000 gives 500.
                    // Z falls between -20 and just under 39 in the same way.
                    double X = r1.NextDouble() * r1.Next(775, 1325);
                    double Y = r1.NextDouble() * r1.Next(955, 1200);
                    double Z = r1.NextDouble() * r1.Next(-20, 40);
                    coord = new NVector(X, Y, Z);
                    parent.lastDrivenPoint = coord;
                }
                approach = MeasurementUtilities.GetApproachVector(coord, 4.0);
                // r2.Next(65, 72) gives an integer from 65 to 71, and r2.Next(1, 6) / 1000.0 gives
                // 0.001 to 0.005, for the measurement built next.
                var r2 = new Random();
                // A copy goes out: the simulated position drifts on after the measurement.
                meas3d.Add3dProbeMeas(coord.MakeCopy(), approach, DateTime.Now, r2.Next(65, 72), null, null, r2.Next(1, 6) / 1000.0);
                // The started and stopped events bracket the single OnMeasurement call, so the
                // host sees one complete probing cycle.
                OnProbingStarted();
                meas3d.info.Add("Fake Probe Measurement");
                _hostProbingEventHandlers.OnMeasurement(meas3d);
                result = true;
                OnProbingStopped();
            }
            isMeasuringSinglePt = false;
            return result;
        }

        public bool BeginSpatialScan()
        {
            // Points left over from an earlier scan are dropped before the host is told a new scan
            // has started.
            if (ptScanMeas.pointData.Count > 0)
            {
                logger.Debug("meas data count BEFORE spatial scan " + ptScanMeas.pointData.Count.ToString() + " points\n");
                ptScanMeas.pointData.Clear();
            }
            OnProbingStarted();
            OnPointScanStarted();
            // StartFakeScan is async void, so control returns here once DoFakeScan reaches its
            // first Task.Delay. By then isPtScanning is already true if the checks passed, and
            // this method returns true either way.
            this.StartFakeScan();
            return true;
        }

        public bool EndSpatialScan()
        {
            // Order matters here. The loop is stopped first, then the remaining points are
            // flushed, and only after that are scan stopped, HUD ready and probing stopped
            // announced.
            this.EndFakeScan();
            logger.Debug("Send and clear...\\n");
            // SendPtScanData awaits with ConfigureAwait(false), so blocking on it here does not
            // wait for the caller's context to become free.
            this.SendPtScanData(true).GetAwaiter().GetResult();
            OnPointScanStopped();
            parent.SendHUDStatusMsg(hudStatusType.ready);
            OnProbingStopped();
            return true;
        }

        void EndFakeScan()
        {
            // The loop may still be inside Task.Delay. When it wakes, isPtScanning is false, so it
            // adds no points, and loopCheck ends the loop.
            this.isPtScanning = false;
            this.loopCheck = false;
            this.ProcessScanData();
        }

        private async void StartFakeScan()
        {
            this.loopCheck = true;
            if (this.scanTokenSource == null) { return; }
            await this.DoFakeScan(this.scanTokenSource.Token);
        }

        private async Task DoFakeScan(CancellationToken ct)
        {
            if (_hostProbingEventHandlers == null) { return; }
            if (this.ptsPerSecond <= 0) { return; }
            // The period is ptsPerPacket * 1000 / ptsPerSecond in ms. For example, 10 points per
            // packet at 20 per second gives 500 ms. Periods that truncate to 0 or exceed 10 s make
            // the scan return without starting.
            int sendPeriodms = (int)((double)this.ptsPerPacket * 1000.0 / (double)this.ptsPerSecond);
            if (sendPeriodms <= 0 || sendPeriodms > 10000) { return; }
            // This is set before the first await, so BeginSpatialScan and Measure see the scan as
            // running as soon as control comes back to them.
            this.isPtScanning = true;

            Random r1 = new Random();
            double X = r1.NextDouble() * r1.Next(775, 1325);
            double Y = r1.NextDouble() * r1.Next(550, 1200);
            double Z = r1.NextDouble() * r1.Next(-20, 40);
            var cartMeas = new NVector(X, Y, Z);
            // Only phi is taken from the spherical form. It keeps the spiral at the elevation of
            // the random centre cartMeas.
            NVectorSpheric meas = new NVectorSpheric(cartMeas);

            double ptScanSpatialIncMM = 2.5;

            // The spiral starts at a radius of 10 and an angle of 20 degrees. These roots carry
            // the position over from one packet to the next.
            double rRoot = 10.0;
            double thetaRoot = 20.0;
            var s = this.acProfiles.GetActionByName("Spatial Scan");
            var separationParam = s.GetParameterByName("Separation") as ActionParamDoubleWithRange;
            if (s != null)
            {
                // The separation is used only when it lies within its own range; otherwise the 2.5
                // mm default stands.
                if (separationParam.value >= separationParam.min && separationParam.value <= separationParam.max)
                {
                    ptScanSpatialIncMM = separationParam.value;
                }
            }

            Random r2 = new Random();
            try
            {
                while (this.loopCheck)
                {
                    await Task.Delay(sendPeriodms, ct);
                    lock (this.ptScanLock)
                    {
                        if (this.isPtScanning)
                        {
                            double r = 0;
                            double theta = 0;
                            // Every point in a packet is computed from the packet's roots. r grows
                            // by 0.05 times the separation per index, and theta advances by 0.95
                            // times the separation divided by r radians, converted to degrees. For
                            // example, with a separation of 2 and roots of 10 and 20, i = 1 gives
                            // r = 10.1 and theta of about 30.78.
                            for (int i = 1; i < this.ptsPerPacket + 1; i++)
                            {
                                r = rRoot + (i * ptScanSpatialIncMM) * 0.05; // increase r by this amount... .05 for fun
                                theta = thetaRoot + (i * ptScanSpatialIncMM) * 0.95 / r * 180.0 / Math.PI; //increment theta based on desired s, r remains constant
                                double phi = meas.phi;
                                // Theta only ever grows, so subtracting 360 is enough to keep it
                                // below 360.
                                while (theta >= 360.0)
                                {
                                    theta -= 360.0;
                                }
                                NVectorSpheric sphSpiralMeas = new NVectorSpheric(r, theta, phi);
                                NVector cartSpiralMeas = new NVector(sphSpiralMeas.GetCartesian());
                                // The spiral offset is added to the random centre, so the scan
                                // circles around that point.
                                cartSpiralMeas.Add(cartMeas);
                                NTransform rev_t = new NTransform(180.0, 0.0, 0.0);
                                rev_t.SetTranslation(cartSpiralMeas);
                                NUnitVector approach = MeasurementUtilities.GetApproachVector(cartSpiralMeas, 4.0);
                                this.ptScanMeas.Add3dProbeMeas(cartSpiralMeas, approach, DateTime.Now, r2.Next(65, 72), null, null, null);
                            }
                            // The packet's last point becomes the root of the next packet, so the
                            // spiral continues without restarting.
                            rRoot = r;
                            thetaRoot = theta;
                            // This flush runs while ptScanLock is held. Its Task.Run lock is taken
                            // on another thread, so the send waits until this packet's lock is
                            // released.
                            this.ProcessScanData();
                        }
                    }
                }
            }
            catch (OperationCanceledException e)
            {
                logger.Debug("DoFakeScan Cancelled... " + e.Message);
            }
            catch (Exception e)
            {
                logger.Debug("DoFakeScan Exception..." + e.Message);
            }
        }

        /// <summary>
        /// Fire-and-forget wrapper: callers continue without waiting for the send to finish.
        /// </summary>
        private async void ProcessScanData(bool sendUpdateOfLastPt = false)
        {
            await this.SendPtScanData(sendUpdateOfLastPt);
        }

        private async Task SendPtScanData(bool sendUpdateOfLastPt)
        {
            if (_hostProbingEventHandlers == null) { return; }
            await Task.Run(() =>
            {
                // The same Measurement object is sent and then cleared under the lock, so the host
                // must use its points during the OnMeasurement call itself.
                if (this.ptScanMeas.pointData.Count > 0)
                {
                    lock (this.ptScanLock)
                    {
                        _hostProbingEventHandlers.OnMeasurement(this.ptScanMeas);
                        this.ptScanMeas.pointData.Clear();
                    }
                }
            }).ConfigureAwait(false);
        }
        #endregion


        /// <summary>
        /// Call back when button event handled by plugin
        /// </summary>
        public bool OnButtonEvent(int buttonNum, int hitType)
        {
            // Wraps the button number and hit type in a ProgrammableButton for the host. The
            // method returns false when no handler is registered.
            bool sent = false;
            if (_hostProbingEventHandlers != null)
            {
                var buttonEvent = new ProgrammableButton(buttonNum, hitType);
                _hostProbingEventHandlers.OnButtonEvent(buttonEvent);
                sent = true;
            }
            return sent;
        }
    }
}
