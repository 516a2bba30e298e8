/*
 * Queued request that calls the pane's inner pause routine when reached, so pausing happens in
 * queue order.
 */
namespace GARSALIA.GraphicsPanes
{
    internal class PauseGraphicalUpdatesRequest : FuncRequest
    {
        public PauseGraphicalUpdatesRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = false;
        }

        public override void ProcessRequest()
        {
            Pane.InnerPauseGraphicalUpdates();
        }
    }
}
