/*
 * Drives the Faro Arm add-in through the test pipeline against a simulated arm whose position,
 * scan line and buttons the test sets directly. PlugIn resets the shared Attached list and adds
 * one arm, and Connect then loads and connects the add-in and keeps its status handler. Each test
 * then registers a probe or scanner handler, waits on the queues it fills, checks the
 * unit-converted points and disconnects.
 */
using System.Linq;
using FAROATLSERVERAPP5Lib;
using Xunit;

namespace GARSALIA.Instruments.Tests
{
    /// <summary>The Faro Arm add-in through the pipeline, on the FaroArm driver stand-in: the test plays the operator.</summary>
    [Collection("FaroArm")]
    public class FaroArmTests
    {
        private static FaroArmDevice PlugIn(bool scanner)
        {
            // Attached is static and shared by every test in the class, so it is cleared first;
            // the FaroArm collection keeps these tests from running in parallel with each other.
            FaroArmDevice.Attached.Clear();
            // A serial number starting with P is a 6 ft Platinum arm.
            var arm = new FaroArmDevice("P08-01234") { ProbeDiameter = 0.25, ProbeError = 0.001, ProbeMaxError = 0.002, ProbeTravel = 1 };
            // Fitted and enabled are set together, so the scanner test gets a usable scanner and
            // the probe tests get none.
            arm.ScannerFitted = arm.ScannerEnabled = scanner;
            FaroArmDevice.Attached.Add(arm);
            return arm;
        }

        private static InstrumentConnectHostViewAndStatus Connect()
        {
            var statuses = new Statuses();
            // Connect asserts success, so it must follow PlugIn; with no attached arm it fails the
            // test instead of returning.
            var view = Pipeline.Connect("Faro Arm", new ConnectionAttributes { modelID = "Faro_Platinum_6" }, statuses, out var connected);
            Assert.True(connected);
            return new InstrumentConnectHostViewAndStatus { View = view, Statuses = statuses };
        }

        [Fact]
        public void Is_found_in_the_pipeline()
        {
            Assert.Equal("GARSALIA.Instruments.FaroArmAddIn.FaroArmAddIn", Pipeline.Find("Faro Arm").FullName);
        }

        [Fact]
        public void Connects_to_the_plugged_in_arm_and_refuses_without_one()
        {
            FaroArmDevice.Attached.Clear();
            var none = new Statuses();
            Pipeline.Connect("Faro Arm", new ConnectionAttributes { modelID = "Faro_Platinum_6" }, none, out var connected);
            Assert.False(connected);

            PlugIn(false);
            var c = Connect();
            Assert.True(c.Statuses.Saw(hudStatusType.connected));
            c.View.Disconnect();
        }

        [Fact]
        public void A_measure_command_takes_the_probe_position()
        {
            var arm = PlugIn(false);
            // Positions go in as inches and come back in millimetres with the axes rearranged: X
            // 10 gives x 254, Z 4 gives y -101.6 and Y 2 gives z 50.8.
            arm.X = 10; arm.Y = 2; arm.Z = 4;
            var c = Connect();
            var probe = c.View.GetProbingInterface();
            var probed = new ProbeEvents();
            probe.RegisterProbeEventHandler(probed);

            // The arm reports ready once its first reading shows no end stop.
            Assert.True(Pipeline.WaitUntil(() => probe.Measure("Single Point")));
            Assert.True(Pipeline.WaitFor(probed.Measurements, m => m.pointData.Count > 0));

            var point = probed.Measurements.First().pointData.First().point3d;
            Assert.Equal(254.0, point.x, 6);
            Assert.Equal(-101.6, point.y, 6);
            Assert.Equal(50.8, point.z, 6);
            c.View.Disconnect();
        }

        [Fact]
        public void Holding_measure_with_the_scanner_on_sends_scan_lines()
        {
            var arm = PlugIn(true);
            arm.LineX = new[] { 1.0, 1.5, 2.0 };
            arm.LineY = new[] { 0.0, 0.0, 0.0 };
            arm.LineZ = new[] { 5.0, 5.0, 5.0 };
            var c = Connect();
            var scanner = c.View.GetScanningInterface();
            var scanned = new ScanEvents();
            scanner.RegisterScannerEventHandler(scanned);
            // The button is pressed only once at least two ready statuses have arrived; WaitUntil
            // polls the status queue every 20 ms for up to 10 s.
            Assert.True(Pipeline.WaitUntil(() => c.Statuses.Received.Count(s => s.hudStat == hudStatusType.ready) >= 2));

            // Setting 0x2 holds the button the test treats as measure, and clearing it releases
            // the button; a three-point line must arrive while it is held, and stopped must follow
            // the release.
            arm.Buttons = 0x2;
            Assert.True(Pipeline.WaitFor(scanned.Lines, l => l.Length == 3));
            arm.Buttons = 0;
            Assert.True(Pipeline.WaitFor(scanned.Events, e => e == "stopped"));

            Assert.Contains("started", scanned.Events);
            // The line's X values of 1.0, 1.5 and 2.0 inches become 25.4, 38.1 and 50.8 mm,
            // rounded to six places to absorb floating-point error.
            Assert.Equal(new[] { 25.4, 38.1, 50.8 }, scanned.Lines.First().Select(p => System.Math.Round(p.x, 6)).ToArray());
            c.View.Disconnect();
        }

        /// <summary>
        /// Pairs the connected view with its status handler, so a test can both disconnect and
        /// inspect the statuses.
        /// </summary>
        private class InstrumentConnectHostViewAndStatus
        {
            public GARSALIA.Instruments.HostView.InstrumentConnectHostView View;
            public Statuses Statuses;
        }
    }
}
