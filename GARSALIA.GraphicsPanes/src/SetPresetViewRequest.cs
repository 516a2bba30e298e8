/*
 * Action request that switches the provider to preset view PV, optionally animated and relative to
 * RelativeToFrame, and requires a scene update; only PV appears in the log text.
 */
using GARSALIA.Core;
using GARSALIA.Graphics;

namespace GARSALIA.GraphicsPanes
{
    internal class SetPresetViewRequest : ActionRequest
    {
        public PresetView PV { get; set; }
        public bool Animate { get; set; }
        public NTransform RelativeToFrame { get; set; }

        public SetPresetViewRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = true;
        }

        public override string ToString()
        {
            return base.ToString() + $", {PV}";
        }

        public override void ProcessRequest()
        {
            Pane.GraphicsProvider.SetPresetView(PV, Animate, RelativeToFrame);
        }
    }
}
