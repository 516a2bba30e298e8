/*
 * Draws a rubber-band selection rectangle while the user drags, and keeps the final rectangle for
 * subclasses. The rectangle lives in a per-instance overlay segment whose camera maps window
 * coordinates straight onto geometry. Mouse down records the start point and whether the trigger
 * matched. Mouse move redraws the rectangle, or clears it if the pointer stays within tolerance.
 * Mouse up turns a drag into a stored rectangle and returns true. An optional timer cycles
 * pre-built line patterns to animate the outline. OnViewAttached must run before the mouse
 * handlers, since it creates the segment they draw into.
 */
using HPS;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GARSALIA.Graphics;
using Color = System.Drawing.Color;


namespace GARSALIA.Graphics.HOOPSVisualize
{
    /// <summary>
    /// Forwards each timer tick to the owning operator's OnAnimate, skipping ticks while the
    /// graphics provider is inactive.
    /// </summary>
    class CROAnimateTimer : GraphicsTimerBase
    {
        private ConstructRectangleOperator outer;
        public CROAnimateTimer(HOOPSGraphicsProvider graphicsProvider, ConstructRectangleOperator outer, int intervalMS)
            : base(graphicsProvider, intervalMS)
        {
            this.outer = outer;
        }

        public override void OnTimer(double elapsedTimeMS)
        {
            if (!_graphicsProvider.Active) return;
            outer.OnAnimate(elapsedTimeMS);
        }
    }
    class ConstructRectangleOperator : CustomOperatorBase
    {
        /// <summary>
        /// Chooses between SelectBoxCheckTriggers and CheckTriggers in DoTriggerCheck.
        /// </summary>
        protected bool _useSelectTriggerCheck = true;
        private bool _drawFaces;
        private bool _drawLines;
        private bool _useCenterMarker;

        /// <summary>
        /// Set by OnMouseUp when a drag completes; read through IsRectangleValid.
        /// </summary>
        private bool _isRectValid;
        private SegmentKey _scratchSeg;

        private Color _selectionBoxOutlineColor = Color.FromArgb(255, 255, 255, 255);
        public Color SelectionBoxOutlineColor
        {
            get { return _selectionBoxOutlineColor; }
            set
            {
                _selectionBoxOutlineColor = value;
                // Rebuilds the construction segment so the new colour is applied to the existing
                // overlay.
                SetupConstructionSegment();
            }
        }

        private Color _selectionBoxFillColor = Color.FromArgb(50, 255, 255, 255);
        public Color SelectionBoxFillColor
        {
            get { return _selectionBoxFillColor; }
            set
            {
                _selectionBoxFillColor = value;
                SetupConstructionSegment();
            }
        }

        private HPS.WindowPoint _startPoint;
        private HPS.Rectangle _rect;
        private HPS.LineKey _tempLineKey;
        private HPS.PolygonKey _tempPolygonKey;
        private HPS.MarkerKey _tempMarkerKey;

        private CROAnimateTimer _animateTimer;
        protected bool _enableAnimation;

        /// <summary>
        /// Tracks whether ConstructRectCommon or ConstructPolySelectCommon has drawn anything, so
        /// ClearGeom flushes and redraws only when needed.
        /// </summary>
        private bool _hasGeom;

        /// <summary>
        /// Shared across instances and guarded by _nextInstanceIDLock, so each operator gets a
        /// distinct segment name.
        /// </summary>
        private static int _nextInstanceID = 0;
        private static object _nextInstanceIDLock = new object();
        private int _instanceID;

        /// <summary>
        /// Five points trace the corners (x0,y0), (x0,y1), (x1,y1), (x1,y0) and return to the
        /// first, because a polyline is not closed on its own.
        /// </summary>
        static HPS.LineKey InsertRectangle(HPS.SegmentKey seg, float x0, float y0, float x1, float y1)
        {
            HPS.Point[] pts = new HPS.Point[5];
            pts[0] = new HPS.Point(x0, y0, 0);
            pts[1] = new HPS.Point(x0, y1, 0);
            pts[2] = new HPS.Point(x1, y1, 0);
            pts[3] = new HPS.Point(x1, y0, 0);
            pts[4] = new HPS.Point(x0, y0, 0);
            return seg.InsertLine(pts);
        }

