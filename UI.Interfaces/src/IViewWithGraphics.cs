/*
 * A view that also exposes its graphics pane, graphics settings and color bar overlay.
 */
using GARSALIA.GraphicsPanes;
using UI.Data.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.UI;

namespace UI.Interfaces;

public interface IViewWithGraphics : IView
{
	IGraphicsPane GetGraphicsPane { get; }
	IGraphicSettings GetGraphicsSettings { get; }
	IColorBarOverlay GetColorBarOverlay { get; }
}
