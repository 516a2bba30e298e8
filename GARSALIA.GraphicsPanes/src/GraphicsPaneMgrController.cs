/*
 * Shared exported controller that forwards application startup and shutdown to the graphics
 * provider controller injected through its importing constructor, adding no behavior of its own.
 */
using System.Composition;
using GARSALIA.Graphics;

namespace GARSALIA.GraphicsPanes
{
    [Export(typeof(IGraphicsPaneMgrController))]
    [Shared]
    internal class GraphicsPaneMgrController : IGraphicsPaneMgrController
    {
        private IGraphicsProviderController _gfxProCont;

        [ImportingConstructor]
        public GraphicsPaneMgrController(IGraphicsProviderController gfxProCont)
        {
            _gfxProCont = gfxProCont;
        }

        public void OnAppStartup()
        {
            _gfxProCont.OnAppStartup();
        }

        public void OnAppShutdown()
        {
            _gfxProCont.OnAppShutdown();
        }
    }
}