        static HPS.PolygonKey InsertPolygon(HPS.SegmentKey seg, float x0, float y0, float x1, float y1)
        {
            HPS.Point[] pts = new HPS.Point[5];
            pts[0] = new HPS.Point(x0, y0, 0);
            pts[1] = new HPS.Point(x0, y1, 0);
            pts[2] = new HPS.Point(x1, y1, 0);
            pts[3] = new HPS.Point(x1, y0, 0);
            pts[4] = new HPS.Point(x0, y0, 0);
            return seg.InsertPolygon(pts);
        }

        static HPS.PolygonKey InsertPolySelectPolygon(HPS.SegmentKey seg, HPS.WindowPoint[] windowPts)
        {
            // A polygon needs at least three vertices, so fewer points insert nothing and return
            // null.
            if (windowPts.Length < 3)
                return null;

            HPS.Point[] pts = new HPS.Point[windowPts.Length + 1];
            for (int i = 0; i < windowPts.Length; i++)
            {
                var wp = windowPts[i];
                pts[i] = new HPS.Point(wp.x, wp.y, wp.z);
            }
            // The first point is repeated at the end to close the outline.
            pts[windowPts.Length] = pts[0];

            return seg.InsertPolygon(pts);
        }

        static HPS.LineKey InsertPolySelectLine(HPS.SegmentKey seg, HPS.WindowPoint[] windowPts)
        {
            HPS.Point[] pts = new HPS.Point[windowPts.Length + 1];
            for (int i = 0; i < windowPts.Length; i++)
            {
                var wp = windowPts[i];
                pts[i] = new HPS.Point(wp.x, wp.y, wp.z);
            }
            pts[windowPts.Length] = pts[0];

            return seg.InsertLine(pts);
        }
        protected void StartAnimation()
        {
            if (!_enableAnimation)
                return;
        }

        protected void StopAnimation()
        {
            if (!_enableAnimation)
                return;
        }

        private void SetDefaults()
        {
            _drawFaces = true;
            _drawLines = true;
            _useCenterMarker = false;
            _isRectValid = false;
            IsActive = false;
            _enableAnimation = false;
            _hasGeom = false;

            lock (_nextInstanceIDLock)
            {
                // The zero check keeps an ID once assigned, so calling SetDefaults again does not
                // consume a new number. The first operator gets ID 1.
                if (_instanceID == 0)
                    _instanceID = ++_nextInstanceID;
            }
        }

        public ConstructRectangleOperator(HOOPSGraphicsProvider graphicsProvider, HPS.MouseButtons mouseTrigger, HPS.ModifierKeys modifierTrigger)
            : base(graphicsProvider, mouseTrigger, modifierTrigger)
        {
            SetDefaults();
        }

        public ConstructRectangleOperator(HOOPSGraphicsProvider graphicsProvider, HPS.MouseButtons mouseTrigger)
            : base(graphicsProvider, mouseTrigger)
        {
            SetDefaults();
        }

        public ConstructRectangleOperator(HOOPSGraphicsProvider graphicsProvider, HPS.MouseButtons mouseTrigger, System.Windows.Input.Key keyTrigger)
            : base(graphicsProvider, mouseTrigger, keyTrigger)
        {
            SetDefaults();
        }

        protected bool IsRectangleValid()
        {
            return _isRectValid;
        }

        protected HPS.Rectangle GetRectangle()
        {
            return _rect;
        }

        private string[] _marchingAntsLinePatternNames;
        private int _marchingAntLinePatternIdx;
        const int _animateTimerIntervalMS = 150;

        /// <summary>
        /// Expands widths into a 0/1 mask. For example, (5, 3) gives [1,1,1,1,1,0,0,0].
        /// </summary>
        private string[] BuildMarchingAntsLinePatterns(int solidWidth, int blankWidth, Color solidColor, HPS.PortfolioKey portfolio)
        {
            int patternLength = solidWidth + blankWidth;
            int[] pattern = new int[patternLength];
            for (int i = 0; i < patternLength; i++)
                pattern[i] = i < solidWidth ? 1 : 0;

            return BuildMarchingAntsLinePatterns(pattern, solidColor, portfolio);
        }

