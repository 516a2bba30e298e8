/*
 * Drives two tracker add-ins through the host pipeline, each on its own SDK library, whose
 * standin_* entry points set which tracker is attached and where the target is held before the
 * test connects. The tests check that each name resolves to its add-in class, that a connection
 * succeeds only when the attached tracker's generation matches the add-in, that level monitoring
 * comes back as an action, how a taken point's coordinates map, and that two concurrent
 * connections both report a dropped link. The attached tracker lives inside the loaded native
 * library and is shared by every test in the process, so each test plugs one in before it
 * connects.
 */
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

namespace GARSALIA.Instruments.Tests
{
    /// <summary>
    /// The API Tracker (T3) and API OTII Tracker add-ins through the pipeline, each on the native stand-in for its SDK
    /// interop library; the stand-in's standin_* entry points play the operator (plug in a tracker, hold the target).
    /// </summary>
    [Collection("APITracker")]
    public class APITrackerTests
    {
        /// <summary>
        /// Both libraries export the same entry point names, so each import names its DLL and maps
        /// to its own C# method.
        /// </summary>
        private const string T3Sdk = "GARSALIA.Instruments.APIInteropDLL.dll", Ot2Sdk = "GARSALIA.Instruments.OT2InteropDLL.dll";
        /// <summary>
        /// The four bytes are the octets of the tracker's IPv4 address, followed by its type code,
        /// display name and accessory model.
        /// </summary>
        [DllImport(T3Sdk, EntryPoint = "standin_set_tracker")] private static extern void T3Tracker(byte a, byte b, byte c, byte d, int type, string name, int accessoryModel);
        [DllImport(T3Sdk, EntryPoint = "standin_set_target")] private static extern void T3Target(double x, double y, double z);
        [DllImport(Ot2Sdk, EntryPoint = "standin_set_tracker")] private static extern void Ot2Tracker(byte a, byte b, byte c, byte d, int type, string name, int accessoryModel);
        [DllImport(Ot2Sdk, EntryPoint = "standin_set_target")] private static extern void Ot2Target(double x, double y, double z);
        /// <summary>
        /// Disconnect is the SDK's own call; invoking it from the test drops the link underneath
        /// the connected add-ins, which must notice it on their own.
        /// </summary>
        [DllImport(T3Sdk, EntryPoint = "Disconnect")] private static extern int T3LinkDrops();
        [DllImport(Ot2Sdk, EntryPoint = "Disconnect")] private static extern int Ot2LinkDrops();

        /// <summary>
        /// T3 and OtTwo are the type codes passed as the tracker's generation; TrackerOnly is the
        /// accessory model every plug-in uses.
        /// </summary>
        private const int T3 = 20, OtTwo = 60, TrackerOnly = 320;

        /// <summary>Plugs in a tracker of the given generation at this machine's address behind the add-in's library.</summary>
        private static void PlugIn(string addIn, int type)
        {
            // Any name other than "API Tracker" goes to the OTII library; the display name follows
            // the type, so plugging in the wrong generation also reports the wrong name.
            if (addIn == "API Tracker")
                T3Tracker(127, 0, 0, 1, type, type == T3 ? "T3" : "OTII", TrackerOnly);
            else
                Ot2Tracker(127, 0, 0, 1, type, type == T3 ? "T3" : "OTII", TrackerOnly);
        }

        /// <summary>
        /// Every connection asks for the loopback address, the same one PlugIn registers the
        /// tracker at.
        /// </summary>
        private static ConnectionAttributes Attributes(string modelID)
        {
            var attributes = new ConnectionAttributes { modelID = modelID };
            attributes.parameters.Add(new IPAddressConnectionParameter("127.0.0.1"));
            return attributes;
        }

        /// <summary>
        /// Each display name must resolve to the full type name of its add-in class, with the OTII
        /// add-in being the class named BralaZa.
        /// </summary>
        [Theory]
        [InlineData("API Tracker", "GARSALIA.Instruments.APITrackerAddIn.APITrackerAddIn")]
        [InlineData("API OTII Tracker", "GARSALIA.Instruments.BralaZa.BralaZa")]
        public void Is_found_in_the_pipeline(string name, string type)
        {
            Assert.Equal(type, Pipeline.Find(name).FullName);
        }

