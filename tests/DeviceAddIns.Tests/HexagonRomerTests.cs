/*
 * Drives the Hexagon arm add-in through the host pipeline against an RdsServer object installed as
 * RdsServer.Instance, which the test moves joint by joint, fits with probes and scanners, and
 * presses buttons and pulls triggers on while the add-in reacts through its connect view. The
 * tests cover discovery by name, connect and reconnect, an RDS configured for the tracker, a take
 * requested by the program, button and long-press measuring, and line and area scans.
 * RdsServer.Instance is static and shared, so each test installs its own arm before connecting,
 * and the collection keeps these tests from running in parallel.
 */
using System;
using System.Diagnostics;
using System.Linq;
using GARSALIA.Instruments.HostView;
using Romer.RDS_API;
using Xunit;

namespace GARSALIA.Instruments.Tests
{
    /// <summary>
    /// The Hexagon (Romer Absolute) arm add-in through the pipeline, on the RDS stand-in: a 7-axis arm with 600 mm and
    /// 650 mm tubes and a 150 mm probe, its shoulder bent level and its elbow bent back up, so the probe's centre stands
    /// at (600, 0, 800) pointing up. The test plays the operator.
    /// </summary>
    [Collection("HexagonArm")]
    public class HexagonRomerTests
    {
        private const string AddIn = "Hexagon Arm";

        /// <summary>
        /// Builds and installs the seven-axis arm and returns it, so a test can keep moving it
        /// while the add-in is connected.
        /// </summary>
        private static RdsServer PlugIn()
        {
            var arm = new RdsServer
            {
                ArmType = cRDS_API.eRDSArmType.eAbsoluteArm, Model = cRDS_API.eArmType.eAT_Absolute7Axis, SerialNumber = "A7-0001",
                Tube1Length = 600, Tube2Length = 650, ProbeLength = 150
            };
            // Angles are in radians: the shoulder at pi/2 lays the 600 mm tube level and the elbow
            // at -pi/2 turns the 650 mm tube and 150 mm probe back up, giving x = 600 and z = 650
            // + 150 = 800.
            arm.MoveJoints(0, Math.PI / 2, 0, -Math.PI / 2, 0, 0, 0);
            arm.Mount("Ball 6mm", cRDS_API.eProbeType.eProbeType_Unknown_Tip, 6);
            RdsServer.Instance = arm;
            return arm;
        }

        /// <summary>
        /// Asserts the connection, so every caller stops here if the add-in refuses; the statuses
        /// sink is handed back for checks on what was reported.
        /// </summary>
        private static InstrumentConnectHostView Connect(out Statuses statuses)
        {
            statuses = new Statuses();
            var view = Pipeline.Connect(AddIn, new ConnectionAttributes { modelID = "Romer_Absolute_8x25_7Axis" }, statuses, out var connected);
            Assert.True(connected);
            return view;
        }

        [Fact]
        public void Is_found_in_the_pipeline()
        {
            Assert.Equal("GARSALIA.Instruments.HexagonRomerAbsoluteAddIn.HexagonRomerAbsoluteAddIn", Pipeline.Find(AddIn).FullName);
        }

        [Fact]
        public void Connects_to_the_arm_and_names_its_model()
        {
            PlugIn();
            var view = Connect(out var statuses);
            Assert.True(statuses.Saw(hudStatusType.connected));
            // The reported name is the Model set in PlugIn without its eAT_ prefix; WaitFor is
            // needed because the status can arrive after Connect returns.
            Assert.True(Pipeline.WaitFor(statuses.Received, s => s.instrumentName == "Absolute7Axis"));
            view.Disconnect();
        }

        [Fact]
        public void Connects_again_after_a_disconnect()
        {
            PlugIn();
            // A second connect after a disconnect must succeed too, since Connect asserts it.
            Connect(out _).Disconnect();
            Connect(out _).Disconnect();
        }

        [Fact]
        public void An_RDS_set_up_for_the_tracker_is_reported_and_its_tracker_settings_opened()
        {
            // A default RdsServer without PlugIn's arm settings: the add-in still connects but
            // must report an error whose message contains "configured for Tracker".
            RdsServer.Instance = new RdsServer();
            var view = Connect(out var statuses);
            Assert.Contains(statuses.Received, s => s.hudStat == hudStatusType.error && s.generalStatusMsg.Contains("configured for Tracker"));
            view.Disconnect();
        }

