using System.Composition.Hosting;
using System.IO;
using GARSALIA.Graphics;
using GARSALIA.Graphics.HOOPSVisualize;
using GARSALIA.GraphicsPanes;
using Xunit;

namespace HOOPSVisualize.Tests
{
	public class EngineStartTests
	{
		/// <summary>
		/// Composed as the program composes them: the pane manager's controller starts this engine,
		/// whose licence check stays in force; the refusal is logged and no world is made.
		/// </summary>
		[Fact]
		public void PaneManagerStartupStopsAtTheEngineLicence()
		{
			var paneMgrControllerType = typeof(IGraphicsPaneMgrController).Assembly.GetType("GARSALIA.GraphicsPanes.GraphicsPaneMgrController");
			var host = new ContainerConfiguration()
				.WithParts(paneMgrControllerType, typeof(HoopsGraphicsProviderController))
				.CreateContainer();
			var paneMgrController = host.GetExport<IGraphicsPaneMgrController>();

			paneMgrController.OnAppStartup();

			Assert.Null(HoopsGraphicsProviderController.VizWorld);
		}
	}
}
