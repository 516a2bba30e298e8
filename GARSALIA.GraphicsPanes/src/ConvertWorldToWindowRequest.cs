/*
 * Query request that converts world points to window positions through the pane's graphics
 * provider and stores them in Result, with no scene update.
 */
using GARSALIA.Core;
using GARSALIA.Graphics;
using System.Collections.Generic;

namespace GARSALIA.GraphicsPanes
{
    internal class ConvertWorldToWindowRequest : FuncRequest
    {
        public IEnumerable<NVector> WorldPts { get; set; }
        public IEnumerable<WindowPos> Result { get; private set; }

        public ConvertWorldToWindowRequest(GraphicsPane p) : base(p)
        {
            RequiresSceneUpdate = false;
        }

        public override string ToString()
        {
            // Adds nothing to the base description.
            return base.ToString();
        }

        public override void ProcessRequest()
        {
            Result = Pane.GraphicsProvider.ConvertWorldToWindow(WorldPts);
        }
    }
}
