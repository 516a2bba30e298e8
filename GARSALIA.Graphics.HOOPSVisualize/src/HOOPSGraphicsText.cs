/*
 * Shows a text label at Frame's origin as HPS text, setting position, string, colour, size,
 * alignment, font and an optional rounded background through a TextKit. The first push inserts a
 * text key into the segment. Later pushes read the key's current kit back with Show, overwrite its
 * fields, and Set it on the same key instead of rebuilding it. With Background set, the highlight
 * kits switch to the filled-background variants and the segment gets face and edge colours. If
 * AlwaysOnTop is also set, the segment gets an overlay style that applies under the Technical
 * display mode. GetEntityVertices returns no vertices.
 */
using HPS;
using GARSALIA.Core;
using GARSALIA.Logging;
using System.Collections.Generic;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// Graphics text entity
    /// </summary>
    internal class HOOPSGraphicsText : HOOPSGraphicsWireGeometry, IGraphicsText
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("HOOPSGraphicsText");

        /// <summary>
        /// Text string to be displayed
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Font of the text
        /// </summary>
        public string Font { get; set; }

        /// <summary>
        /// Size of the text letter
        /// </summary>
        public double Size { get; set; }

        /// <summary>
        /// Size unit of the text letter
        /// </summary>
        public TextSizeUnits SizeUnits { get; set; }

        /// <summary>
        /// Alignment of the text
        /// </summary>
        public TextAlignmentType Alignment { get; set; }

        /// <summary>
        /// Whether to display the text with some background
        /// </summary>
        public bool Background { get; set; }

        /// <summary>
        /// Background Color
        /// </summary>
        public System.Drawing.Color BackgroundColor { get;  set; }

        /// <summary>
        /// With Background set, the filled-background kit variant is used for highlighting; the
        /// next two overrides pick selection and the combined case the same way.
        /// </summary>
        protected override HighlightOptionsKit GetHighlightHOK()
        {
            return Background ? HighlightHOKTextFilledBackground : HighlightHOKText;
        }

        protected override HighlightOptionsKit GetSelectHOK()
        {
            return Background ? SelectHOKTextFilledBackground : SelectHOKText;
        }

        protected override HighlightOptionsKit GetHighlectHOK()
        {
            return Background ? HighlectHOKTextFilledBackground : HighlectHOKText;
        }

        /// <summary>
        /// Returns a fresh empty list without calling the base, so text adds no vertices at all.
        /// </summary>
        public override List<NVector> GetEntityVertices()
        {
            return new List<NVector>();
        }

        public override bool IsGeometryValid(out string msg)
        {
            if (!base.IsGeometryValid(out msg))
                return false;

            // Zero or negative sizes fall under the 1e-14 threshold and are rejected, whatever
            // SizeUnits is.
            if (Size <= 1e-14)
            {
                msg = $"invalid size {Size}";
                return false;
            }

            return true;
        }

        public override string GetSegmentGroupTags()
        {
            // The background colour is part of the tags. With a white background, the suffix after
            // ",Text" is ", Background, Color [White]".
            var tags = base.GetSegmentGroupTags() + ",Text";

            if (Background)
                tags += $", Background, {BackgroundColor.ToString()}";

            return tags;
        }

        public override void InitNewSegment(SegmentKey seg)
        {
            base.InitNewSegment(seg);

            // Faces and edges take BackgroundColor and are made visible together with text, so the
            // filled box is drawn.
            if (Background)
            {
                seg.GetMaterialMappingControl().SetFaceColor(BackgroundColor.GetHPSColorRGBA()).SetEdgeColor(BackgroundColor.GetHPSColorRGBA());
                seg.GetVisibilityControl().SetFaces(true).SetEdges(true).SetText(true);
                seg.GetHiddenLineAttributeControl().SetRenderFaces(true);

                // The style segment is named from the tags plus the display mode, for example
                // "...,Text: Technical". It is pushed with the condition DisplayMode=Technical, so
                // the z-valued overlay applies only while that condition holds.
                if (AlwaysOnTop)
                {
                    var displayMode = DisplayMode.Technical;
                    _graphicsProvider.SegMgr.GetStyleSegment($"{GetSegmentGroupTags()}: {displayMode}", out SegmentKey hidden);
                    hidden.GetDrawingAttributeControl().SetOverlay(Drawing.Overlay.WithZValues);
       
                    seg.GetStyleControl().PushSegment(
                        hidden,
                        new ConditionalExpression($"{nameof(DisplayMode)}={displayMode}")
                        );
                }
                
                // Priority and transparent-face priority are locked on this segment.
                seg.GetAttributeLockControl().SetLock(AttributeLock.Type.Priority | AttributeLock.Type.TransparentFacePriority);
            }
        }

        public HOOPSGraphicsText(HOOPSGraphicsProvider graphicsProvider)
            : base(graphicsProvider)
        {
            // Defaults: 16-point "Open Sans", aligned centre-left.
            Font = "Open Sans";
            Size = 16;
            SizeUnits = TextSizeUnits.Points;
            Alignment = TextAlignmentType.CenterLeft;
        }

        protected override void PushToScene()
        {
            ValidateGeomKey();

            if (!IsGeometryValid(out string msg))
            {
                logger.Warn($"geom validation failed: {msg}");
                InnerRemove(true);
                return;
            }

            // The text key is reused across pushes, unlike the line and polygon entities, which
            // delete and reinsert their geometry.
            var textKey = GeomKey as TextKey;
            var position = Frame.GetTranslation().GetHPSPoint();

            _graphicsProvider.SegMgr.GetSegment(this, out SegmentKey seg);

            // When a key exists, Show replaces td with the key's current settings, and the fields
            // below are overwritten; otherwise a fresh kit is used.
            TextKit td = new TextKit();
            if (textKey != null)
                textKey.Show(out td);

            td.SetPosition(position);
            td.SetText(Text);
            td.SetColor(DisplayColor.GetHPSColorRGBA());
            // Vector preference is set on every push.
            td.SetPreference(HPS.Text.Preference.Vector);

            HPS.Text.SizeUnits sizeUnit;
            double sizeVal = Size;

            switch (SizeUnits)
            {
                // Points maps to points and Pixels to a size relative to the window.
                // World and any unknown value map to world-space units.
                case TextSizeUnits.Points:
                    sizeUnit = HPS.Text.SizeUnits.Points;
                    break;
                case TextSizeUnits.Pixels:
                    sizeUnit = HPS.Text.SizeUnits.WindowRelative;
                    break;
                case TextSizeUnits.World:
                default:
                    sizeUnit = HPS.Text.SizeUnits.WorldSpace;
                    break;
            }

            // Size is narrowed to float for HPS; sizeVal is used as given for every unit.
            td.SetSize((float)sizeVal, sizeUnit);

            HPS.Text.Alignment alignment;
            switch (Alignment)
            {
                case TextAlignmentType.CenterLeft:
                    alignment = HPS.Text.Alignment.CenterLeft;
                    break;
                case TextAlignmentType.BottomLeft:
                    alignment = HPS.Text.Alignment.BottomLeft;
                    break;    
                case TextAlignmentType.TopCenter:
                    alignment = HPS.Text.Alignment.TopCenter;
                    break;
                case TextAlignmentType.Center:
                    alignment = HPS.Text.Alignment.Center;
                    break;
                case TextAlignmentType.BottomCenter:
                    alignment = HPS.Text.Alignment.BottomCenter;
                    break;
                case TextAlignmentType.TopRight:
                    alignment = HPS.Text.Alignment.TopRight;
                    break;
                case TextAlignmentType.CenterRight:
                    alignment = HPS.Text.Alignment.CenterRight;
                    break;
                case TextAlignmentType.BottomRight:
                    alignment = HPS.Text.Alignment.BottomRight;
                    break;
                case TextAlignmentType.TopLeft:
                default:
                    alignment = HPS.Text.Alignment.TopLeft;
                    break;
            }

            td.SetAlignment(alignment);
            td.SetFont(Font);
            if (Background)
            {
                // "rounded_box" is the shape name passed to HPS for the background.
                td.SetBackground(true, "rounded_box");
            }

            // Only the first insertion registers a live key; later pushes update the key through
            // Set.
            if (textKey == null)
            {
                textKey = seg.InsertText(td);
                GeomKey = textKey;
                if(ValidateGeomKey())
                    AddLiveKey(textKey);
            }
            else
            {
                // The same key is updated in place, so segment, position and the live key
                // registration all stay the same.
                textKey.Set(td);
                ValidateGeomKey();
            }
        }
    }
}
