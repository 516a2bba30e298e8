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
using DryIoc;
using FennoVan.Communication.Messaging.Services.Sensors;
using FennoVan.Core.Data.Features;
using FennoVan.Core.Data.Primitives;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using LanreFen.A2M.API;
using LanreFen.A2M.API.Interfaces;
using LanreFen.FennoVan.Core.Math;
using Prism.Events;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using WorkSpace.FennoVan;
using Xunit;

namespace WorkSpace.Tests
{
	/// <summary>
	/// The workspace connector (013) against the stand-in backend over the ZeroMQ bus on free
	/// loopback ports. The connector takes the bus from its process's command line, so it runs in
	/// WorkSpace.TestHost. The stand-in holds no licence: past the pong the connector shuts down,
	/// so what it wires behind that gate is tested through the integrator and the client it uses.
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

		/// <summary>Runs the connector in a process started with the bus arguments; returns its output.</summary>
		private static string RunConnectorProcess(string[] busArgs)
		{
			var host = Path.Combine(Path.GetDirectoryName(typeof(ConnectorTests).Assembly.Location), "WorkSpace.TestHost.exe");
			var onMono = Type.GetType("Mono.Runtime") != null;
			var info = new ProcessStartInfo(onMono ? "mono" : host, (onMono ? "\"" + host + "\" " : "") + string.Join(" ", busArgs))
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			using (var process = Process.Start(info))
			{
				var output = process.StandardOutput.ReadToEndAsync();
				var error = process.StandardError.ReadToEndAsync();
				Assert.True(process.WaitForExit(60000));
				return output.Result + error.Result;
			}
		}

		/// <summary>A facade built as the start builds it, made the active one the integrator reads.</summary>
		private static async Task<IFacade> StartFacade()
		{
			if (IoC.Current == null)
			{
				DryCannoli.Start();
				DryCannoli.DryContainer.RegisterInstance<IEventAggregator>(new EventAggregator());
				DryCannoli.DryContainer.RegisterInstance<IAppProjectNotify>(new UI.BusinessLogic.AppProjectNotifier());
				DryCannoli.DryContainer.RegisterInstance<IDispatcher>(new ContextDispatcher());
			}
			var facade = new UI.BusinessLogic.Facade.Facade(new MetrologyBuilding(), false);
			facade.SetRootCubby();
			facade.Initialize();
			await facade.WaitForBuildingChangeQueueToCatchUp();
			DryCannoli.DryContainer.RegisterInstance<IFacade>(facade, IfAlreadyRegistered.Replace);
			return facade;
		}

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
	}
}
