/*
 * Draws one marker point at the translation of the entity's Frame. The point has no geometry of
 * its own: it is one vertex in a single-point shell that SegMgr hands out, tracked through one of
 * four handles, one for each display state (plain, highlighted, selected, and selected plus
 * highlighted). InnerUpdate picks the handle from Visible, Selected and Highlighted, pushes the
 * point into that handle's shell and removes it from the other three. A hidden point is removed
 * from all four. InitNewSegment sets the glyph portfolio, vertex color, marker size and culling on
 * each new segment made for these points.
 */
using HPS;
using System;
using System.Collections.Generic;
using System.Reflection;
using GARSALIA;
using GARSALIA.Graphics;
using GARSALIA.Geometry;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    internal class HOOPSGraphicsPoint : HOOPSGraphicsEntity, IGraphicsPoint
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(MethodBase.GetCurrentMethod().DeclaringType.Name);

        public PointMarkerType PointMarkerType { get; set; }
        public PointSizeUnits  PointSizeUnits  { get; set; }
        /// <summary>
        /// The size is in PointSizeUnits and is cast to float wherever it reaches HOOPS or the tag
        /// strings.
        /// </summary>
        public double PointSize { get; set; } = 12;

        /// <summary>
        /// Each handle records which shell the point sits in and its vertex index there, for one
        /// display state. The name passed to each handle only appears in that handle's ID.
        /// </summary>
        private HOOPSGraphicsPointHandle _visibleHandle;
        private HOOPSGraphicsPointHandle _highlightHandle;
        private HOOPSGraphicsPointHandle _selectHandle;
        private HOOPSGraphicsPointHandle _highlectHandle;

        // constructor/destructor

        public HOOPSGraphicsPoint(HOOPSGraphicsProvider graphicsProvider)
            : base(graphicsProvider)
        {
            _visibleHandle    = new HOOPSGraphicsPointHandle(_graphicsProvider, this, "visible");
            _highlightHandle  = new HOOPSGraphicsPointHandle(_graphicsProvider, this, "highlight");
            _selectHandle     = new HOOPSGraphicsPointHandle(_graphicsProvider, this, "select");
            _highlectHandle   = new HOOPSGraphicsPointHandle(_graphicsProvider, this, "highlect");
        }

        // polymorphic methods

        public override BoundingKit ComputeBoundingKit()
        {
            HPS.Point ptLoc = Frame.GetTranslation().GetHPSPoint();
            // The bounding box has zero volume: both corners are the point's location.
            SimpleCuboid boundingVolume = new SimpleCuboid(ptLoc, ptLoc);
            BoundingKit boundingKit = new BoundingKit();
            boundingKit.SetVolume(boundingVolume);
            return boundingKit.Validate("(point) bounding");
        }

        public override Rectangle ComputeExtent()
        {
            HPS.Point ptWorld;
            // ptWorld receives the point converted from world space into cropping-plane
            // coordinates, even though the name says world.
            _graphicsProvider.GetBaseKeyPath().
                ConvertCoordinate(
                    Coordinate.Space.World,
                    Frame.GetTranslation().GetHPSPoint(),
                    Coordinate.Space.CroppingPlane,
                    out ptWorld);
            // The extent pads the point by 0.02 on each side in cropping-plane units. Example: a
            // point at (0.5, -0.1) gives x from 0.48 to 0.52 and y from -0.12 to -0.08.
            float xSize = 0.02f;
            float ySize = 0.02f;
            return new Rectangle(
                ptWorld.x - xSize,
                ptWorld.x + xSize,
                ptWorld.y - ySize,
                ptWorld.y + ySize);
        }

        public override List<NVector> GetEntityVertices()
        {
            return new List<NVector>() { Frame.GetTranslation() };
        }

        public override string GetSegmentGroupTags()
        {
            string s = "";

            s += base.GetSegmentGroupTags();

            // The comma goes in only when the base tags are not empty. Example: base tags "A" with
            // a Star marker of size 12 in Pixels give "A, Points, PointMarkerType=Star,
            // PointSize=12, PointSizeUnits=Pixels".
            if (s.Length > 0)
            {
                s += ", ";
            }
            float pointSize = (float)PointSize;
            s += String.Format("Points, PointMarkerType={0}, PointSize={1}, PointSizeUnits={2}",
                this.PointMarkerType, pointSize, this.PointSizeUnits);

            return s;
        }

        /// <summary>
        /// Builds the same string as GetSegmentGroupTags but starts from the tags without the
        /// display color. InnerUpdate prefixes the result with a state marker when the point is
        /// highlighted or selected.
        /// </summary>
        private string GetHighlightSegmentGroupTags()
        {
            string s = "";

            s += GetSegmentGroupTagsWithoutDisplayColor();

            if (s.Length > 0)
            {
                s += ", ";
            }
            float pointSize = (float)PointSize;
            s += String.Format("Points, PointMarkerType={0}, PointSize={1}, PointSizeUnits={2}",
                this.PointMarkerType, pointSize, this.PointSizeUnits);

            return s;
        }

        public override void InitNewSegment(SegmentKey seg)
        {
            base.InitNewSegment(seg);

            // setup glyphs for marker portfolio

            Glyph.Default defaultGlyph = Glyph.Default.X_Symbol;
            // Any marker type that has no case here keeps the X_Symbol default.
            switch (PointMarkerType)
            {
                case PointMarkerType.X_Symbol       : defaultGlyph = Glyph.Default.X_Symbol; break;
                case PointMarkerType.Point          : defaultGlyph = Glyph.Default.Dot; break;
                case PointMarkerType.Triangle       : defaultGlyph = Glyph.Default.Triangle; break;
                case PointMarkerType.Square         : defaultGlyph = Glyph.Default.Square; break;
                case PointMarkerType.Star           : defaultGlyph = Glyph.Default.Star; break;
                case PointMarkerType.SolidTriangleUp  : defaultGlyph = Glyph.Default.Solid_Triangle; break;
            }

            // The glyph name is built from the marker type, for example "PointMarkerGlyph-Star".
            // SetSymbol below looks up this name in the portfolio pushed onto this segment.
            string glyphName = "PointMarkerGlyph-" + this.PointMarkerType.ToString();

            GlyphKit glyph = GlyphKit.GetDefault(defaultGlyph);

            // Each call creates a new portfolio that holds just this one glyph definition.
            PortfolioKey myPortfolio = Database.CreatePortfolio();

            myPortfolio.DefineGlyph(glyphName, glyph);

            seg.GetPortfolioControl().Push(myPortfolio);

            // everything is visible

            seg.GetVisibilityControl().SetVertices(true);

            // now set the point color

            seg.GetMaterialMappingControl().SetVertexColor(DisplayColor.GetHPSColorRGBA());

            // now set the marker attributes

            Marker.SizeUnits sizeUnits = Marker.SizeUnits.Pixels;
            // Any units value without a case here keeps the Pixels default.
            switch (PointSizeUnits)
            {
                case PointSizeUnits.Pixels: sizeUnits = Marker.SizeUnits.Pixels; break;
                case PointSizeUnits.World: sizeUnits = Marker.SizeUnits.WorldSpace; break;
            }
            seg.GetMarkerAttributeControl().SetSize((float)PointSize, sizeUnits).
                    SetSymbol(glyphName);

            // now set the segment extent to 0; i.e. don't allow extent culling to occur on the points
            seg.GetCullingControl().SetExtent(0);
        }

        /// <summary>
        /// The first time a handle is pushed, it gets a shell and its segment from SegMgr for the
        /// given tags, applies the highlight options to that segment if any are given, and appends
        /// the point as a vertex. After that only the vertex position is replaced, so
        /// segTagsOverride and hok have no effect until the point is removed from that shell.
        /// </summary>
        private void PushToShell(HOOPSGraphicsPointHandle handle, string segTagsOverride, HighlightOptionsKit hok)
        {
            var ptLoc = Frame.GetTranslation();

            if (!handle.IsPointInShell())
            {
                _graphicsProvider.SegMgr.GetSinglePointShell(
                    this, segTagsOverride, out SegmentKey segKey, out ShellKey shellKey);
                if (hok != null)
                {
                    _graphicsProvider.WindowKey.GetHighlightControl().
                        Highlight(segKey, hok);
                }
                handle.AddPointToShell(ptLoc, shellKey);
            }
            else
            {
                handle.UpdatePointInShell(ptLoc);
            }
        }

        internal override void InnerUpdate()
        {
            base.InnerUpdate();

            // A hidden point is removed from every shell with full cleanup, and no handle is
            // pushed.
            if (!Visible)
            {
                InnerRemove(true);
                return;
            }

            // Selected plus highlighted is checked first, so it wins over selected alone, which
            // wins over highlighted. In each branch the new state's shell is filled before the
            // other three handles are cleared.
            if (Selected && Highlighted)
            {
                PushToShell(_highlectHandle, "<highlected>, " + GetHighlightSegmentGroupTags(),
                    _graphicsProvider.HighlectHOK);
                _visibleHandle.RemovePointFromShell(true);
                _highlightHandle.RemovePointFromShell(true);
                _selectHandle.RemovePointFromShell(true);
            }
            else if (Selected)
            {
                PushToShell(_selectHandle, "<selected>, " + GetHighlightSegmentGroupTags(),
                    _graphicsProvider.SelectHOK);
                _visibleHandle.RemovePointFromShell(true);
                _highlightHandle.RemovePointFromShell(true);
                _highlectHandle.RemovePointFromShell(true);
            }
            else if (Highlighted)
            {
                PushToShell(_highlightHandle, "<highlighted>, " + GetHighlightSegmentGroupTags(),
                    _graphicsProvider.HighlightHOK);
                _visibleHandle.RemovePointFromShell(true);
                _selectHandle.RemovePointFromShell(true);
                _highlectHandle.RemovePointFromShell(true);
            }
            else
            {
                // The plain state passes no tag override and no highlight options.
                PushToShell(_visibleHandle, null, null);
                _selectHandle.RemovePointFromShell(true);
                _highlightHandle.RemovePointFromShell(true);
                _highlectHandle.RemovePointFromShell(true);
            }
        }
        
        /// <summary>
        /// doCleanup is passed to every handle; when it is false each handle only forgets its shell
        /// reference.
        /// </summary>
        internal override void InnerRemove(bool doCleanup)
        {
            base.InnerRemove(doCleanup);

            _visibleHandle.RemovePointFromShell(doCleanup);
            _highlightHandle.RemovePointFromShell(doCleanup);
            _selectHandle.RemovePointFromShell(doCleanup);
            _highlectHandle.RemovePointFromShell(doCleanup);
        }

    } // class HOOPSGraphicsPoint
}
