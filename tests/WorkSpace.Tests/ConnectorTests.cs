using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging.Simple;
using FennoVan.API.Common;
using FennoVan.Communication.Messaging.Services;
using FennoVan.Communication.Messaging.Services.Metrology;
using FennoVan.Communication.Messaging.Services.Sensors;
using FennoVan.Core.Data.Features;
using FennoVan.Core.Data.Parts;
using FennoVan.Core.Data.Primitives;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using LanreFen.A2M.API;
using LanreFen.A2M.API.Interfaces;
using LanreFen.A2M.API.Messages;
using LanreFen.FennoVan.Core.Math;
using UI.Interfaces;
using UI.Interfaces.Data;
using WorkSpace.FennoVan;
using Xunit;

namespace WorkSpace.Tests
{
	/// <summary>
	/// The workspace connector (WorkSpace.FennoVan) against the stand-in backend over the ZeroMQ bus on free
	/// loopback ports. The connector takes the bus from its process's command line, so it runs in
	/// WorkSpace.TestHost (or the program, UI.Shell). The stand-in holds no licence: past the pong
	/// the connector shuts down, so what it wires behind that gate is tested through the integrator
	/// and the client it uses, and the push through a harness backend that sets the gate's flag.
	/// </summary>
	public class ConnectorTests
	{
		/// <summary>This machine's loopback on a free port.</summary>
		private static string FreeAddress()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var endpoint = (IPEndPoint)listener.LocalEndpoint;
			listener.Stop();
			return "tcp://" + endpoint.Address + ":" + endpoint.Port;
		}

		private static bool WaitFor(Func<bool> condition, int ms = 10000)
		{
			var end = DateTime.Now.AddMilliseconds(ms);
			while (!condition())
			{
				if (DateTime.Now > end) return false;
				Thread.Sleep(20);
			}
			return true;
		}

		private static string[] BusArgs(string type, string inbound, string outbound) => new[] { "Communication.ZeroMQ." + type, inbound, outbound };

		/// <summary>
		/// Runs an exe beside the tests with these arguments (whileRunning runs meanwhile); returns
		/// its exit code and output.
		/// </summary>
		private static (int, string) RunProcess(string exe, IEnumerable<string> args, Action whileRunning = null)
		{
			var path = Path.Combine(Path.GetDirectoryName(typeof(ConnectorTests).Assembly.Location), exe);
			var onMono = Type.GetType("Mono.Runtime") != null;
			var info = new ProcessStartInfo(onMono ? "mono" : path, (onMono ? "\"" + path + "\" " : "") + string.Join(" ", args.Select(a => "\"" + a + "\"")))
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			using (var process = Process.Start(info))
			{
				var output = process.StandardOutput.ReadToEndAsync();
				var error = process.StandardError.ReadToEndAsync();
				whileRunning?.Invoke();
				Assert.True(process.WaitForExit(60000));
				return (process.ExitCode, output.Result + error.Result);
			}
		}

		/// <summary>Runs the connector in a process started with the bus arguments; returns its output.</summary>
		private static string RunConnectorProcess(string[] busArgs) => RunProcess("WorkSpace.TestHost.exe", busArgs).Item2;

		private static Task<IFacade> StartFacade() => TestHost.Program.StartFacade();

		/// <summary>The stand-in backend and a client connected to it on both its channels, as the connector connects.</summary>
		private static async Task<(FennoVanBackend.FennoVanBackend, MetrologyComponent)> ConnectClient()
		{
			string inbound = FreeAddress(), outbound = FreeAddress();
			var backend = new FennoVanBackend.FennoVanBackend(new NoOpLogger(), BusArgs("ZMQInternalBus", inbound, outbound));
			var client = new MetrologyComponent(new NoOpLogger(), BusArgs("ZMQExternalBus", inbound, outbound));
			Assert.True((bool)await client.Connect(CancellationToken.None));
			// The pong showed the client's channel 0 joined; its point channel (1) joins on its
			// own: empty line packets, which the integrator skips, go on it until one is heard.
			var joined = new ManualResetEventSlim();
			EventHandler<MeasurementLinesEventArgs> probe = (s, e) => joined.Set();
			client.Measurements.OnMeasurementLines += probe;
			for (var i = 0; i < 50 && !joined.IsSet; i++)
			{
				backend.Publish(new MeasurementCloudLineEvent(null, new List<List<Point>>()), 1);
				joined.Wait(100);
			}
			client.Measurements.OnMeasurementLines -= probe;
			Assert.True(joined.IsSet);
			return (backend, client);
		}

