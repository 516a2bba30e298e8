/*
 * Action request that tells the graphics provider to stop camera animation, without requiring a
 * scene update.
 */
namespace GARSALIA.GraphicsPanes
{
    internal class StopCameraAnimationRequest : ActionRequest
    {
        public StopCameraAnimationRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = false;
        }

        public override void ProcessRequest()
        {
            Pane.GraphicsProvider.StopCameraAnimation();
        }
    }
}
