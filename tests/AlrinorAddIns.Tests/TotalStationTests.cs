/*
 * Drives the MS50/60 total station add-in through the host pipeline and checks connecting, the
 * settings offered, single-point measurement, the ATR state, region scans and scan file download.
 * Most tests start from Connected, which loads the add-in, registers a Statuses handler and waits
 * for the asynchronous "connected" status before returning the view. Points and scan results
 * arrive on registered event handlers, so the tests poll those handlers through Pipeline.WaitFor
 * instead of reading them right after Measure. One test drives the AlrinorMS50 station class
 * directly, without the pipeline.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Instruments.AlrinorMS50TotalStationAddIn;
using GARSALIA.Instruments.HostView;
using GeoComClient.GeoComTypes;
using Xunit;

namespace GARSALIA.Instruments.Tests
{
    /// <summary>
    /// The MS50/60 total station add-in through the pipeline, on the GeoCOM stand-in: the station stands before
    /// a wall 10 m to the north, so every distance it gives is the slope distance to that wall.
    /// </summary>
    public class TotalStationTests
    {
        private static ConnectionAttributes ThisMachine(InstrumentConnectHostView view)
        {
            var attributes = view.GetConnectionParameters("MS50");
            attributes.parameters.Clear();
            attributes.parameters.Add(new SelectableConnectionParameter<IPAddressConnectionParameter>(new IPAddressConnectionParameter("127.0.0.1")) { selected = true });
            return attributes;
        }

        /// <summary>
        /// Returns a view whose "connected" status has already reached the handler, and hands that
        /// handler out so tests can wait for later statuses such as the instrument name.
        /// </summary>
        private static InstrumentConnectHostView Connected(out Statuses statuses)
        {
            var view = Pipeline.Load("Alrinor MS50/60");
            statuses = new Statuses();
            // The handler is registered before Connect so the delayed status events after the link
            // opens are not missed.
            view.RegisterConnectionEventHandler(statuses);
            Assert.True(view.Connect(ThisMachine(view), out var connected, out var status));
            Assert.Equal(hudStatusType.connected, status.hudStat);
            // The station's details are read 100 ms after the link opens; "connected" follows them.
            Assert.True(Pipeline.WaitFor(statuses.Received, s => s.hudStat == hudStatusType.connected));
            return view;
        }

        [Fact]
        public void Is_found_and_loaded_through_the_pipeline()
        {
            var info = Pipeline.Find("Alrinor MS50/60");
            Assert.Equal("GARSALIA.Instruments.AlrinorMS50TotalStationAddIn.AlrinorMS50TotalStationAddIn", info.FullName);
            // Loading yields a probing interface even before any connection is made.
            Assert.NotNull(Pipeline.Load("Alrinor MS50/60").GetProbingInterface());
        }

        [Fact]
        public void Connects_and_offers_the_settings_of_the_connected_station()
        {
            var view = Connected(out _);
            Assert.True(view.HasSettingsToShow(out var settings));
            Assert.Contains("Change Face", settings);
            Assert.Contains("Show Camera Video", settings);
            Assert.True(view.Disconnect());
        }

        [Fact]
        public void Measures_a_point_on_the_wall()
        {
            var view = Connected(out _);
            var probe = view.GetProbingInterface();
            var events = new ProbeEvents();
            probe.RegisterProbeEventHandler(events);
            // Measure is later called by profile name, so "Single Point" must be among the offered
            // profiles.
            Assert.Contains(probe.GetAcquisitionProfiles().acs, a => a.name == "Single Point");

            Assert.True(probe.Measure("Single Point"));

            // Measure returns before the point arrives, so the test waits for the first event that
            // carries point data; events without points are skipped.
            Assert.True(Pipeline.WaitFor(events.Measurements, m => m.pointData?.Count > 0));
            var point = events.Measurements.First(m => m.pointData?.Count > 0).pointData[0].point3d;
            // Whatever direction the station points, the vector length sqrt(x² + y² + z²) is the
            // slope distance to the wall, so it must be 10.0 to three decimal places.
            Assert.Equal(10.0, System.Math.Sqrt(point.x * point.x + point.y * point.y + point.z * point.z), 3);
            view.Disconnect();
        }

        [Fact]
        public void Measures_a_point_once_when_connected_after_a_failed_attempt()
        {
            // Loads the view without Connected so that a connection with an empty IP address can
            // be tried first; that attempt must fail and leave the view usable.
            var view = Pipeline.Load("Alrinor MS50/60");
            var noAddress = view.GetConnectionParameters("MS50");
            noAddress.parameters.Clear();
            noAddress.parameters.Add(new SelectableConnectionParameter<IPAddressConnectionParameter>(new IPAddressConnectionParameter("")) { selected = true });
            Assert.False(view.Connect(noAddress, out _, out _));

            var statuses = new Statuses();
            // The handler is registered only after the failed attempt, so it sees the statuses of
            // the second connection alone.
            view.RegisterConnectionEventHandler(statuses);
            Assert.True(view.Connect(ThisMachine(view), out _, out var status));
            Assert.Equal(hudStatusType.connected, status.hudStat);
            Assert.True(Pipeline.WaitFor(statuses.Received, s => s.hudStat == hudStatusType.connected));
            var probe = view.GetProbingInterface();
            var events = new ProbeEvents();
            probe.RegisterProbeEventHandler(events);
            Assert.Contains(probe.GetAcquisitionProfiles().acs, a => a.name == "Single Point");

            Assert.True(probe.Measure("Single Point"));

            Assert.True(Pipeline.WaitFor(events.Measurements, m => m.pointData?.Count > 0));
            // The half-second pause gives a duplicated measurement time to arrive; exactly one
            // event with points must be seen.
            System.Threading.Thread.Sleep(500);
            Assert.Single(events.Measurements, m => m.pointData?.Count > 0);
            view.Disconnect();
        }

        [Fact]
        public void Atr_switched_off_stays_off_when_a_prism_is_selected()
        {
            var view = Connected(out var statuses);
            // The station's name follows its own target selection at connect.
            Assert.True(Pipeline.WaitFor(statuses.Received, s => s.instrumentName != null));
            var probe = view.GetProbingInterface();
            probe.RegisterProbeEventHandler(new ProbeEvents());
            var drive = view.GetDrivingInterface();
            // Turns the lock off before a prism is chosen, so the selection below is the step that
            // could turn it back on.
            Assert.True(drive.TogglePowerLock(false));

            // Selecting a prism puts the cached ATR state back on the station (only outside unit-test mode).
            Globals.InUnitTest = false;
            // The first target without "Reflectorless" in its name is taken as a prism; the
            // finally restores unit-test mode even when the selection fails.
            try { Assert.True(probe.SelectTarget(probe.GetSelectableTargets().targets.First(t => !t.name.Contains("Reflectorless")).name)); }
            finally { Globals.InUnitTest = true; }

            // With ATR off a target search returns at once without searching.
            Assert.True(drive.DoTargetSearch(null));
            // The absence of any "searching" status shows the search was skipped.
            Assert.DoesNotContain(statuses.Received, s => s.hudStat == hudStatusType.searching);
            view.Disconnect();
        }

        [Fact]
        public void Scans_a_region_of_the_wall_into_a_cloud()
        {
            var view = Connected(out _);
            var probe = view.GetProbingInterface();
            var scanner = view.GetScanningInterface();
            var scans = new ScanEvents();
            scanner.RegisterScannerEventHandler(scans);
            var probeEvents = new ProbeEvents();
            probe.RegisterProbeEventHandler(probeEvents);

            // Sends the small AutoScan set back to the add-in so the scan below covers only that
            // region.
            Assert.True(probe.SetAcquisitionProfiles(SmallAutoScan(probe)));

            Assert.True(probe.Measure("AutoScan"));

            // Measure returns only after the scan, so the event order (started, then stopped) is
            // checked at once, without waiting.
            Assert.Equal(new[] { "started", "stopped" }, scans.Events.ToArray());
            Assert.Equal(new[] { "scan started", "scan stopped" }, probeEvents.Events.ToArray());
            var cloud = Assert.Single(scans.Measurements).cloudData;
            var points = cloud.Lines.SelectMany(l => l.points).ToList();
            // The 4 x 4 region of SmallAutoScan yields 16 points across all lines of the cloud.
            Assert.Equal(16, points.Count);
            view.Disconnect();
        }

        [Fact]
        public void A_scan_file_whose_download_is_cancelled_stays_on_the_station()
        {
            var station = new AlrinorMS50();
            Assert.True(station.Connect("127.0.0.1", 0));
            var region = new List<NVectorSpheric> { new NVectorSpheric(10, 0, 89), new NVectorSpheric(10, 1, 91) };
            Assert.True(station.BeginRegionScan(region, SCN_SCAN_DEF_TYPE.SCN_DEF_REG, SCN_MEMORY_TYPE.SCN_INTMEMORY, SCN_SCAN_RATE_TYPE.SCANRATE_1_000_800, 0.1, 0.1, 0, 0));
            // Waits up to 5000 ms for the scan to finish before asking the station for its file
            // name.
            Assert.True(station.WaitForScanCompletion(5000));
            Assert.True(station.GetScanDataFileName(out var name));
            var local = Path.GetTempFileName();

            // The progress callback returns false for every block, which cancels the transfer, and
            // TransferFile reports false.
            Assert.False(station.TransferFile(FTR_DEVICETYPE.INTERNAL, FTR_FILETYPE.FTR_FILETYPE_ROCEXEFORMAT, name, local, true, (block, blocks) => false));

            // A second transfer without a callback must still succeed, which shows the file stayed
            // on the station; because GetTempFileName already creates the file, only non-empty
            // contents prove the download.
            Assert.True(station.TransferFile(FTR_DEVICETYPE.INTERNAL, FTR_FILETYPE.FTR_FILETYPE_ROCEXEFORMAT, name, local, true, null));
            Assert.NotEmpty(File.ReadAllLines(local));
            File.Delete(local);
            station.Disconnect();
        }

        /// <summary>An AutoScan of 4 x 4 points on the wall; the host edits a copy, as across the add-in boundary.</summary>
        private static ActionProfiles SmallAutoScan(ProbeHostView probe)
        {
            // MakeCopy keeps the add-in's own profile unchanged until SetAcquisitionProfiles hands
            // the edited set back.
            var autoScan = probe.GetAcquisitionProfiles().acs.Single(a => a.name == "AutoScan").MakeCopy();
            // Each named parameter is cast to ActionParamDoubleWithRange, so a wrong name or type
            // throws here.
            void Set(string name, double value) => ((ActionParamDoubleWithRange)autoScan.GetParameterByName(name)).value = value;
            Set("Distance", 10); Set("HzResolution", 0.5); Set("VResolution", 0.5);
            Set("HzLeft", 0); Set("HzRight", 10); Set("VUpper", 85); Set("VLower", 95);
            var profiles = new ActionProfiles();
            profiles.acs.Add(autoScan);
            return profiles;
        }

        /// <summary>Presses stop a moment after the station reports its scan complete.</summary>
        private class StopsAtScanEnd : Statuses
        {
            /// <summary>
            /// Set by the test to the action that stops the scan.
            /// </summary>
            public System.Action Stop;

            public override void OnStatusChangedHandler(StatusChangedEventArgs args)
            {
                base.OnStatusChangedHandler(args);
                // Reacts to a progress message containing "100"; the 20 ms delay makes the stop
                // land just after completion, on a task instead of the status handler's thread.
                if (args.generalStatusMsg != null && args.generalStatusMsg.StartsWith("Scan Progress") && args.generalStatusMsg.Contains("100"))
                    Task.Delay(20).ContinueWith(_ => Stop());
            }
        }

        [Fact]
        public async Task A_scan_stopped_as_it_completes_still_returns()
        {
            var view = Connected(out _);
            var probe = view.GetProbingInterface();
            // Adds a second connection handler next to the one Connected registered.
            view.RegisterConnectionEventHandler(new StopsAtScanEnd { Stop = () => probe.StopMeasure("AutoScan") });
            Assert.True(probe.SetAcquisitionProfiles(SmallAutoScan(probe)));

            // The stop comes after the scan's background waiter has finished; the scan call looks at the
            // waiter only every 100 ms, so most tries stop it before that look.
            for (int i = 0; i < 3; i++)
            {
                // Measure runs on a task so that a hang shows as a timeout: WhenAny must return
                // the measure task, not the 10 s delay, in each of the three rounds.
                var measure = Task.Run(() => probe.Measure("AutoScan"));
                Assert.Same(measure, await Task.WhenAny(measure, Task.Delay(10000)));
            }
            view.Disconnect();
        }
    }
}