        /// <summary>
        /// Builds one line pattern per rotation of the mask. Each pattern run-length encodes equal
        /// values into solid (coloured) and blank elements sized in world units. The mask is then
        /// rotated right by one. For [1,1,1,1,1,0,0,0], pattern 0 is solid 5, blank 3. The rotated
        /// mask [0,1,1,1,1,1,0,0] gives pattern 1: blank 1, solid 5, blank 2. After Length
        /// rotations the caller's array is back in its original order. Returns the names
        /// "marchingAntsLinePattern-0" through "-(n-1)", or null for an empty mask.
        /// </summary>
        private string[] BuildMarchingAntsLinePatterns(int[] pattern, Color solidColor, HPS.PortfolioKey portfolio)
        {
            if (pattern.Length == 0)
                return null;

            List<string> linePatternNames = new List<string>();

            for (int pat = 0; pat < pattern.Length; pat++)
            {

                List<LinePatternElement> linePatternElements = new List<LinePatternElement>();

                int lastValue = 0;

                for (int p = 0; p < pattern.Length; p++)
                {
                    int curVal = pattern[p];

                    // Start of a new run of equal values
                    if (p == 0 || curVal != lastValue)
                    {
                        // Look forward to accumulate total
                        int cnt = 1;
                        for (int pp = p + 1; pp < pattern.Length; pp++)
                        {
                            if (pattern[pp] != curVal)
                                break;
                            cnt++;
                        }

                        if (curVal == 1)
                        {
                            /// Solid
                            var e = new SolidLinePatternElement();
                            e.SetSize((float)cnt, LinePattern.SizeUnits.World);
                            e.SetColor(solidColor.GetHPSColorRGBA());
                            linePatternElements.Add(e);
                        }
                        else
                        {
                            /// Blank
                            var e = new BlankLinePatternElement();
                            e.SetSize((float)cnt, LinePattern.SizeUnits.World);
                            linePatternElements.Add(e);
                        }
                    }

                    lastValue = curVal;
                }

                // Build each required pattern
                LinePatternParallelKit lpp = new LinePatternParallelKit();
                lpp.SetBody(linePatternElements.ToArray());

                LinePatternKit lpk = new LinePatternKit();
                lpk.SetParallels(new LinePatternParallelKit[] { lpp });

                string linePatternName = "marchingAntsLinePattern-" + pat.ToString();
                linePatternNames.Add(linePatternName);

                portfolio.DefineLinePattern(linePatternName, lpk);

                // Rotates right by one, wrapping the last entry to the front, so the next pattern
                // is shifted one unit along the line.
                int temp = pattern[pattern.Length - 1];
                for (int bit = pattern.Length-1; bit>0; bit--)
                {
                    pattern[bit] = pattern[bit - 1];
                }
                pattern[0] = temp;
            }

            return linePatternNames.ToArray();
        }

        /// <summary>
        /// Applies the next pattern name and wraps the index. With 8 names and the 150 ms timer,
        /// one full cycle takes 1.2 s. It then asks the container to redraw.
        /// </summary>
        public void OnAnimate(double elapsedTimeMS)
        {
            _scratchSeg.GetLineAttributeControl().SetPattern(_marchingAntsLinePatternNames[_marchingAntLinePatternIdx++]);
            if (_marchingAntLinePatternIdx >= _marchingAntsLinePatternNames.Length)
                _marchingAntLinePatternIdx = 0;

            _graphicsProvider.GetContainer().OnUpdateRequestedByProvider();
        }

