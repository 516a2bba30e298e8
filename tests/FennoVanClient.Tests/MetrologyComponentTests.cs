/*
 * Runs the metrology client against an in-process backend over the ZeroMQ bus. Each test gets a
 * new backend and a new client joined on two fresh loopback addresses. After a successful Connect
 * the client builds its project and measurement model, and items then flow both ways. Because
 * delivery crosses sockets, the tests poll the backend's item map or the client's events with
 * WaitFor instead of asserting at once. Each test ends by disposing the client first, then the
 * backend.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging.Simple;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services.Metrology;
using FennoVan.Communication.Messaging.Services.Sensors;
using FennoVan.Core.Data.Features;
using FennoVan.Core.Data.Parts;
using FennoVan.Core.Data.Primitives;
using LanreFen.A2M.API;
using LanreFen.A2M.API.Interfaces;
using LanreFen.A2M.API.Model;
using LanreFen.A2M.API.Model.Primitives;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Xunit;

namespace FennoVanClient.Tests
{
    /// <summary>
    /// The metrology client (LanreFen.A2M.API) against the stand-in backend, over the ZeroMQ bus on free
    /// loopback ports. One collection: the client keeps its publisher and item map in statics.
    /// </summary>
    [Collection("FennoVan client")]
    public class MetrologyComponentTests : IDisposable
    {
        /// <summary>
        /// The operating system picks a free loopback port, and the listener is stopped so the port
        /// can be used.
        /// </summary>
        internal static string FreeAddress()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "tcp://127.0.0.1:" + port;
        }

        /// <summary>
        /// Polls every 20 ms until the condition holds or the time runs out, returning false on
        /// timeout instead of throwing, so callers assert on the result.
        /// </summary>
        internal static bool WaitFor(Func<bool> condition, int ms = 5000)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// A new address pair for each test instance, given to backend and client in the same
        /// order.
        /// </summary>
        private readonly string _inbound = FreeAddress(), _outbound = FreeAddress();
        private readonly FennoVanBackend.FennoVanBackend _backend;
        private readonly MetrologyComponent _client;

        public MetrologyComponentTests()
        {
            // The backend hosts the internal bus and the client joins as the external bus on the
            // same two addresses.
            _backend = new FennoVanBackend.FennoVanBackend(new NoOpLogger(), new[] { "Communication.ZeroMQ.ZMQInternalBus", _inbound, _outbound });
            _client = new MetrologyComponent(new NoOpLogger(), new[] { "Communication.ZeroMQ.ZMQExternalBus", _inbound, _outbound });
        }

        public void Dispose()
        {
            // The client is disposed before the backend it talks to.
            _client.Dispose();
            _backend.Dispose();
        }

        /// <summary>
        /// Connect returns an object that is cast to bool; the project added afterwards is what the
        /// backend later holds as a Part.
        /// </summary>
        private async Task<MetrologyProject> ConnectAndPushProject()
        {
            Assert.True((bool)await _client.Connect(CancellationToken.None));
            var project = new MetrologyProject(Guid.NewGuid()) { Name = "Part 1" };
            _client.Projects.AddProject(project);
            return project;
        }

        [Fact]
        public async Task ConnectIsAnsweredByPongAndBuildsTheModel()
        {
            // Projects stays null until a connection succeeds.
            Assert.Null(_client.Projects);
            Assert.True((bool)await _client.Connect(CancellationToken.None));
            Assert.NotNull(_client.Projects);
            Assert.NotNull(_client.Measurements);
            // The stand-in holds no licence: its pong never lets the external component run.
            Assert.False(_client.CanRunMetrologyExternalComponent);
        }

        [Fact]
        public async Task ConnectFailsWhenNoBackendAnswers()
        {
            // Two fresh addresses that nothing serves: Connect returns false and no project model
            // is built.
            using (var lone = new MetrologyComponent(new NoOpLogger(), new[] { "Communication.ZeroMQ.ZMQExternalBus", FreeAddress(), FreeAddress() }))
            {
                Assert.False((bool)await lone.Connect(CancellationToken.None));
                Assert.Null(lone.Projects);
            }
        }

        [Fact]
        public async Task PushedFeatureReachesTheBackendWithItsNominal()
        {
            var project = await ConnectAndPushProject();
            var feature = new MetrologyFeature(Guid.NewGuid()) { Name = "Circle 1" };
            feature.SetNominal(new MetrologyCircle(Guid.NewGuid()) { Radius = 5 });
            project.Features.AddFeature(feature);

            // Polls until both the project and the feature have reached the backend's item map.
            Assert.True(WaitFor(() => _backend.Items.ContainsKey(project.Id) && _backend.Items.ContainsKey(feature.Id)));
            var part = Assert.IsType<Part>(_backend.Items[project.Id]);
            Assert.Equal("Part 1", part.Name);
            var sent = Assert.IsType<Feature>(_backend.Items[feature.Id]);
            // On the backend the feature's parent is the project's Id, and its one primitive is a
            // nominal circle that keeps radius 5.
            Assert.Equal(project.Id, sent.PhysicalParent);
            var circle = Assert.IsType<Circle>(Assert.Single(sent.Primitives));
            Assert.Equal(5, circle.Radius);
            Assert.Equal(PrimitiveType.Nominal, circle.Type);

            // Removing the feature on the client deletes it from the backend's item map.
            project.Features.RemoveFeature(feature);
            Assert.True(WaitFor(() => !_backend.Items.ContainsKey(feature.Id)));
        }

        [Fact]
        public async Task NominalFromTheBackendArrivesAsAFeatureOfItsProject()
        {
            var project = await ConnectAndPushProject();
            MetrologyFeature added = null;
            project.Features.OnFeatureAdded += (s, f) => added = f;

            // Backend-side data with the project as physical parent and one nominal arc slot; the
            // client turns it into a MetrologyFeature with a nominal slot and no actual.
            var feature = new Feature { Id = new BfKey(Guid.NewGuid()), Name = "Slot 1", PhysicalParent = project.Id };
            feature.Primitives.Add(new Slot { Id = new BfKey(Guid.NewGuid()), Type = PrimitiveType.Nominal, Length = 20, Width = 4, SlotType = SlotType.Arc });
            _backend.Publish(new ItemCreatedEvent(feature));

            Assert.True(WaitFor(() => added != null));
            Assert.Equal("Slot 1", added.Name);
            var slot = Assert.IsType<MetrologySlot>(added.Nominal);
            Assert.False(slot.IsActual);
            Assert.Equal(20, slot.Length);
            Assert.Equal(SlotType.Arc, slot.Type);
            Assert.Null(added.Actual);
        }

        [Fact]
        public async Task ProjectListedByTheBackendIsFoundByTheListedItem()
        {
            Assert.True((bool)await _client.Connect(CancellationToken.None));
            var announced = new List<MetrologyProject>();
            _client.Projects.OnProjectAdded += (s, p) => announced.Add(p);
            var part = new Part { Id = new BfKey(Guid.NewGuid()), Name = "From FennoVan" };

            // Creating the part alone already announces one project.
            _backend.Publish(new ItemCreatedEvent(part));
            Assert.True(WaitFor(() => announced.Count == 1));
            // The root list has no owner: the project is looked up by the listed item.
            _backend.Publish(new ListItemAddedEvent(null, "Parts", part.Id));
            // The listing brings a second announcement, and both carry the part's Id.
            Assert.True(WaitFor(() => announced.Count == 2));
            Assert.All(announced, p => Assert.Equal(part.Id, p.Id));
            Assert.Contains(_client.Projects, p => p.Id.Equals(part.Id));
        }

        [Fact]
        public async Task LineStreamIsRelayedOnceAsLines()
        {
            Assert.True((bool)await _client.Connect(CancellationToken.None));
            var heard = new List<MeasurementLinesEventArgs>();
            // Handlers may run on another thread, so every use of heard is locked.
            _client.Measurements.OnMeasurementLines += (s, e) => { lock (heard) heard.Add(e); };
            var lines = new List<List<Point>> { new List<Point> { new Point(1, 2, 3), new Point(4, 5, 6) } };

            // Cloud lines travel on the point channel. The pong showed the client's channel 0
            // joined, not this one: empty packets go until one is heard, then the lines once.
            for (var i = 0; i < 50 && heard.Count == 0; i++)
            {
                _backend.Publish(new MeasurementCloudLineEvent(null, new List<List<Point>>()), 1);
                WaitFor(() => heard.Count > 0, 100);
            }
            // Once the point channel has been heard, the real lines are published once.
            _backend.Publish(new MeasurementCloudLineEvent(null, lines), 1);
            // Waits for a relay that holds lines, since the empty warm-up packets may also have
            // been relayed.
            Assert.True(WaitFor(() => { lock (heard) return heard.Any(e => e.Lines.Any()); }));
            // The pause gives any duplicate relay time to arrive before the check that only one
            // relay has lines.
            Thread.Sleep(200);
            MeasurementLinesEventArgs relay;
            lock (heard) relay = Assert.Single(heard.Where(e => e.Lines.Any()));
            var line = Assert.Single(relay.Lines);
            // The relayed line ends with the last published point, 4, 5, 6.
            Assert.Equal(new[] { 4.0, 5.0, 6.0 }, new[] { line.Last().X, line.Last().Y, line.Last().Z });
        }

        [Fact]
        public async Task CadRequestedByTheBackendIsAnsweredWithTheModel()
        {
            var project = await ConnectAndPushProject();
            var cad = new MetrologyCadPrimitive(Guid.NewGuid()) { Name = "bracket", CadId = "bracket.stp" };
            project.Cads.AddCad(cad);
            // When the backend asks for the model, this handler supplies three bytes, which must
            // reach the backend's CAD store under the CAD's Id.
            cad.RequestCadModelFromMetrology += (s, e) => cad.SetCadObject(new byte[] { 1, 2, 3 });
            Assert.True(WaitFor(() => _backend.Items.ContainsKey(cad.Id)));

            // The request carries the backend's own data item for the CAD.
            _backend.Publish(new MetrologyRequestCadEvent { Item = _backend.Items[cad.Id] });
            Assert.True(WaitFor(() => _backend.CadModels.ContainsKey(cad.Id)));
            Assert.Equal(new byte[] { 1, 2, 3 }, _backend.CadModels[cad.Id]);
        }
    }
}