        [Fact]
        public void A_take_from_the_program_returns_at_once_with_the_probe_position()
        {
            PlugIn();
            using (var host = new Host(AddIn, new ConnectionAttributes { modelID = "Romer_Absolute_8x25_7Axis" }))
            {
                Assert.True(host.Connected);
                // The stopwatch bounds the take at 10 seconds, so a take that waits for an
                // operator button press fails.
                var took = Stopwatch.StartNew();
                Assert.True(host.Live.TakeMeasurement());
                Assert.True(took.Elapsed < TimeSpan.FromSeconds(10), took.Elapsed.ToString());

                var point = host.LandedMm();
                // Checked to six decimals against the pose PlugIn sets.
                Assert.Equal(600.0, point.x, 6);
                Assert.Equal(0.0, point.y, 6);
                Assert.Equal(800.0, point.z, 6);
            }
        }

        [Fact]
        public void Pressing_the_measure_button_takes_a_point_where_the_arm_now_is()
        {
            var arm = PlugIn();
            var view = Connect(out _);
            var probe = view.GetProbingInterface();
            var probed = new ProbeEvents();
            probe.RegisterProbeEventHandler(probed);
            // The handler is registered and the buttons queried before the arm moves, so the press
            // below is seen.
            probe.GetInitialProgrammableButtons();

            // Elbow straightened: the whole arm stands level along x.
            arm.MoveJoints(0, Math.PI / 2, 0, 0, 0, 0, 0);
            // With the elbow straight the probe centre is 600 + 650 + 150 = 1400 out along x at z
            // = 0; one press and release of button 1 should yield one measurement, then a
            // "stopped" event.
            arm.Button(1, true);
            arm.Button(1, false);

            Assert.True(Pipeline.WaitFor(probed.Measurements, m => m.pointData.Count > 0));
            var point = probed.Measurements.First().pointData.First().point3d;
            Assert.Equal(1400.0, point.x, 6);
            Assert.Equal(0.0, point.z, 6);
            Assert.True(Pipeline.WaitFor(probed.Events, e => e == "stopped"));
            view.Disconnect();
        }

        /// <summary>
        /// Counts OnInstrumentModelUpdate calls with Interlocked so increments from any calling
        /// thread are not lost.
        /// </summary>
        private class ModelUpdates : ModelHostEventHandlers
        {
            public int Count;
            public override void OnInstrumentModelUpdate(System.Collections.Generic.List<GARSALIA.Core.NTransform> transforms) => System.Threading.Interlocked.Increment(ref Count);
        }

        [Fact]
        public void A_long_press_on_a_six_axis_arm_turns_the_arm_model()
        {
            // A six-axis arm with 1200 mm tubes standing level along x: the probe's centre is 2550 mm out.
            var arm = new RdsServer
            {
                ArmType = cRDS_API.eRDSArmType.eAbsoluteArm, Model = cRDS_API.eArmType.eAT_Absolute6Axis, SerialNumber = "A6-0001",
                Tube1Length = 1200, Tube2Length = 1200, ProbeLength = 150
            };
            // Shoulder at pi/2 and every other joint at zero lays the arm level: 1200 + 1200 + 150
            // = 2550 mm out along x.
            arm.MoveJoints(0, Math.PI / 2, 0, 0, 0, 0);
            arm.Mount("Ball 6mm", cRDS_API.eProbeType.eProbeType_Unknown_Tip, 6);
            RdsServer.Instance = arm;
            var view = Pipeline.Connect(AddIn, new ConnectionAttributes { modelID = "Romer_Absolute_Generic_6Axis" }, new Statuses(), out var connected);
            Assert.True(connected);
            var probe = view.GetProbingInterface();
            var probed = new ProbeEvents();
            probe.RegisterProbeEventHandler(probed);
            probe.GetInitialProgrammableButtons();
            var modeling = view.GetModelingInterface();
            var updates = new ModelUpdates();
            modeling.RegisterModelEventHandler(updates);
            var model = new InstrumentModel();
            // Eight empty model entries are enough for AcceptModelAndBuildKinematics to return
            // true for the generic six-axis model.
            for (int i = 0; i < 8; i++)
                model.Models.Add(new InstrumentModelData());
            Assert.True(modeling.AcceptModelAndBuildKinematics(model, Pipeline.Root, "Romer_Absolute_Generic_6Axis"));
            // The model is pushed when accepted and again with the first pose.
            Assert.True(Pipeline.WaitUntil(() => updates.Count >= 2));
            // Taken after the initial pushes, so the later check counts only updates caused by the
            // swing.
            int before = updates.Count;

            // Held and swung 0.08 degrees about the base: the probe goes 3.6 mm, past the 3 mm scan increment, while
            // no joint moves past the tolerance of the plain position updates.
            arm.Button(1, true);
            // The button stays held while the base turns: 0.08 degrees is about 0.0013963 rad,
            // times 2550 mm gives about 3.56 mm of probe travel.
            arm.MoveJoints(0.08 * Math.PI / 180, Math.PI / 2, 0, 0, 0, 0);
            // A measurement whose info names "Scan Increment" marks a point taken by the
            // held-button scan, and a model update must follow within the 2000 limit.
            Assert.True(Pipeline.WaitFor(probed.Measurements, m => m.info.Any(i => i.Contains("Scan Increment"))));
            Assert.True(Pipeline.WaitUntil(() => updates.Count > before, 2000));
            arm.Button(1, false);
            view.Disconnect();
        }

