/*
 * Query request that reads the graphics provider's current camera state into Result at its turn in
 * the queue, with no scene update.
 */
using GARSALIA.Graphics;

namespace GARSALIA.GraphicsPanes
{
    internal class GetCameraStateRequest : FuncRequest
    {
        public CameraState Result { get; private set; }

        public GetCameraStateRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = false;
        }

        public override void ProcessRequest()
        {
            Result = Pane.GraphicsProvider.GetCameraState();
        }
    }
}
