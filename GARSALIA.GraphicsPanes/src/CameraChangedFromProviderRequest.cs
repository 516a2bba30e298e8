/*
 * Queued action that tells the pane container the graphics camera changed, so the notification
 * runs at its place in the pane's request queue.
 */
namespace GARSALIA.GraphicsPanes
{
    internal class CameraChangedFromProviderRequest : ActionRequest
    {
        public IGraphicsPaneContainer PaneContainer { get; private set; }

        public CameraChangedFromProviderRequest(GraphicsPane p, IGraphicsPaneContainer pc) : base(p)
        {
            PaneContainer = pc;
        }

        public override void ProcessRequest()
        {
            PaneContainer.OnGraphicsCameraChanged();
        }
    }
}
