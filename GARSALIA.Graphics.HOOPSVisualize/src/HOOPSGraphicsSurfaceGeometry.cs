/*
 * Marks an entity as surface geometry by adding a tag, which gives it its own group of segments.
 * Each new segment gets a shared style that renders faces in hidden-line mode, applied only under
 * the ShadedWithEdges display-mode condition.
 */
using System.Drawing;
using GARSALIA.Core;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    internal abstract class HOOPSGraphicsSurfaceGeometry : HOOPSGraphicsGeom
    {
        public HOOPSGraphicsSurfaceGeometry(HOOPSGraphicsProvider graphicsProvider) : base(graphicsProvider) { }

        public override string GetSegmentGroupTags() => base.GetSegmentGroupTags() + ",Surface Geometry";

        public override void InitNewSegment(HPS.SegmentKey seg)
        {
            base.InitNewSegment(seg);

            var displayMode = DisplayMode.ShadedWithEdges;
            // The style segment name includes the full tag string, display color included, so each
            // color and flag combination gets its own style segment.
            _graphicsProvider.SegMgr.GetStyleSegment(GetSegmentGroupTags() + ": " + displayMode.ToString(), out var styleSeg);
            styleSeg.GetHiddenLineAttributeControl().SetRenderFaces(true);
            
            seg.GetStyleControl().PushSegment(styleSeg, new HPS.ConditionalExpression("DisplayMode=" + displayMode.ToString()));
        }
    }
}