        /// <summary>
        /// Finds or creates the nested segment path under the view, ending in a segment named per
        /// instance, such as "ConstructRectangleOperator-1". It draws in the overlay. Its
        /// orthographic camera sits at z=1, looks at the origin, and has a 2×2 field. That makes
        /// local x and y span -1..1 like window space, so window points can be inserted without
        /// conversion.
        /// </summary>
        private void SetupConstructionSegment()
        {
            string constructSegsName = "GARSALIA construction segments";
            string constructPolygonsSegName = "construction polygons";
            string constructSegName = "ConstructRectangleOperator-" + _instanceID.ToString();

            _scratchSeg = _graphicsProvider.ViewKey
                .Subsegment(constructSegsName) // look for construct polygon collection segment
                .Subsegment(constructPolygonsSegName) // look for construct polygon collection segment
                .Subsegment(constructSegName); // look for specific zoom box segment

            _scratchSeg.GetDrawingAttributeControl().SetOverlay(Drawing.Overlay.Default);
            _scratchSeg.GetCameraControl()
                .SetProjection(Camera.Projection.Orthographic)
                .SetPosition(new HPS.Point(0, 0, 1))
                .SetTarget(new HPS.Point(0, 0, 0))
                .SetUpVector(new HPS.Vector(0, 1, 0))
                .SetField(2, 2);

            Color lineColor = SelectionBoxOutlineColor;
            Color faceColor = SelectionBoxFillColor;

            _scratchSeg.GetMaterialMappingControl()
                .SetFaceColor(faceColor.GetHPSColorRGBA())
                .SetLineColor(lineColor.GetHPSColorRGBA())
                .SetMarkerColor(lineColor.GetHPSColorRGBA());
            _scratchSeg.GetVisibilityControl()
                .SetEdges(false)
                .SetLines(true)
                .SetPerimeterEdges(false);
            // "zoomrectlinepattern" is defined in OnViewAttached, which calls this method only
            // after defining it.
            _scratchSeg.GetLineAttributeControl().SetWeight(1, Line.SizeUnits.World)
                .SetPattern("zoomrectlinepattern");

            if (_enableAnimation)
            {
                // With 5 solid and 3 blank units, 8 patterns are built, one per shift position.
                _marchingAntsLinePatternNames = BuildMarchingAntsLinePatterns(5, 3, lineColor, _graphicsProvider.View.GetPortfolioKey());
                _marchingAntLinePatternIdx = 0;
                _animateTimer = new CROAnimateTimer(_graphicsProvider, this, _animateTimerIntervalMS);
            }
        }

        public override void OnViewAttached(HPS.View attachedView)
        {
            lock (_graphicsProvider.ModelLock)
            {
                HPS.PortfolioKey portfolio = _graphicsProvider.View.GetPortfolioKey();

                HPS.GlyphDefinition centerWindowGlyphDef;
                // The "plus" glyph is defined only if the portfolio lacks it; the line pattern
                // below is redefined on every attach.
                if (!portfolio.ShowGlyphDefinition("plus", out centerWindowGlyphDef))
                {
                    centerWindowGlyphDef = portfolio.DefineGlyph("plus", HPS.GlyphKit.GetDefault(HPS.Glyph.Default.Cross));
                }

                HPS.LinePatternKit lpk = HPS.LinePatternKit.GetDefault(HPS.LinePattern.Default.DashDotVeryLong);
                portfolio.DefineLinePattern("zoomrectlinepattern", lpk);

                SetupConstructionSegment();
            }
        }

        private bool DoTriggerCheck(HPS.MouseState in_state)
        {
            if (_useSelectTriggerCheck)
                return SelectBoxCheckTriggers(in_state);
            else
                return CheckTriggers(in_state);
        }

        public override bool OnMouseDown(HPS.MouseState in_state)
        {
            if (IsDragEntityOperatorActive())
                return false;

            // The start point is recorded on every press, triggered or not, so OnMouseMove
            // measures from the latest press.
            _wasTriggered = DoTriggerCheck(in_state);
                _startPoint = in_state.GetLocation();

            return base.OnMouseDown(in_state);
        }

        bool _wasTriggered = false;
        public override bool OnMouseMove(HPS.MouseState in_state)
        {
            lock (_graphicsProvider.ModelLock)
            {
                if (IsDragEntityOperatorActive())
                    return false;

                bool moved = false;
                // The pointer counts as dragging only while both the press and the current state
                // match the trigger and CheckMoveTol fails. Otherwise the start point follows the
                // pointer, so a later drag begins where the trigger becomes active.
                if (_wasTriggered && DoTriggerCheck(in_state))
                {
                    if(!CheckMoveTol(_startPoint,in_state.GetLocation()))
                        moved = true;
                }
                else
                {
                    _startPoint = in_state.GetLocation(); // reset
                }

                if (moved)
                {
                    ConstructRectCommon(in_state.GetLocation());

                    StartAnimation();


                    IsActive = true;
                }
                else
                {
                    StopAnimation();
                    // Clears any rectangle left from a drag that returned within tolerance. If the
                    // segment key is no longer valid, it is rebuilt instead so later draws have a
                    // live segment.
                    try
                    {
                        _scratchSeg.Flush(Search.Type.Geometry);
                    }
                    catch (InvalidObjectException)
                    {
                        SetupConstructionSegment();
                    }

                    IsActive = false;
                }

                return false;

            }
        }

