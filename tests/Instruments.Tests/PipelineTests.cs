/*
 * End-to-end tests of the instrument add-in pipeline, covering discovery, activation, connection,
 * probing, scanning, heartbeats and unloading. Each test loads the test add-in from the output
 * folder and drives it through the host view. Replies come back through the recording handlers in
 * HostHandlers, and tests read the activated add-in instance through TestInstrumentAddIn.Last.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.HostSideAdapter;
using GARSALIA.Instruments.HostView;
using Xunit;

namespace GARSALIA.Instruments.Tests
{
    /// <summary>
    /// The instrument pipeline as the host uses it: HostAddInWrapper finds the add-in under the pipeline root the build
    /// lays out (the test output folder), activates it through contract and adapters, and calls flow both ways.
    /// </summary>
    public class PipelineTests
    {
        private static readonly string PipelineRoot = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Single throws unless exactly one add-in named "Test Instrument" is found, so a missing
        /// or duplicated build fails here.
        /// </summary>
        private static InstrumentConnectHostView Load()
        {
            var info = HostAddInWrapper.InitializeStore<InstrumentConnectHostView>(PipelineRoot).Single(i => i.Name == "Test Instrument");
            return HostAddInWrapper.LoadInstrumentAddIn<InstrumentConnectHostView>(info.AddIn, MafIsolation.InAppDomain);
        }

        [Fact]
        public void Discovers_loads_and_unloads_an_addin()
        {
            var info = HostAddInWrapper.InitializeStore<InstrumentConnectHostView>(PipelineRoot).Single(i => i.Name == "Test Instrument");
            // Full name and version come from the add-in's type and its AddIn attribute.
            Assert.Equal(typeof(TestInstrumentAddIn).FullName, info.FullName);
            Assert.Equal("1.0.0.0", info.Version);

            var view = HostAddInWrapper.LoadInstrumentAddIn<InstrumentConnectHostView>(info.AddIn, MafIsolation.InAppDomain);

            Assert.IsType<InstrumentConnectionContractToViewHostAdapter>(view);
            Assert.Equal("T-1", view.GetConnectionParameters("T-1").modelID);
            // The first unload reports true; unloading the same view again reports false.
            Assert.True(HostAddInWrapper.UnLoadInstrumentAddIn(view));
            Assert.False(HostAddInWrapper.UnLoadInstrumentAddIn(view));
        }

        [Fact]
        public void An_unusable_pipeline_root_gives_no_addins_and_no_token_loads_nothing()
        {
            // A folder that does not exist gives an empty list rather than an exception, and an
            // unrecognised token loads nothing and returns null.
            Assert.Empty(HostAddInWrapper.InitializeStore<InstrumentConnectHostView>(Path.Combine(PipelineRoot, "no such folder")));
            Assert.Null(HostAddInWrapper.LoadInstrumentAddIn<InstrumentConnectHostView>("not a token", MafIsolation.InAppDomain));
        }

        [Fact]
        public void Connects_and_disconnects_through_the_pipeline()
        {
            var view = Load();
            var handlers = new RecordingConnectionHandlers();
            // Safeguards are set before the handler is registered; the add-in instance then
            // reports the isolation level and dispatcher it received.
            HostAddInWrapper.EstablishIsolationSafeguards(view, MafIsolation.InAppDomain, PipelineRoot, PipelineRoot);
            view.RegisterConnectionEventHandler(handlers);
            Assert.Equal(MafIsolation.InAppDomain, TestInstrumentAddIn.Last.IsoLevel);
            Assert.NotNull(TestInstrumentAddIn.Last.MainDispatcher);

            Assert.True(view.Connect(new ConnectionAttributes { modelID = "T-1" }, out var connected, out var status));
            Assert.Equal("T-1", connected.modelID);
            Assert.Equal(hudStatusType.connected, status.hudStat);
            Assert.True(view.Disconnect());

            // The handler saw connected and then disconnected, in the same order Connect and
            // Disconnect raised them.
            Assert.Equal(new[] { hudStatusType.connected, hudStatusType.disconnected }, handlers.Statuses.Select(s => s.hudStat).ToArray());
            Assert.False(view.Alive);
        }

        [Fact]
        public void A_point_measurement_reaches_the_host()
        {
            var probe = Load().GetProbingInterface();
            var handlers = new RecordingProbeHandlers();
            probe.RegisterProbeEventHandler(handlers);

            // TestProbe raises started, one measurement and stopped for this call; the point's z
            // of 3 comes from the point (1, 2, 3) that the probe builds.
            Assert.True(probe.Measure("Single Point"));

            Assert.Equal(new[] { "started", "stopped" }, handlers.Events.ToArray());
            var point = Assert.Single(Assert.Single(handlers.Measurements).pointData);
            Assert.Equal(3, point.point3d.z);
        }

        [Fact]
        public void A_scan_arrives_as_a_cloud()
        {
            var scanner = Load().GetScanningInterface();
            var handlers = new RecordingScannerHandlers();
            scanner.RegisterScannerEventHandler(handlers);

            // BeginScan streams the cloud and EndScan raises stopped, so both are needed before
            // the two events appear.
            Assert.True(scanner.BeginScan());
            Assert.True(scanner.EndScan());

            Assert.Equal(new[] { "started", "stopped" }, handlers.Events.ToArray());
            // One measurement holding one line with the probe's two points.
            Assert.Equal(2, Assert.Single(Assert.Single(handlers.Measurements).cloudData.Lines).points.Count);
        }

        [Fact]
        public void Heartbeats_flow_until_the_addin_is_lost_then_one_fatal_notice()
        {
            var view = Load();
            var addIn = TestInstrumentAddIn.Last;
            var handlers = new RecordingConnectionHandlers();
            var notices = new BlockingCollection<HostViewNoticeToApp>();
            view.RegisterConnectionEventHandler(handlers);
            view.InitializeAddInToHostCommunication(notices.Add);

            // Heartbeat requests start with 20 as their setting; the test waits up to 5000 ms for
            // a true beat to set Beat.
            view.InitializeHeartbeat(20);
            Assert.True(handlers.Beat.Wait(5000));

            // From now on every heartbeat request throws inside the add-in.
            addIn.Dead = true;
            Assert.True(notices.TryTake(out var notice, 5000));
            Assert.True(notice.ShutdownRequired);
            Assert.False(view.Alive);
            // After 100 ms with no second notice, the test confirms that the loss is reported only
            // once.
            Thread.Sleep(100);
            Assert.Equal(0, notices.Count);
        }
    }
}
