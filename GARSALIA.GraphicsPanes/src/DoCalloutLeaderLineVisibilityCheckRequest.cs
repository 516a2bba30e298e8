/*
 * Action request that asks the graphics provider to check a callout leader line's visibility and
 * passes AlwaysNotify through; no scene update is required.
 */
using GARSALIA.Core;
using GARSALIA.Graphics;

namespace GARSALIA.GraphicsPanes
{
    internal class DoCalloutLeaderLineVisibilityCheckRequest : ActionRequest
    {
        public IGraphicsCalloutLeaderLine LeaderLine { get; set; }
        public bool AlwaysNotify { get; set; }

        public DoCalloutLeaderLineVisibilityCheckRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = false;
        }

        public override string ToString()
        {
            // Logs only the leader line's type name, or "null" when none is set.
            return base.ToString() + $", LeaderLine={LeaderLine?.GetType()?.Name ?? "null"}, AlwaysNotify={AlwaysNotify}";
        }

        public override void ProcessRequest()
        {
            Pane.GraphicsProvider.DoCalloutLeaderLineVisibilityCheck(LeaderLine, AlwaysNotify);
        }
    }
}