        /// <summary>
        /// Swapping the own and other generations between the two rows gives each add-in one
        /// tracker it accepts and one it must refuse.
        /// </summary>
        [Theory]
        [InlineData("API Tracker", T3, OtTwo)]
        [InlineData("API OTII Tracker", OtTwo, T3)]
        public void Connects_to_its_generation_and_refuses_another(string name, int own, int other)
        {
            // The wrong generation is attached first: the connect must fail and report an error
            // status rather than throw.
            PlugIn(name, other);
            var refused = new Statuses();
            Pipeline.Connect(name, Attributes(name), refused, out var connected);
            Assert.False(connected);
            Assert.True(refused.Saw(hudStatusType.error));

            // Plugging in again replaces the attached tracker behind the same library, so the
            // second connect sees only the own generation.
            PlugIn(name, own);
            var statuses = new Statuses();
            var view = Pipeline.Connect(name, Attributes(name), statuses, out connected);
            Assert.True(connected);
            Assert.True(statuses.Saw(hudStatusType.connected));
            view.Disconnect();
        }

        /// <summary>
        /// Checked on the T3 add-in only: CanMonitorLevel returns an action of type LevelMonitor
        /// named like the level monitor parameters.
        /// </summary>
        [Fact]
        public void The_level_monitor_parameters_come_as_a_monitor_action()
        {
            PlugIn("API Tracker", T3);
            var view = Pipeline.Connect("API Tracker", Attributes("API Tracker"), new Statuses(), out var connected);
            Assert.True(connected);
            var level = view.GetLevelInterface();
            Assert.True(level.CanMonitorLevel(out var monitor));
            Assert.Equal(InstrumentAction.AcType.LevelMonitor, monitor.ActionType);
            Assert.Equal(level.GetLevelMonitorParameters().name, monitor.name);
            view.Disconnect();
        }

        [Theory]
        [InlineData("API Tracker", T3)]
        [InlineData("API OTII Tracker", OtTwo)]
        public void A_take_lands_the_point_at_the_target(string name, int own)
        {
            PlugIn(name, own);
            // The operator holds the target 100, 200 and 300 mm out along the tracker's x, y and z.
            if (name == "API Tracker")
                T3Target(100, 200, 300);
            else
                Ot2Target(100, 200, 300);
            // Host connects on construction and is disposed when the block ends, so no explicit
            // disconnect follows.
            using (var host = new Host(name, Attributes(name)))
            {
                Assert.True(host.Connected);
                Assert.True(host.Live.TakeMeasurement());

                // The SDK's x, y, z come into the building as the add-in's (y, -x, z).
                var point = host.LandedMm();
                // Compared to three decimal places.
                Assert.Equal(200, point.x, 3);
                Assert.Equal(-100, point.y, 3);
                Assert.Equal(300, point.z, 3);
            }
        }

        [Theory]
        [InlineData("API Tracker", T3)]
        [InlineData("API OTII Tracker", OtTwo)]
        public void Two_connected_trackers_each_report_the_lost_link(string name, int own)
        {
            // Both connections go through the same add-in name to the one attached tracker.
            PlugIn(name, own);
            Statuses first = new Statuses(), second = new Statuses();
            var views = new[]
            {
                Pipeline.Connect(name, Attributes(name), first, out var firstConnected),
                Pipeline.Connect(name, Attributes(name), second, out var secondConnected),
            };
            Assert.True(firstConnected && secondConnected);

            // The link drops under both: the SDK stops giving real-time data, so each add-in keeps its last reading.
            if (name == "API Tracker")
                T3LinkDrops();
            else
                Ot2LinkDrops();
            // Each status sink must see disconnected on its own, with a limit of 20000 passed to
            // WaitUntil; a drop reported to only one connection fails the test.
            Assert.True(Pipeline.WaitUntil(() => first.Saw(hudStatusType.disconnected) && second.Saw(hudStatusType.disconnected), 20000));
            // The views are still disconnected after the drop, releasing both connections.
            foreach (var view in views)
                view.Disconnect();
        }
    }
}
