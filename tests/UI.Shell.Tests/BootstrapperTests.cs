using GARSALIA.Audio;
using GARSALIA.CAD;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Optimization;
using UI.Injection;
using UI.Shell;
using Xunit;

namespace UI.Shell.Tests
{
	public class BootstrapperTests
	{
		[Fact]
		public void StartInstallsTheContainerAndTheProviders()
		{
			Assert.True(new Bootstrapper().Run(new string[0]));

			// every [Export] of the program's assemblies is in the container behind IoC
			Assert.Equal("GARSALIA.Audio.WASAPI.ToneGeneratorWASAPI", IoC.Current.Container.GetInstance<IToneGenerator>("WASAPI").GetType().FullName);
			Assert.Same(ProviderStubHub.CADImporter, IoC.GetInstance<ICADImporter>());
			Assert.Equal("GARSALIA.CAD.HOOPSExchange", ProviderStubHub.CADAnalysis.GetType().Assembly.GetName().Name);
			Assert.Equal("GARSALIA.GDT.PrizMetrik", ProviderStubHub.GDTAnalysis.GetType().Assembly.GetName().Name);
			Assert.Equal("GARSALIA.Meshing.Reshaper", ProviderStubHub.MeshingOperations.GetType().Assembly.GetName().Name);
			Assert.Equal("GARSALIA.CADAlignment.Reshaper", ProviderStubHub.CADAlignment.GetType().Assembly.GetName().Name);
			Assert.NotNull(GarsaliaOptimizationMathProviderFactoryInstance.Instance);
			Assert.Equal("WorkSpace.FennoVan", IoC.GetInstance<GARSALIA.WorkSpace.IWorkSpaceConnect>().GetType().Assembly.GetName().Name);
			Assert.Equal("GARSALIA.Fitting.Geometry.PrizMetrik", GeomFitProviderInstance.geomFitProvider.GetType().Assembly.GetName().Name);
		}
	}
}
