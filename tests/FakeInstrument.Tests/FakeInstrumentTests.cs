/*
 * Exercises the fake instrument add-in as the host would. xUnit builds a new instance per test, so
 * the constructor loads and connects a fresh add-in each time, and Dispose disconnects it unless
 * the test already did; parallelization is disabled for the assembly. Handlers registered per
 * interface feed blocking collections, and Take waits on them for up to Wait ms, so each assertion
 * checks the next event the add-in sent. AssertAt compares points with a one-sided tolerance that
 * allows only downward drift.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using GARSALIA.Core;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.FakeInstrumentAddIn;
using GARSALIA.Instruments.HostView;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GARSALIA.Instruments.FakeInstrument.Tests
{
    /// <summary>
    /// The fake instrument's jobs as the host runs them: found in the pipeline laid out in the test output folder,
    /// activated and connected (which drives it once to 1000, 1100, 10), then each job.
    /// </summary>
    public class FakeInstrumentTests : IDisposable
    {
        /// <summary>
        /// Milliseconds allowed for the window activation task and for each blocking Take.
        /// </summary>
        private const int Wait = 5000;
        private static readonly string PipelineRoot = AppDomain.CurrentDomain.BaseDirectory;
        private readonly InstrumentConnectHostView _view;
        private readonly ConnectionHandlers _connection = new ConnectionHandlers();
        private readonly bool _connected;
        private bool _disconnected;

        public FakeInstrumentTests()
        {
            var info = HostAddInWrapper.InitializeStore<InstrumentConnectHostView>(PipelineRoot).Single(i => i.Name == "Fake Instrument");
            _view = HostAddInWrapper.LoadInstrumentAddIn<InstrumentConnectHostView>(info.AddIn, MafIsolation.InAppDomain);
            HostAddInWrapper.EstablishIsolationSafeguards(_view, MafIsolation.InAppDomain, PipelineRoot, PipelineRoot);
            _view.RegisterConnectionEventHandler(_connection);
            // Counts as connected only when Connect succeeds, echoes the requested model and
            // reports a connected status.
            _connected = _view.Connect(_view.GetConnectionParameters("Fake_Tracker"), out var attributes, out var status)
                         && attributes.modelID == "Fake_Tracker" && status.hudStat == hudStatusType.connected;
        }

        public void Dispose()
        {
            // When a test's own Disconnect call returned true, _disconnected is set and Dispose
            // skips a second disconnect.
            if (_connected && !_disconnected)
                Disconnect();
        }

        /// <summary>
        /// _disconnected holds the add-in's answer, so a refused disconnect leaves Dispose to try
        /// again.
        /// </summary>
        private bool Disconnect() => _disconnected = _view.Disconnect();

        /// <summary>The host asks for the add-in's window; the add-in opens it on its dispatcher thread.</summary>
        private void PopMainGui()
        {
            // ActivateMainGui runs on a pool thread so that the wait can be bounded: the assert
            // needs completion within Wait and a true result.
            var activation = Task.Run(() => _view.GetRemoteGuiInterface().ActivateMainGui());
            Assert.True(activation.Wait(Wait) && activation.Result);
        }

        [Fact]
        public void Connects_names_itself_and_drives_to_its_start_point()
        {
            Assert.True(_connected);

            // A non-consuming snapshot of the statuses received so far; the first one names the
            // instrument.
            var statuses = _connection.Statuses.ToArray();
            Assert.StartsWith("SimGARSALIA|Fake Inst|", statuses.First().instrumentName);
            Assert.Contains(statuses, s => s.hudStat == hudStatusType.connected);
            // This Take overload consumes the first update, the start point, which must match
            // exactly.
            AssertAt(new NVector(1000, 1100, 10), Take(_connection.Updates), 0);

            Assert.True(Disconnect());
            // The disconnected status must be the last one queued.
            Assert.Equal(hudStatusType.disconnected, _connection.Statuses.Last().hudStat);
        }

        [Fact]
        public void A_single_point_is_measured_where_the_instrument_points()
        {
            var probe = _view.GetProbingInterface();
            var handlers = new ProbeHandlers();
            probe.RegisterProbeEventHandler(handlers);

            Assert.True(probe.Measure("Single Point"));

            // The simulator reads the point at its driven position, drifted by at most 0.1 per axis.
            AssertAt(new NVector(1000, 1100, 10), Take(handlers.Points), 0.1);
        }

        [Fact]
        public void Drives_to_a_target_measures_there_and_keeps_it_as_the_last_driven_point()
        {
            var drive = _view.GetDrivingInterface();
            var handlers = new DriveHandlers();
            drive.RegisterDriveEventHandler(handlers);
            var probe = _view.GetProbingInterface();
            var probeHandlers = new ProbeHandlers();
            probe.RegisterProbeEventHandler(probeHandlers);
            var model = _view.GetModelingInterface();
            var modelHandlers = new ModelHandlers();
            model.RegisterModelEventHandler(modelHandlers);
            // Loads the Fake_Tracker model from the InstrumentModels folder in the output; the
            // add-in answers with four transforms.
            Assert.True(model.EstablishInitialAddInTransforms(Path.Combine(PipelineRoot, "InstrumentModels"), "Fake_Tracker"));
            Assert.Equal(4, Take(modelHandlers.Updates).Count);

            Assert.True(drive.DriveToPoint(drive.GetDriveParameters(), new NVector(2000, -500, 300)));

            Assert.True(Take(handlers.Completed));
            // The head and telescope turn towards the target: the model is pushed again.
            Assert.Equal(4, Take(modelHandlers.Updates).Count);
            // Skip(1) goes through the IEnumerable overload, a snapshot that removes nothing; the
            // start update from connecting is still first, so the second update is the driven
            // position.
            AssertAt(new NVector(2000, -500, 300), Take(_connection.Updates.Skip(1)), 0);
            Assert.True(probe.Measure("Single Point"));
            AssertAt(new NVector(2000, -500, 300), Take(probeHandlers.Points), 0.1);
            // The simulated position moves on after a measurement; the driven point stays.
            Assert.True(drive.GetLastDrivenPoint(out var last));
            AssertAt(new NVector(2000, -500, 300), last, 0);
        }

        [Fact]
        public void A_scan_streams_lines_between_start_and_stop()
        {
            var scanner = _view.GetScanningInterface();
            var handlers = new ScannerHandlers();
            scanner.RegisterScannerEventHandler(handlers);
            // The scanner offers a single filter parameter, Line Width.
            Assert.Equal("Line Width", scanner.GetGARSALIAFilterParameters().parameters.Single().name);

            Assert.True(scanner.BeginScan());
            // Scanning for 600 ms leaves time for at least one line to stream before EndScan.
            System.Threading.Thread.Sleep(600);
            Assert.True(scanner.EndScan());

            // Exactly one start and one stop, in that order; switching on and off is not recorded
            // by this handler.
            Assert.Equal(new[] { "started", "stopped" }, handlers.Events.ToArray());
            Assert.NotEmpty(handlers.LinePoints);
            // 200 points per line at 90 to 100 % coverage.
            Assert.All(handlers.LinePoints, n => Assert.InRange(n, 180, 200));
        }

        [Fact]
        public void Level_and_weather_are_read()
        {
            var level = _view.GetLevelInterface();
            var levelHandlers = new LevelHandlers();
            level.RegisterLevelEventHandler(levelHandlers);
            Assert.True(level.CanMeasureLevel(out var levelParams));
            Assert.True(level.MeasureLevel(levelParams));
            var up = new NVector();
            // The level transform rotates the Z axis, and the angle between the result and Z, in
            // degrees, is the tilt. Min clamps up.z at 1 so that rounding cannot make Acos return
            // NaN. Tilts of 0.005 about both axes give about 0.0071 degrees, under the 0.0075 cap.
            Take(levelHandlers.Levels).MultiplyRot(new NVector(0, 0, 1), up);
            // A tilt of 0.001 to 0.005 degrees about X and Y.
            Assert.InRange(Math.Acos(Math.Min(1.0, up.z)) * 180 / Math.PI, 0.0009, 0.0075);

            var weather = _view.GetWeatherStationInterface();
            var weatherHandlers = new WeatherHandlers();
            weather.RegisterWeatherEventHandler(weatherHandlers);
            Assert.True(weather.ReadAndUpdateWeather());
            var reading = Take(weatherHandlers.Readings);
            Assert.Equal("Fake Weather Station", reading.sourceName);
            Assert.InRange(reading.temperature.Value, 18, 21);
            Assert.InRange(reading.pressure.Value, 745, 784);
            Assert.InRange(reading.humidity.Value, 35, 59);
        }

        [Fact]
        public void The_window_opens_plays_the_measure_button_and_closes_with_the_addin()
        {
            // InUnitTest is cleared for this test only; the finally block restores it even when an
            // assertion fails, because later tests in the process read the same flag.
            Globals.InUnitTest = false;
            try
            {
                var probe = _view.GetProbingInterface();
                var handlers = new ProbeHandlers();
                probe.RegisterProbeEventHandler(handlers);
                probe.GetInitialProgrammableButtons();

                PopMainGui();
                // Single fails unless exactly one fake instrument form is open.
                var form = Application.OpenForms.OfType<FakeInstrumentForm>().Single();
                Assert.True(form.Visible);
                Assert.Equal("Fake Instrument", form.Text);

                // The click is marshalled onto the form's own thread with Invoke, as WinForms
                // controls require.
                form.Invoke(new Action(() => form.Controls.OfType<Button>().Single(b => b.Text == "Button 1").PerformClick()));
                AssertAt(new NVector(1000, 1100, 10), Take(handlers.Points), 0.1);

                // Disconnecting the add-in must also dispose its window and remove it from the
                // open forms.
                Assert.True(Disconnect());
                Assert.True(form.IsDisposed);
                Assert.Empty(Application.OpenForms.OfType<FakeInstrumentForm>());
            }
            finally
            {
                Globals.InUnitTest = true;
            }
        }

        /// <summary>
        /// Removes and returns the next item, failing the test if none arrives within Wait ms;
        /// overload resolution picks this one for a BlockingCollection argument.
        /// </summary>
        private static T Take<T>(System.Collections.Concurrent.BlockingCollection<T> items)
        {
            Assert.True(items.TryTake(out var item, Wait));
            return item;
        }

        /// <summary>
        /// Used for other sequences: returns the first item at once without removing it, and throws
        /// if there is none.
        /// </summary>
        private static T Take<T>(System.Collections.Generic.IEnumerable<T> items) => items.First();

        /// <summary>
        /// A one-sided check on each axis: actual must lie between expected minus drift and
        /// expected. With drift 0.1, an x of 999.95 passes for 1000 but 1000.05 fails; a drift of 0
        /// demands an exact match.
        /// </summary>
        private static void AssertAt(NVector expected, NVector actual, double drift)
        {
            Assert.InRange(actual.x, expected.x - drift, expected.x);
            Assert.InRange(actual.y, expected.y - drift, expected.y);
            Assert.InRange(actual.z, expected.z - drift, expected.z);
        }
    }
}
