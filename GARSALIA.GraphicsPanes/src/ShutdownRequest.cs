/*
 * Queued request that runs the pane's internal shutdown routine, with no scene update needed.
 */
namespace GARSALIA.GraphicsPanes
{
    internal class ShutdownRequest : ActionRequest
    {
        public ShutdownRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = false;
        }

        public override void ProcessRequest()
        {
            Pane.InternalShutdown();
        }
    }
}