		[Fact]
		public async Task ProgramFeatureIsPushedToTheBackendInItsUnits()
		{
			var facade = await StartFacade();
			var create = new UI.BusinessLogic.Commands.CreateConstructionCommand(facade, new CircleBehavior(), true, facade.Building.Root, null, false, "Circle 1", true, true);
			await create.Do();
			var geom = (GeometryConstruction)create.FirstNewCubbyCreated.Data;
			geom.SetNominal(new CircleToy { Name = "Circle 1", Radius = 5 });
			var (backend, client) = await ConnectClient();
			try
			{
				// As the connector's AddProject and AddFeature push them.
				var integrator = new InspireFennoVanIntegrator();
				var project = integrator.AddOrGetFennoVanProject(facade, "Test Project", out _);
				client.Projects.AddProject(project);
				project.Features.AddFeature(integrator.AddOrUpdateFennoVanGeometryConstruction(geom));

				var id = new LanreFen.FennoVan.Core.Data.BfKey(geom.SerialNumber);
				Assert.True(WaitFor(() => backend.Items.ContainsKey(id)));
				var feature = Assert.IsType<Feature>(backend.Items[id]);
				Assert.Equal("Circle 1", feature.Name);
				var circle = Assert.IsType<Circle>(Assert.Single(feature.Primitives));
				Assert.Equal(PrimitiveType.Nominal, circle.Type);
				Assert.Equal(127, circle.Radius, 9);
			}
			finally
			{
				client.Dispose();
				backend.Dispose();
				facade.Dispose();
			}
		}

		[Fact]
		public async Task MeasuredLineStreamBecomesACloud()
		{
			var facade = await StartFacade();
			var (backend, client) = await ConnectClient();
			var integrator = new InspireFennoVanIntegrator();
			try
			{
				// As the connector's line handler hands them on.
				client.Measurements.OnMeasurementLines += (s, e) => integrator.AddLines(e);
				var lines = new List<List<Point>> { new List<Point> { new Point(1, 2, 3), new Point(4, 5, 6) }, new List<Point>() };
				backend.Publish(new MeasurementCloudLineEvent(null, lines), 1);

				// The buffer is flushed into the cloud once a second.
				Func<MeasuredCloudToy> cloud = () => facade.Building.Root.GetSpecificDescendentToys<CloudBundle>()
					.FirstOrDefault(b => b.Name == integrator.BFCloudBundleName)?.GetSpecificDescendentToys<MeasuredCloudToy>().FirstOrDefault();
				Assert.True(WaitFor(() => cloud()?.ComputePointCount() == 2));
				Assert.NotNull(integrator.GetFennoVanInstrument());
			}
			finally
			{
				integrator.CleanUp();
				client.Dispose();
				backend.Dispose();
				facade.Dispose();
			}
		}

		[Fact]
		public async Task TransformIsSentInTheBackendsUnitsAndReadBackInTheProgramsUnits()
		{
			var facade = await StartFacade();
			// A new building keeps inches and degrees.
			var units = facade.Building.Converter.BuildingUnits;
			Assert.Equal(UnitOfLength.UnitType.Inch, units.LengthUnits);
			Assert.Equal(UnitOfAngle.UnitType.Degree, units.AngleUnits);
			var t = new NTransform(0, 0, 90);
			t.SetTranslation(new NVector(1, 0, 0));
			var integrator = new InspireFennoVanIntegrator();

			var sent = integrator.InspireToFennoVanTransform(t, units);
			Assert.Equal(25.4, sent.X, 9);
			Assert.Equal(Math.PI / 2, sent.Rz, 9);

			var back = integrator.FennoVanToInspireTransform(sent, units);
			Assert.Equal(1, back.GetTranslation().x, 9);
			Assert.Equal(90, back.GetRotation().rZ, 9);
			facade.Dispose();
		}

		[Fact]
		public void PongWithoutTheLicenceShutsTheConnectorDown()
		{
			string inbound = FreeAddress(), outbound = FreeAddress();
			string output;
			using (new FennoVanBackend.FennoVanBackend(new NoOpLogger(), BusArgs("ZMQInternalBus", inbound, outbound)))
				output = RunConnectorProcess(BusArgs("ZMQExternalBus", inbound, outbound));

			// The ping was answered: the client built its event queue, then the gate disposed it.
			Assert.DoesNotContain("Failed to Connect", output);
			Assert.Contains("Starting Consumer thread for Q Metrology DAL Queue", output);
			Assert.Contains("Disposing of Metrology DAL Queue", output);
			Assert.Contains("Connect=False Connected=False", output);
		}

