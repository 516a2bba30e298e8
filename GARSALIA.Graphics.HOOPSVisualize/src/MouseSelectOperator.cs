/*
 * Turns a click into a point selection and reports it to the container. Each handler first
 * requires the event's buttons and modifier keys to match the GraphicalSelectionMethod this
 * instance was built with. OnMouseDown records the press point, and OnMouseMove forgets it once
 * the cursor moves outside the move tolerance. OnMouseUp selects only if that press point is still
 * held, the release is within tolerance, poly select is off and click selection is enabled. Every
 * handler returns false, so the event also reaches other operators.
 */
using System.Collections.Generic;
using GARSALIA.Logging;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    internal class MouseSelectOperator : CustomOperatorBase
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("MouseSelectOperator");
        
        /// <summary>
        /// Set by a matching press and cleared by a move outside tolerance. OnMouseUp reads it but
        /// does not clear it.
        /// </summary>
        HPS.WindowPoint? downPoint = null;

        GraphicalSelectionMethod _selMethod;
        public MouseSelectOperator(HOOPSGraphicsProvider outer, GraphicalSelectionMethod selMethod)
            : base(outer)
        {
            _selMethod = selMethod;
        }

        private bool CheckForMouseButton(HPS.MouseState ms)
        {
            // Builds a method from the event's left and right buttons and its Ctrl, Shift and Alt
            // state, so it can be compared with _selMethod as a whole. A Ctrl+Left press therefore
            // does not match an instance built for plain Left.
            GraphicalSelectionMethod selMethod = new GraphicalSelectionMethod(
                ms.GetActiveEvent().CurrentButton.Left(),
                ms.GetActiveEvent().CurrentButton.Right(),
                ms.GetModifierKeys().Control(),
                ms.GetModifierKeys().Shift(),
                ms.GetModifierKeys().Alt());
            if (_selMethod != selMethod)
            {
                return false;
            }

            //Disable pure mouse click selection without modifier keys. Keyboard keys for selection are also handeled.
            if (!_selMethod.ControlKey && !_selMethod.ShiftKey && !_selMethod.AltKey && 
                !_graphicsProvider.IsKeyPressed(System.Windows.Input.Key.None, true))
            {
                return false;
            }

            return true;
        }

        public override bool OnMouseDown(HPS.MouseState in_state)
        {
            lock (_graphicsProvider.ModelLock)
            {
                if (CheckForMouseButton(in_state) == false)
                {
                    return false;
                }

                downPoint = new HPS.WindowPoint(in_state.GetLocation());
                return false;
            }
        }

        public override bool OnMouseMove(HPS.MouseState in_state)
        {
            lock (_graphicsProvider.ModelLock)
            {
                if (CheckForMouseButton(in_state) == false)
                {
                    return false;
                }

                if (!downPoint.HasValue)
                {
                    return false;
                }

                // CheckMoveTol compares the press point with the current location. After one
                // failure the press is dropped, so the release cannot select even if the cursor
                // comes back.
                if (!CheckMoveTol(downPoint.Value, in_state.GetLocation()))
                {
                    downPoint = null;
                    return false;
                }
                return false;
            }
        }

        public override bool OnMouseUp(HPS.MouseState in_state)
        {
            lock (_graphicsProvider.ModelLock)
            {
                if (CheckForMouseButton(in_state) == false)
                {
                    return false;
                }

                if (!downPoint.HasValue)
                {
                    return false;
                }

                if (!CheckMoveTol(downPoint.Value, in_state.GetLocation()))
                {
                    return false;
                }

                // While poly select is on, left clicks build the polygon instead, so no point
                // selection is made.
                if (_graphicsProvider.EnablePolySelect)
                {
                    return false;
                }

                if (!_graphicsProvider.MouseClickSelectionModeFeatures.Enabled)
                {
                    return false;
                }

                HPS.WindowPoint pt = in_state.GetLocation();
                OnMouseSelection(new WindowPos() {x = pt.x, y = pt.y }, _selMethod);
                return false;
            }
        }

        /// <summary>
        /// Public, so it can also be called with a position directly. When it is reached from
        /// OnMouseUp, the model lock is already held and is taken again.
        /// </summary>
        public void OnMouseSelection(WindowPos pos, GraphicalSelectionMethod selMethod)
        {
            lock (_graphicsProvider.ModelLock)
            {
                // On large models, mouse over may have lagged, so the last known mouse
                //   position should be used instead of what is passed in
                if (_graphicsProvider.MouseOverSelectionModeFeatures.Enabled)
                {
                    // LastWindowPos is nullable. When the hover operator has recorded a position,
                    // that position replaces pos.
                    if (_graphicsProvider.MouseOverOperator?.LastWindowPos != null)
                    {
                        pos = _graphicsProvider.MouseOverOperator.LastWindowPos.GetValueOrDefault();
                    }
                }

                SelectedEntityInfo selectedEntityInfo;
                GARSALIA.Core.Ray selectionRay;
                DoPointSelection(new HPS.WindowPoint(pos.x, pos.y, 0f), out selectedEntityInfo,
                    _graphicsProvider.MouseClickSelectionModeFeatures,
                    out selectionRay);

                // The result is forwarded without checking for a hit, so the container receives
                // whatever DoPointSelection produced, null included.
                _graphicsProvider.GetContainer().OnGraphicsEntityMouseSelect(selectedEntityInfo, selMethod, selectionRay);
            }
        }
    }
}
