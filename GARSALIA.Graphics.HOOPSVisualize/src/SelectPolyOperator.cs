/*
 * Polygon selection built from clicks. While active, a left press with no key or only Alt held
 * adds a vertex, and a right press with no key removes the last one. Each move redraws the outline
 * from the vertices to the cursor, with animation while at least one vertex exists. The polygon is
 * submitted only when Enabled is set to true or CompleteCurrentSelection is called. It also needs
 * geometry selection enabled and at least two clicked vertices, and the cursor position is added
 * as the last vertex. A null _polyPoints means inactive, and each mouse handler then does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Graphics;
using GARSALIA.Logging;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    internal class SelectPolyOperator : ConstructRectangleOperator
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("SelectPolyOperator");

        /// <summary>
        /// Null from construction until Enabled is first set to true, and again after it is set to
        /// false. An empty list means the operator is active with no vertices yet.
        /// </summary>
        private List<HPS.WindowPoint> _polyPoints;
        /// <summary>
        /// Updated on every move and on presses that neither add nor remove a vertex. It serves as
        /// the trailing vertex both when drawing and when submitting.
        /// </summary>
        private HPS.WindowPoint _lastMousePos;

        private bool _enabled = true;
        public bool Enabled {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;

                // Setting Enabled to true submits any collected vertices with a
                // default-constructed method, then starts a fresh empty list. This is also what
                // creates the list for the first time.
                if (Enabled)
                {
                    CompleteCurrentSelection(new GraphicalSelectionMethod());
                }
                else
                {
                    CancelCurrentSelection();
                    // Nulling the list after cancelling switches every mouse handler off.
                    _polyPoints = null;
                }
            }
        }

        public void CompleteCurrentSelection(GraphicalSelectionMethod selMethod)
        {
            if (_graphicsProvider.GeomSelectionModeFeatures.Enabled)
            {
                int numPts = (_polyPoints == null) ? 0 : _polyPoints.Count;
                // Two clicked vertices plus the cursor make three points. For example, clicks at
                // (0,0) and (1,0) with the cursor at (0,1) submit a triangle.
                if (numPts >= 2)
                {
                    List<WindowPos> ptList = _polyPoints.Select(p => new WindowPos { x = p.x, y = p.y }).ToList();
                    ptList.Add(new WindowPos { x = _lastMousePos.x, y = _lastMousePos.y });
                    OnPolygonSelection(ptList, selMethod);
                }
            }
            // Runs whether or not anything was submitted, so the vertices are discarded here in
            // every case.
            CancelCurrentSelection();
        }

        public void CancelCurrentSelection()
        {
            // Replacing the list rather than nulling it keeps the operator active. With zero
            // vertices, UpdateAnimationState then stops the animation.
            _polyPoints = new List<HPS.WindowPoint>();
            ClearGeom();
            UpdateAnimationState();
        }

        public void OnPolygonSelection(List<WindowPos> pts, GraphicalSelectionMethod selMethod)
        {
            HPS.Point[] hpsPts = pts.Select(p => new HPS.Point(p.x, p.y, 0f)).ToArray();

            List<SelectedEntityInfo> selectedEntityInfoList;
            GARSALIA.Core.Ray selRay = null;
            // Uses the geometry selection features, the same settings that gate
            // CompleteCurrentSelection.
            DoPolygonSelection(hpsPts, out selectedEntityInfoList, _graphicsProvider.GeomSelectionModeFeatures, out selRay);

            _graphicsProvider.GetContainer().OnGraphicsEntitiesGeomSelect(selectedEntityInfoList, selMethod, selRay);
        }

        public SelectPolyOperator(HOOPSGraphicsProvider graphicsProvider) :
            base(graphicsProvider, HPS.MouseButtons.ButtonLeft(), HPS.ModifierKeys.KeyAlt())
        {
            SetDefaults();
        }

        private void SetDefaults()
        {
            _enableAnimation = true;
        }

        private void UpdateAnimationState()
        {
            bool shouldBeAnimating = false;
            // Animation runs whenever at least one vertex exists, since the last edge follows the
            // cursor.
            if (_polyPoints != null && _polyPoints.Count() >= 1)
            {
                shouldBeAnimating = true;
            }

            if (shouldBeAnimating)
            {
                StartAnimation();
            }
            else
            {
                StopAnimation();
            }
        }

        private void Draw()
        {
            if (_polyPoints != null && Enabled == true)
            {
                if (_polyPoints.Count() >= 1)
                {
                    // One slot beyond the vertex count holds the cursor position. For example, 3
                    // vertices give a 4-point array ending at _lastMousePos.
                    HPS.WindowPoint[] ptArray = new HPS.WindowPoint[_polyPoints.Count() + 1];
                    for (int i = 0; i < _polyPoints.Count; i++)
                    {
                        ptArray[i] = _polyPoints[i];
                    }

                    ptArray[_polyPoints.Count()] = _lastMousePos;
                    ConstructPolySelectCommon(ptArray);
                }
                else
                {
                    ClearGeom();
                }
            }
        }

        public override bool OnMouseDown(HPS.MouseState in_state)
        {
            lock (_graphicsProvider.ModelLock)
            { 
                if (_polyPoints != null && Enabled == true)
                {
                    if (in_state.GetButtons() == HPS.MouseButtons.ButtonLeft() &&
                        (_graphicsProvider.IsKeyPressed(System.Windows.Input.Key.None, true) ||
                         _graphicsProvider.IsKeyPressed(System.Windows.Input.Key.LeftAlt, true) ||
                         _graphicsProvider.IsKeyPressed(System.Windows.Input.Key.RightAlt, true)))
                    {
                        HPS.WindowPoint pt = in_state.GetLocation();
                        _polyPoints.Add(pt);
                        _graphicsProvider.GetContainer().OnPolySelectPointAdded(new WindowPos() {x = pt.x, y = pt.y });
                        Draw();
                    }
                    else if (in_state.GetButtons() == HPS.MouseButtons.ButtonRight() && _graphicsProvider.IsKeyPressed(System.Windows.Input.Key.None, true))
                    {
                        // A right press with no vertices changes nothing.
                        if (_polyPoints.Count() > 0)
                            _polyPoints.RemoveAt(_polyPoints.Count() - 1);
                        Draw();
                    }
                    else
                    {
                        // Any other press only updates the position used as the trailing vertex.
                        _lastMousePos = in_state.GetLocation();
                    }
                }
                return false;
            }
        }

        public override bool OnMouseMove(HPS.MouseState in_state)
        {
            lock (_graphicsProvider.ModelLock)
            { 
                if (_polyPoints != null && Enabled == true)
                {
                    _lastMousePos = in_state.GetLocation();
                    Draw();
                    // The animation state is checked again after each move, so it starts once the
                    // first vertex exists.
                    UpdateAnimationState();
                }
                return false;
            }
        }

        public override bool OnMouseUp(HPS.MouseState in_state)
        {
            lock (_graphicsProvider.ModelLock)
            { 
                if (_polyPoints != null && Enabled == true)
                {
                    UpdateAnimationState();
                }
                return false;
            }
        }
    }
}