		[Fact]
		public void ConnectFailsWhenNoBackendAnswers()
		{
			var output = RunConnectorProcess(BusArgs("ZMQExternalBus", FreeAddress(), FreeAddress()));

			Assert.Contains("Failed to Connect with FennoVan", output);
			Assert.DoesNotContain("Metrology DAL Queue", output);
			Assert.Contains("Connect=False Connected=False", output);
		}

		[Fact]
		public void StartedWithTheBusTheProgramConnectsBeforeTheLicenceCheck()
		{
			string inbound = FreeAddress(), outbound = FreeAddress();
			var pings = new List<PingEvent>();
			var pongs = new List<PongEvent>();
			int exit;
			string output;
			using (new FennoVanBackend.FennoVanBackend(new NoOpLogger(), BusArgs("ZMQInternalBus", inbound, outbound)))
			using (var bus = new BusFactory(new NoOpLogger()).Create(BusArgs("ZMQExternalBus", inbound, outbound)))
			using (var listener = bus.GetSubscriber(0))
			{
				listener.Subscribe<PingEvent>(e => { lock (pings) pings.Add(e); });
				listener.Subscribe<PongEvent>(e => { lock (pongs) pongs.Add(e); });
				(exit, output) = RunProcess("UI.Shell.exe", BusArgs("ZMQExternalBus", inbound, outbound));
			}

			// The program pinged; the backend answered that the external component may not run.
			Assert.Contains(pings, p => p.Sender == global::FennoVan.Communication.Messaging.SenderComponent.Metrology);
			Assert.NotEmpty(pongs);
			Assert.All(pongs, p => Assert.False(p.CanRunMetrologyExternalComponent));
			// So the link ended, the licence check ran for an unlinked program and refused.
			Assert.DoesNotContain("for FennoVan connection configuration", output);
			Assert.Contains("The product licence check refused", output);
			Assert.Equal(1, exit);
		}

		[Fact]
		public void PushAllIsNotDisturbedByItsOwnLoadRequest()
		{
			string inbound = FreeAddress(), outbound = FreeAddress();
			var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sai");
			File.WriteAllText(file, "");
			var loads = new List<string>();
			var items = new System.Collections.Concurrent.ConcurrentDictionary<LanreFen.FennoVan.Core.Data.BfKey, global::FennoVan.Core.Data.Item>();
			int exit;
			string output;
			using (var bus = new BusFactory(new NoOpLogger()).Create(BusArgs("ZMQInternalBus", inbound, outbound)))
			using (var publisher = bus.GetPublisher(0))
			using (var subscriber = bus.GetSubscriber(0))
			{
				// A backend that lets the external component run: the gate's flag, set in this
				// harness only. It answers the load request and keeps what is pushed.
				subscriber.Subscribe<PingEvent>(e => publisher.Publish(new PongEvent { CanRunMetrologyExternalComponent = true }));
				subscriber.Subscribe<LoadEvent>(e => { lock (loads) loads.Add(e.FileName); publisher.Publish(new BfLoadFinishedEvent()); });
				subscriber.Subscribe<MetrologyCreatedEvent>(e => items[e.Item.Id] = e.Item);
				(exit, output) = RunProcess("WorkSpace.TestHost.exe", BusArgs("ZMQExternalBus", inbound, outbound).Concat(new[] { "push", file }), () =>
				{
					// Once the project and its feature are in, the backend ends the link.
					Assert.True(WaitFor(() => items.Values.OfType<Part>().Any() && items.Values.OfType<Feature>().Any(), 30000));
					publisher.Publish(new ExitEvent(0));
				});
			}
			File.Delete(file);

			Assert.Contains("Connect=True Connected=True", output);
			Assert.Contains("Pushed", output);
			// The program's own load request went to the backend only.
			Assert.Equal(new[] { file }, loads);
			Assert.DoesNotContain("OnLoadFromBf", output);
			var part = Assert.Single(items.Values.OfType<Part>());
			Assert.Equal("Circle 1", Assert.Single(items.Values.OfType<Feature>(), f => f.PhysicalParent.Equals(part.Id)).Name);
			Assert.Contains("OnExit Notification from FennoVan", output);
			Assert.Equal(0, exit);
		}
	}
}
