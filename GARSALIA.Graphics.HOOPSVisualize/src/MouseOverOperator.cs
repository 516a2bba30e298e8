/*
 * Tracks which graphics entity is under the cursor and reports Enter, Loiter and Leave transitions
 * to the provider's container. OnMouseMove first decides whether hover tracking may run. If the
 * hover feature is disabled or any registered override operator is active, it sends Leave for the
 * remembered entity, forgets it and marks itself inactive. Otherwise it point-selects at the
 * cursor through OnMouseOverSelection, which compares the hit with _prevSelEntityInfo. That field
 * and _wasDisabledDueToOverrideOper are the only state shared between the handlers, so OnMouseUp
 * and OnMouseLeave can tell whether hover was suppressed.
 */
using System.Collections.Generic;
using GARSALIA.Logging;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    internal class MouseOverOperator : CustomOperatorBase
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("MouseOverOperator");
        
        /// <summary>
        /// Entity last reported with Enter, or null when nothing is hovered. Every Leave in this
        /// class is sent for this value just before it is cleared or replaced.
        /// </summary>
        private SelectedEntityInfo _prevSelEntityInfo;
        /// <summary>
        /// Set by a move during which an override operator was active. It is cleared by the next
        /// unsuppressed move and by mouse up.
        /// </summary>
        private bool _wasDisabledDueToOverrideOper = false;
        
        /// <summary>
        /// Operators that take precedence over hover: while any of them has IsActive set, hover
        /// tracking is switched off.
        /// </summary>
        private List<CustomOperatorBase> _overrideOperators = new List<CustomOperatorBase>();
        public void AddOverrideOperator(CustomOperatorBase oper)
        {
            _overrideOperators.Add(oper);
        }
        
        public MouseOverOperator(HOOPSGraphicsProvider outer) : base(outer)
        {
            
        }

        public override bool OnMouseLeave(HPS.MouseState in_state)
        {
            // A suppressed move has already sent Leave and cleared the entity, so Leave is
            // reported here only when hover was live.
            if (_wasDisabledDueToOverrideOper == false && _prevSelEntityInfo != null)
            {
                _graphicsProvider.GetContainer().OnGraphicsEntityMouseOver(_prevSelEntityInfo,
                    MouseOverEventType.Leave, null);
                _prevSelEntityInfo = null;
            }
            return false;
        }

        public override bool OnMouseMove(HPS.MouseState in_state)
        {
            // The model lock is taken before this object's lock. OnMouseOverSelection takes the
            // model lock again, which C# lock allows on the same thread.
            lock (_graphicsProvider.ModelLock)
            {
                lock (this)
                {
                    bool disabledByOverrideOperator = false;
                    foreach (var oper in _overrideOperators)
                    {
                        if (oper.IsActive)
                        {
                            disabledByOverrideOperator = true;
                            break;
                        }
                    }
                    
                    // Both a disabled hover feature and an active override operator stop tracking.
                    // Only the override case is recorded, so that mouse up can restart hover
                    // selection afterwards.
                    if (_graphicsProvider.MouseOverSelectionModeFeatures.Enabled == false || disabledByOverrideOperator)
                    {
                        if (disabledByOverrideOperator)
                        {
                            _wasDisabledDueToOverrideOper = true;
                        }

                        if (_prevSelEntityInfo != null)
                        {
                            _graphicsProvider.GetContainer().OnGraphicsEntityMouseOver(_prevSelEntityInfo, 
                                MouseOverEventType.Leave, null);
                            _prevSelEntityInfo = null;
                        }
                        IsActive = false;
                        return false;
                    }
                    else
                    {
                        // Resuming after suppression: any remembered entity is dropped with a
                        // Leave before a fresh selection is made.
                        if (_wasDisabledDueToOverrideOper && _prevSelEntityInfo != null)
                        {
                            _graphicsProvider.GetContainer().OnGraphicsEntityMouseOver(_prevSelEntityInfo,
                                MouseOverEventType.Leave, null);
                            _prevSelEntityInfo = null;
                        }
                    }

                    _wasDisabledDueToOverrideOper = false;
                    // IsActive is the same flag this class reads on its override operators, so
                    // other operators can see that hover is running.
                    IsActive = true;

                    HPS.WindowPoint pt = in_state.GetLocation();
                    OnMouseOverSelection(new WindowPos() { x = pt.x, y = pt.y });
                    
                    return false;
                }
            }
        }
        
        public override bool OnMouseUp(HPS.MouseState in_state)
        {
            if (_wasDisabledDueToOverrideOper && _prevSelEntityInfo != null)
            {
                _graphicsProvider.GetContainer().OnGraphicsEntityMouseOver(_prevSelEntityInfo, 
                    MouseOverEventType.Leave, null);
                _prevSelEntityInfo = null;
            }
            
            // When a suppressing drag ends and hover is enabled, selection runs again at the
            // release point. The hovered entity is then reported without waiting for the next
            // move.
            if (_wasDisabledDueToOverrideOper && _graphicsProvider.MouseOverSelectionModeFeatures.Enabled)
            {
                HPS.WindowPoint pt = in_state.GetLocation();
                OnMouseOverSelection(new WindowPos() { x = pt.x, y = pt.y });
            }
            _wasDisabledDueToOverrideOper = false;

            return base.OnMouseUp(in_state);
        }

        /// <summary>
        /// Point-selects at pos and compares the hit entity with the remembered one. No hit before
        /// or now does nothing, a new hit sends Enter, the same entity sends Loiter, and a hit that
        /// disappears sends Leave. A different entity sends Leave then Enter: moving from entity A
        /// onto B gives Leave(A), Enter(B), and B is remembered.
        /// </summary>
        private void OnMouseOverSelection(WindowPos pos)
        {
            lock (_graphicsProvider.ModelLock)
            {
                HPS.WindowPoint pt = new HPS.WindowPoint(new HPS.Point(pos.x, pos.y, 0f));

                // Recorded before the selection runs. MouseSelectOperator reads this position in
                // place of the click position while hover is enabled.
                LastWindowPos = pos;
                
                SelectedEntityInfo selEntityInfo;
                GARSALIA.Core.Ray selectionRay;
                DoPointSelection(pt, out selEntityInfo,
                    _graphicsProvider.MouseOverSelectionModeFeatures,
                    out selectionRay);
                
                var previousGraphicsEntity = _prevSelEntityInfo?.Entity;
                var curSelGraphicsEntity = selEntityInfo?.Entity;

                if (previousGraphicsEntity == null && curSelGraphicsEntity == null)
                {
                    return;
                }
                else if (previousGraphicsEntity == null && curSelGraphicsEntity != null)
                {
                    _graphicsProvider.GetContainer().OnGraphicsEntityMouseOver(selEntityInfo, 
                        MouseOverEventType.Enter, selectionRay);
                    _prevSelEntityInfo = selEntityInfo;
                }
                else if (previousGraphicsEntity != null && curSelGraphicsEntity != null)
                {
                    // The entities are compared with the entity type's == operator, not the
                    // selection info objects.
                    if (previousGraphicsEntity == curSelGraphicsEntity)
                    {
                        // Loiter passes the new selection info and ray, but _prevSelEntityInfo
                        // keeps the info from the original Enter.
                        _graphicsProvider.GetContainer().OnGraphicsEntityMouseOver(selEntityInfo, 
                            MouseOverEventType.Loiter, selectionRay);
                    }
                    else
                    {
                        _graphicsProvider.GetContainer().OnGraphicsEntityMouseOver(_prevSelEntityInfo, 
                            MouseOverEventType.Leave, selectionRay);
                        _graphicsProvider.GetContainer().OnGraphicsEntityMouseOver(selEntityInfo,
                            MouseOverEventType.Enter, selectionRay);
                        _prevSelEntityInfo = selEntityInfo;
                    }
                }
                else if (previousGraphicsEntity != null && curSelGraphicsEntity == null)
                {
                    _graphicsProvider.GetContainer().OnGraphicsEntityMouseOver(_prevSelEntityInfo, 
                        MouseOverEventType.Leave, selectionRay);
                    _prevSelEntityInfo = null;
                }
            }
        }


    }
}
