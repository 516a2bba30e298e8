using System;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;

namespace UI.Data.Data
{
	/// <summary>The callouts drawn over a graphics pane (UI.Graphics.CalloutOverlayViewModel).</summary>
	public interface ICalloutOverlayViewModel : IDisposable
	{
		IGraphicsPaneViewModel GraphicsPaneViewModel { get; }
		IFacade Facade { get; }
	}
}
