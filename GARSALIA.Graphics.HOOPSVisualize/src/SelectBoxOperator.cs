/*
 * Drag-rectangle selection built on ConstructRectangleOperator. The base class tracks and draws
 * the rubber-band rectangle, and this class decides when a release becomes a box selection.
 * OnMouseMove sets _selectBoxIsActive only while exactly the trigger buttons and modifiers are
 * held. OnMouseUp needs that flag, the operator enabled, poly select off and geometry selection
 * enabled before it maps the modifiers to a GraphicalSelectionMethod and calls OnBoxSelection. The
 * drawn rectangle is cleared and a redraw requested before the result goes to the container.
 */
using System.Collections.Generic;
using GARSALIA.Logging;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    internal class SelectBoxOperator : ConstructRectangleOperator
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("SelectBoxOperator");
        
        /// <summary>
        /// Reset at the start of every move and set again only by a move that matched the trigger,
        /// so it reflects the most recent move.
        /// </summary>
        private bool _selectBoxIsActive = false;

        private bool _enabled = true;
        public bool Enabled {
            get {
                return _enabled;
            }
            // Disabling also discards any rectangle drawn so far. Enabling leaves the current
            // state as it is.
            set {
                _enabled = value;
                if (!Enabled)
                {
                    CancelCurrentSelection();
                }
            }
        }
        
        public SelectBoxOperator(HOOPSGraphicsProvider graphicsProvider, HPS.MouseButtons mouseTrigger, HPS.ModifierKeys modifierTrigger) : 
                    base(graphicsProvider, mouseTrigger, modifierTrigger)
        {
            // _enableAnimation is inherited, and each constructor of this class sets it to true.
            _enableAnimation = true;
        }

        public SelectBoxOperator(HOOPSGraphicsProvider graphicsProvider, HPS.MouseButtons mouseTrigger) : 
                    base(graphicsProvider, mouseTrigger)
        {
            _enableAnimation = true;
        }

        public SelectBoxOperator(HOOPSGraphicsProvider graphicsProvider, HPS.MouseButtons mouseTrigger, System.Windows.Input.Key keyTrigger) : 
                    base(graphicsProvider, mouseTrigger, keyTrigger)
        {
            _enableAnimation = true;
        }

        /// <summary>
        /// Removes the drawn rectangle and asks the container to redraw, so the rectangle also
        /// disappears from the screen.
        /// </summary>
        public void CancelCurrentSelection()
        {            
            ClearGeom();
            _graphicsProvider.GetContainer().OnUpdateRequestedByProvider();
        }

        public override bool OnMouseDown(HPS.MouseState in_state)
        {
            return base.OnMouseDown(in_state);
        }

        public override bool OnMouseMove(HPS.MouseState in_state)
        {
            _selectBoxIsActive = false;
            if (Enabled)
            {
                lock (_graphicsProvider.ModelLock)
                {
                    if (_graphicsProvider.EnablePolySelect)
                    {
                        return false;
                    }

                    bool retVal = false;
                    // Both comparisons are equality tests, so holding an extra modifier beyond the
                    // trigger leaves the flag false.
                    if (in_state.GetButtons() == GetMouseTrigger() && in_state.GetModifierKeys() == GetModifierTrigger())
                    {
                        _selectBoxIsActive = true;
                    }

                    // The base class runs even when the trigger did not match, so its rectangle
                    // tracking goes on either way.
                    retVal = base.OnMouseMove(in_state);
                    if (retVal == false)
                    {
                        return false;
                    }

                    IsRectangleValid();
                }
            }
            return false;
        }

        public override bool OnMouseUp(HPS.MouseState in_state)
        {
            if (Enabled)
            {
                lock (_graphicsProvider.ModelLock)
                {
                    if (_graphicsProvider.EnablePolySelect)
                    {
                        return false;
                    }

                    if (!_graphicsProvider.GeomSelectionModeFeatures.Enabled)
                    {
                        return false;
                    }

                    // A release the base class rejects, or one after a move without the trigger,
                    // discards the rectangle instead of selecting.
                    if (base.OnMouseUp(in_state) == false || _selectBoxIsActive == false)
                    {
                        ClearGeom();
                        _graphicsProvider.GetContainer().OnUpdateRequestedByProvider();
                        return false;
                    }

                    if (!IsRectangleValid())
                    {
                        // Returns true, marking the event as handled, without clearing the
                        // rectangle or selecting.
                        return true;
                    }

                    HPS.Rectangle rect = GetRectangle();
                    GraphicalSelectionMethod selMethod = GraphicalSelectionMethod.LeftClick;
                    HPS.ModifierKeys mods = in_state.GetModifierKeys();
                    // Modifiers are matched exactly as Ctrl, Shift, Alt or Ctrl+Shift. Any other
                    // combination, including none or Ctrl+Alt, keeps LeftClick.
                    if (mods == HPS.ModifierKeys.KeyControl())
                    {
                        selMethod = GraphicalSelectionMethod.ControlLeftClick;
                    }
                    else if (mods == HPS.ModifierKeys.KeyShift())
                    {
                        selMethod = GraphicalSelectionMethod.ShiftLeftClick;
                    }
                    else if (mods == HPS.ModifierKeys.KeyAlt())
                    {
                        selMethod = GraphicalSelectionMethod.AltLeftClick;
                    }
                    else if (mods == (HPS.ModifierKeys.KeyControl() + HPS.ModifierKeys.KeyShift()))
                    {
                        selMethod = GraphicalSelectionMethod.ShiftControlLeftClick;
                    }

                    // The rectangle is cleared and a redraw requested before the selection runs,
                    // so the result is not reported with the rubber band still on screen.
                    ClearGeom();
                    _graphicsProvider.GetContainer().OnUpdateRequestedByProvider();

                    OnBoxSelection(new WindowRect() { Left = rect.left, Top = rect.top, Right = rect.right, Bottom = rect.bottom }, selMethod);
                    _selectBoxIsActive = false;
                }
            }
            return false;
        }

        public void OnBoxSelection(WindowRect rect, GraphicalSelectionMethod selMethod)
        {
            if (!Enabled)
            {
                return;
            }

            lock (_graphicsProvider.ModelLock)
            {
                // HPS.Rectangle takes left, right, bottom, top, so the WindowRect fields are
                // passed in that order.
                HPS.Rectangle rectangle = new HPS.Rectangle(rect.Left, rect.Right, rect.Bottom, rect.Top);
                List<SelectedEntityInfo> selectedEntityInfoList;
                GARSALIA.Core.Ray selectionRay = null;

                DoBoxSelection(rectangle,
                    out selectedEntityInfoList,
                    _graphicsProvider.GeomSelectionModeFeatures,
                    out selectionRay);

                _graphicsProvider.GetContainer().OnGraphicsEntitiesGeomSelect(selectedEntityInfoList, selMethod, selectionRay);
            }
        }
    }
}