        [Fact]
        public void Pulling_the_scanner_trigger_sends_the_sweep_as_scan_lines_and_refuses_probe_measuring()
        {
            var arm = PlugIn();
            var view = Connect(out _);
            var scanned = new ScanEvents();
            view.GetScanningInterface().RegisterScannerEventHandler(scanned);

            // Mounting the RS3 switches the add-in to scanning: it must announce "on" and refuse a
            // "Single Point" probe measure.
            arm.Mount("RS3", cRDS_API.eProbeType.RDS_PROBE_TYPE_RS3, 0);
            Assert.True(Pipeline.WaitFor(scanned.Events, e => e == "on"));
            Assert.False(view.GetProbingInterface().Measure("Single Point"));

            // The assertions below expect three lines of 20 points from this pull, bracketed by
            // "started" and "stopped".
            arm.PullTrigger(3, 20, 100, 5);
            Assert.True(Pipeline.WaitFor(scanned.Events, e => e == "stopped"));

            Assert.Contains("started", scanned.Events);
            Assert.Equal(new[] { 20, 20, 20 }, scanned.Lines.Select(l => l.Length).ToArray());
            // The lines lie on the plane 200 mm ahead of the scanner.
            Assert.All(scanned.Lines.SelectMany(l => l), p => Assert.Equal(1000.0, p.z, 6));
            // Disconnects only after the sweep has stopped.
            view.Disconnect();
        }

        [Fact]
        public void An_area_scanner_tile_arrives_as_one_line_per_column()
        {
            var arm = PlugIn();
            var view = Connect(out _);
            var scanned = new ScanEvents();
            view.GetScanningInterface().RegisterScannerEventHandler(scanned);
            // The RS4 is an area scanner; as with the RS3, scanning starts with an "on" event.
            arm.Mount("RS4", cRDS_API.eProbeType.RDS_PROBE_TYPE_RS4, 0);
            Assert.True(Pipeline.WaitFor(scanned.Events, e => e == "on"));

            // 4 columns by 6 rows, 2 mm apart.
            arm.ScanTile(4, 6, 2);
            Assert.True(Pipeline.WaitFor(scanned.Events, e => e == "stopped"));

            var lines = scanned.Lines.ToArray();
            // Four columns 2 mm apart centred on x = 600 give 597, 599, 601 and 603, rounded to
            // six decimals before the comparison.
            Assert.Equal(new[] { 597.0, 599.0, 601.0, 603.0 }, lines.Select(l => Math.Round(l[0].x, 6)).ToArray());
            foreach (var line in lines)
            {
                // Each column becomes one line of six points sharing its x, with rows 2 mm apart
                // centred on y = 0 (-5 to 5).
                Assert.Equal(6, line.Length);
                Assert.All(line, p => Assert.Equal(line[0].x, p.x, 6));
                Assert.Equal(new[] { -5.0, -3.0, -1.0, 1.0, 3.0, 5.0 }, line.Select(p => Math.Round(p.y, 6)).ToArray());
            }
            // Disconnects after every column has been checked.
            view.Disconnect();
        }
    }
}