        public override bool OnMouseUp(HPS.MouseState in_state)
        {
            lock (_graphicsProvider.ModelLock)
            {
                if (IsDragEntityOperatorActive())
                    return false;

                _wasTriggered = DoTriggerCheck(in_state);

                bool isActionFinished = false;
                if (IsActive)
                {
                    // The rectangle is built from the release and press points. HPS.Rectangle
                    // takes their extents, so the drag direction does not matter.
                    HPS.Point endWindowPt = new HPS.Point(in_state.GetLocation());

                    HPS.Point[] pts = { endWindowPt, _startPoint };
                    _rect = new HPS.Rectangle(2, pts);

                    _isRectValid = true;
                    isActionFinished = true;
                }

                StopAnimation();

                try
                {
                    // Geometry is flushed on every release, whether or not a drag finished, so no
                    // rubber band stays on screen.
                    _scratchSeg.Flush(Search.Type.Geometry);
                }
                catch (InvalidObjectException)
                {
                    SetupConstructionSegment();
                }

                IsActive = false;

                // True only when a drag finished and a new rectangle was stored.
                return isActionFinished;

            }
        }

        protected void ClearGeom()
        {
            if (!_hasGeom) return;

            try
            {
                _scratchSeg.Flush(Search.Type.Geometry);
                _graphicsProvider.GetContainer().OnUpdateRequestedByProvider();
            }
            catch (InvalidObjectException)
            {
                SetupConstructionSegment();
            }
            _hasGeom = false;

        }

        /// <summary>
        /// Deletes the previous temporary keys before inserting, so only one rectangle exists at a
        /// time. Faces and outline share the corners start point and current point. The centre
        /// marker sits at their midpoint: start (-0.5,0) and current (0.5,0.4) give (0,0.2).
        /// </summary>
        private bool ConstructRectCommon(HPS.WindowPoint in_loc)
        {
            if (_tempLineKey != null)
                _tempLineKey.DeleteSafe();
            if (_tempMarkerKey != null)
                _tempMarkerKey.DeleteSafe();
            if (_tempPolygonKey != null)
                _tempPolygonKey.DeleteSafe();

            if (_drawFaces)
            {
                _tempPolygonKey = InsertPolygon(_scratchSeg, _startPoint.x, _startPoint.y, in_loc.x, in_loc.y);
            }
            if (_drawLines)
            {
                _tempLineKey = InsertRectangle(_scratchSeg, _startPoint.x, _startPoint.y, in_loc.x, in_loc.y);
            }

            if (_useCenterMarker)
            {
                HPS.Point p = new HPS.Point(_startPoint) + ((new HPS.Point(in_loc) - new HPS.Point(_startPoint)) * 0.5f);
                _tempMarkerKey = _scratchSeg.InsertMarker(p);
            }

            _graphicsProvider.GetContainer().OnUpdateRequestedByProvider();
            _hasGeom = true;

            return true;

        }

        /// <summary>
        /// Same redraw cycle as ConstructRectCommon but for an arbitrary outline in window
        /// coordinates, with no centre marker. With fewer than three points, only the outline is
        /// drawn because InsertPolySelectPolygon returns null.
        /// </summary>
        protected bool ConstructPolySelectCommon(HPS.WindowPoint[] windowPts)
        {

            if (_tempLineKey != null)
                _tempLineKey.DeleteSafe();
            if (_tempMarkerKey != null)
                _tempMarkerKey.DeleteSafe();
            if (_tempPolygonKey != null)
                _tempPolygonKey.DeleteSafe();

            if (_drawFaces)
            {
                _tempPolygonKey = InsertPolySelectPolygon(_scratchSeg, windowPts);
            }
            if (_drawLines)
            {
                _tempLineKey = InsertPolySelectLine(_scratchSeg, windowPts);
            }

            _graphicsProvider.GetContainer().OnUpdateRequestedByProvider();
            _hasGeom = true;

            return true;

        }
    }
}
