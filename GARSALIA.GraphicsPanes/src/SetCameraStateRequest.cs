using GARSALIA.Graphics;

namespace GARSALIA.GraphicsPanes
{
    /// <summary>
    /// Action request that passes a camera state, transition time, animation shape and
    /// stop-in-progress flag straight to the graphics provider, and requires a scene update.
    /// </summary>
    internal class SetCameraStateRequest : ActionRequest
    {
        public CameraState CS { get; set; }
        public double TransitionTimeSecs { get; set; }
        public double[] AnimationShape { get; set; }
        public bool StopInProgressAnimation { get; set; }
        public SetCameraStateRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = true;
        }

        public override string ToString()
        {
            // Logs the animation shape only as its length, or 0 when null; for example, a
            // five-element array prints "5 animation steps".
            return base.ToString() + $", TTS={TransitionTimeSecs}, {AnimationShape?.Length ?? 0} animation steps";
        }

        public override void ProcessRequest()
        {
            Pane.GraphicsProvider.SetCameraState(
                CS, TransitionTimeSecs, AnimationShape, StopInProgressAnimation);
        }
    }
}
