/*
 * Query request that maps world points to positions in a UI layout of LayoutWidth by LayoutHeight.
 * The projection is delegated to the graphics provider and the points are stored in Result, with
 * no scene update.
 */
using GARSALIA.Core;
using System.Collections.Generic;

namespace GARSALIA.GraphicsPanes
{
    internal class ConvertWorldToUILayoutRequest : FuncRequest
    {
        public IEnumerable<NVector> WorldPts { get; set; }
        public double LayoutWidth { get; set; }
        public double LayoutHeight { get; set; }
        public IEnumerable<NPoint> Result { get; private set; }

        public ConvertWorldToUILayoutRequest(GraphicsPane p) : base(p)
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
            Result = Pane.GraphicsProvider.ConvertWorldToUILayout(WorldPts, LayoutWidth, LayoutHeight);
        }
    }
}
