using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using UI.Injection;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Settings.Base;
using Xunit;

namespace UI.Shell.Tests
{
	/// <summary>
	/// The start as a new user meets it: in a process of its own (no settings read yet in it) on an
	/// empty settings folder (XDG_CONFIG_HOME), run by this assembly's <see cref="Main"/>.
	/// </summary>
	public class FirstStartTests
	{
		private static (int, string) RunStart(string job = "")
		{
			var exe = typeof(FirstStartTests).Assembly.Location;
			var onMono = Type.GetType("Mono.Runtime") != null;
			var info = new ProcessStartInfo(onMono ? "mono" : exe, (onMono ? "\"" + exe + "\" " : "") + job)
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
			};
			var settings = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(settings);
			info.EnvironmentVariables["XDG_CONFIG_HOME"] = settings;
			try
			{
				using (var process = Process.Start(info))
				{
					var output = process.StandardOutput.ReadToEndAsync();
					var error = process.StandardError.ReadToEndAsync();
					Assert.True(process.WaitForExit(120000));
					return (process.ExitCode, output.Result + error.Result);
				}
			}
			finally
			{
				Directory.Delete(settings, true);
			}
		}

		[Fact]
		public void ProgramStartsOnAnEmptySettingsFolder()
		{
			var (exit, output) = RunStart();
			Assert.True(exit == 0, output);
			Assert.Contains("Bootstrapper: Started", output);
		}

		[Fact]
		public void ConeIsFittedWithTheStartsResolverInPlace()
		{
			var (exit, output) = RunStart("cone");
			Assert.True(exit == 0, output);
			Assert.Contains("Cone fit: True 60.000 0.500", output);
		}

		[Fact]
		public void TheLicenceAgreementReadsItsDocumentBesideTheProgram()
		{
			var (exit, output) = RunStart("eula");
			Assert.True(exit == 0, output);
			Assert.Contains(@"Licence agreement: {\rtf1", output);
		}

		/// <summary>
		/// The Bootstrapper, then behind its licence check (which refuses here) StartProgram; from then
		/// on a missing assembly ends the program, as Run sets it. With "cone", a cone fitted by the
		/// geometry engine from points standing 0.5 off its nominal axis. With "eula", the document the
		/// licence agreement (About) shows, read from the program's folder (this assembly's).
		/// </summary>
		public static int Main(string[] args)
		{
			var bootstrapper = new Bootstrapper();
			bootstrapper.Run(new string[0]).GetAwaiter().GetResult();
			bootstrapper.Container.RegisterInstance<IWorkspaceManager>(new BootstrapperTests.Workspace());
			bootstrapper.StartProgram().GetAwaiter().GetResult();
			bootstrapper.Container.Resolve<IAssemblyResolver>().ExitOnError = true;
			if (args.Contains("cone"))
				FitCone().GetAwaiter().GetResult();
			if (args.Contains("eula"))
				Console.WriteLine("Licence agreement: " + new UI.Licensing.ViewModels.EulaViewModel(null).DocumentSource);
			bootstrapper.Shutdown().GetAwaiter().GetResult();
			return 0;
		}

		private static async Task FitCone()
		{
			var facade = IoC.GetInstance<IFacade>();
			var bld = facade.Building;
			var cone = new Cone(new NTransform(new NVector(0, 0, 0), new NUnitVector(0, 0, 1)), 60, 20);
			var feature = (GeometryConstruction)bld.AddConstruction(bld.Root, "Cone", new ConeBehavior()).GetToy();
			feature.SetNominal(new ConeToy { ConeGeom = cone });
			var inputs = feature.GetInputBucketOrAdd();
			for (int k = 0; k < 4; k++)
			{
				double h = 5 + 4 * k, r = cone.GetRadiusAtDistanceFromVertex(h);
				for (int a = 0; a < 8; a++)
					bld.AddPoint(inputs, "P" + k + a, new NVector(0.5 + r * Math.Cos(a * Math.PI / 4), r * Math.Sin(a * Math.PI / 4), h));
			}
			await facade.WaitForBuildingChangeQueueToCatchUp();
			await facade.DemandDirtSweep();
			await facade.WaitForBuildingChangeQueueToCatchUp();
			var fitted = ((ConeToy)feature.GetActual()).ConeGeom;
			Console.WriteLine($"Cone fit: {feature.ComputationValid} {fitted.IncludedAngle:F3} {fitted.GetOrigin().X:F3}");
		}
	}
}
