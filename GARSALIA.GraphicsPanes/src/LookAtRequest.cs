/*
 * Action request that makes the graphics provider look at Pt, with CameraTransitionTimeSecs
 * defaulting to 0; it requires a scene update.
 */
using GARSALIA.Core;

namespace GARSALIA.GraphicsPanes
{
    internal class LookAtRequest : ActionRequest
    {
        public NVector Pt { get; set; }
        public double CameraTransitionTimeSecs { get; set; } = 0;

        public override string ToString()
        {
            // The transition time is left out of the log text.
            return base.ToString() + $", Pt={Pt.x},{Pt.y},{Pt.z}";
        }

        public LookAtRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = true;
        }

        public override void ProcessRequest()
        {
            Pane.GraphicsProvider.LookAt(Pt, CameraTransitionTimeSecs);
        }
    }
}
