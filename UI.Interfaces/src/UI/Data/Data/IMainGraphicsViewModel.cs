using System;
using System.Threading.Tasks;
using Drawing = System.Drawing;
using UI.Interfaces;
using UI.Interfaces.Graphics;

namespace UI.Data.Data
{
public interface IMainGraphicsViewModel : IDisposable
{
	/// <summary>
	/// Takes a screenshot of the graphics viewport.
	/// </summary>
	/// <returns></returns>
	Task<Drawing.Image> TakeScreenshot();
	/// <summary>
	/// Gives access to the pane and to both overlays, so callers do not need the concrete view.
	/// </summary>
	IGraphicsPaneViewModel GraphicsPaneViewModel { get; }
	IToastOverlayViewModel ToastOverlayViewModel { get; }
	ICalloutOverlayViewModel CalloutOverlayViewModel { get; }
}
}
