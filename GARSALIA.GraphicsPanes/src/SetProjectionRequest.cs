/*
 * Action request that sets the graphics provider's projection to Proj at its turn in the queue,
 * and requires a scene update.
 */
using GARSALIA.Graphics;

namespace GARSALIA.GraphicsPanes
{
    internal class SetProjectionRequest : ActionRequest
    {
        public Projection Proj { get; set; }

        public SetProjectionRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = true;
        }

        public override string ToString()
        {
            return base.ToString() + $", {Proj}";
        }

        public override void ProcessRequest()
        {
            Pane.GraphicsProvider.SetProjection(Proj);
        }
    }
}
