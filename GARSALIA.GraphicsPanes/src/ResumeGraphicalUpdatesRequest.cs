/*
 * Queued counterpart of the pause request: it calls the pane's inner resume routine and requires a
 * scene update.
 */
namespace GARSALIA.GraphicsPanes
{
    internal class ResumeGraphicalUpdatesRequest : ActionRequest
    {
        public ResumeGraphicalUpdatesRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = true;
        }

        public override void ProcessRequest()
        {
            Pane.InnerResumeGraphicalUpdates();
        }
    }
}
