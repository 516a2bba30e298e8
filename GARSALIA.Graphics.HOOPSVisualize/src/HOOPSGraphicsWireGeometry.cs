/*
 * Marks an entity as wire geometry by adding a tag. Each new segment hides faces, shows edges and
 * uses 2-pixel edge and line weights. It also gets a shared style segment with edges visible and
 * locked attributes, applied only under the ShadedWithEdges display-mode condition.
 */
using System.Drawing;
using GARSALIA.Core;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    internal abstract class HOOPSGraphicsWireGeometry : HOOPSGraphicsGeom
    {
        protected const double DefaultLineAndEdgeThicknessPixels = 2;

        /// <summary>
        /// Lock types applied to the pushed style segment.
        /// </summary>
        private const HPS.AttributeLock.Type StyleSegmentLockTypes = (HPS.AttributeLock.Type)0x02000018;

        public HOOPSGraphicsWireGeometry(HOOPSGraphicsProvider graphicsProvider) : base(graphicsProvider) { }

        public override string GetSegmentGroupTags() => base.GetSegmentGroupTags() + ",Wire Geometry";

        public override void InitNewSegment(HPS.SegmentKey seg)
        {
            base.InitNewSegment(seg);

            // Runs after the base sets face, edge and line colors, so only edges and lines are
            // drawn in DisplayColor.
            seg.GetVisibilityControl().SetFaces(false).SetEdges(true);

            var displayMode = DisplayMode.ShadedWithEdges;
            _graphicsProvider.SegMgr.GetStyleSegment(GetSegmentGroupTags() + ": " + displayMode.ToString(), out var styleSeg);

            styleSeg.GetVisibilityControl().SetEdges(true);
            styleSeg.GetAttributeLockControl().SetLock(StyleSegmentLockTypes, true);

            seg.GetStyleControl().PushSegment(styleSeg, new HPS.ConditionalExpression("DisplayMode=" + displayMode.ToString()));

            // Edge and line weights are set on the segment itself, after the style push.
            seg.GetEdgeAttributeControl().SetWeight((float)DefaultLineAndEdgeThicknessPixels, HPS.Edge.SizeUnits.Pixels);
            seg.GetLineAttributeControl().SetWeight((float)DefaultLineAndEdgeThicknessPixels, HPS.Line.SizeUnits.Pixels);
        }
    }
}
