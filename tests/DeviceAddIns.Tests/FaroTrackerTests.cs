/*
 * Runs the Faro Tracker add-in through the test pipeline against a loopback IP address. Attributes
 * must be called before each connect because it creates the Java runtime folder the add-in checks
 * for. One test deletes that folder to see the connection refused with an error status. The others
 * check the target list and default target, and check that a drive followed by a stationary
 * measurement reports the driven point.
 */
using System.IO;
using System.Linq;
using GARSALIA.Core;
using Xunit;

namespace GARSALIA.Instruments.Tests
{
    /// <summary>The Faro Tracker add-in through the pipeline, on the FARO SDK stand-in.</summary>
    [Collection("FaroTracker")]
    public class FaroTrackerTests
    {
        private static ConnectionAttributes Attributes()
        {
            // The add-in refuses to start without its Java runtime folder (a relative name on this system).
            Directory.CreateDirectory(@"C:\FaroJRE64bit");
            var attributes = new ConnectionAttributes { modelID = "Faro_Vantage" };
            attributes.parameters.Add(new IPAddressConnectionParameter("127.0.0.1"));
            return attributes;
        }

        [Fact]
        public void Is_found_in_the_pipeline()
        {
            var info = Pipeline.Find("Faro Tracker");
            Assert.NotNull(info);
            Assert.Equal("GARSALIA.Instruments.FaroTrackerAddIn.FaroTrackerAddIn", info.FullName);
        }

        [Fact]
        public void Connects_and_reports_connected()
        {
            var statuses = new Statuses();
            var view = Pipeline.Connect("Faro Tracker", Attributes(), statuses, out var connected);

            Assert.True(connected);
            Assert.True(statuses.Saw(hudStatusType.connected));
            view.Disconnect();
        }

        [Fact]
        public void Without_the_java_runtime_folder_it_does_not_connect()
        {
            var attributes = Attributes();
            // Attributes has just created the folder, so it exists when Delete runs; the next
            // test's Attributes call recreates it.
            Directory.Delete(@"C:\FaroJRE64bit");
            var statuses = new Statuses();
            Pipeline.Connect("Faro Tracker", attributes, statuses, out var connected);

            Assert.False(connected);
            Assert.True(statuses.Saw(hudStatusType.error));
        }

        [Fact]
        public void Names_its_SMRs_the_way_its_default_target_is_named()
        {
            var view = Pipeline.Connect("Faro Tracker", Attributes(), new Statuses(), out var connected);
            Assert.True(connected);
            var probe = view.GetProbingInterface();

            var names = probe.GetSelectableTargets().targets.Select(t => t.name).ToList();
            // Order matters: the three SMR sizes, largest first, then SMM.
            Assert.Equal(new[] { "SMR 1.500 in", "SMR 0.875 in", "SMR 0.500 in", "SMM" }, names);
            Assert.True(probe.GetCurrentTarget(out var radius, out var name, out _, out _));
            Assert.Equal("SMR 1.500 in", name);
            // The radius is in metres: a 1.500 in sphere is 38.1 mm across, so 19.05 mm or 0.01905
            // m, checked to nine places.
            Assert.Equal(0.01905, radius, 9);
            view.Disconnect();
        }

        [Fact]
        public void Measures_the_point_it_was_driven_to()
        {
            var view = Pipeline.Connect("Faro Tracker", Attributes(), new Statuses(), out var connected);
            Assert.True(connected);
            var drive = view.GetDrivingInterface();
            var driven = new DriveEvents();
            drive.RegisterDriveEventHandler(driven);
            var probe = view.GetProbingInterface();
            var probed = new ProbeEvents();
            probe.RegisterProbeEventHandler(probed);
            Assert.Contains(probe.GetAcquisitionProfiles().acs, p => p.name == "Stationary");

            Assert.True(drive.DriveToPoint(drive.GetDriveParameters(), new NVector(1.0, 2.0, 0.5)));
            // Checked without waiting, so exactly one successful completion must already be queued
            // when DriveToPoint returns.
            Assert.Equal(new[] { true }, driven.Completed);
            Assert.True(probe.Measure("Stationary"));

            // The measurement is not checked until it is queued; this polls for up to 10 s.
            Assert.True(Pipeline.WaitFor(probed.Measurements, m => m.pointData.Count > 0));
            var point = probed.Measurements.First().pointData.First().point3d;
            // The measured point equals the driven one to six places, in the same units
            // DriveToPoint was given.
            Assert.Equal(1.0, point.x, 6);
            Assert.Equal(2.0, point.y, 6);
            Assert.Equal(0.5, point.z, 6);
            view.Disconnect();
        }
    }
}
