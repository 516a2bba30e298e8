/*
 * Shared drag state for the camera and entity operators. Mouse-down records whether the configured
 * triggers matched. Each later move, under the provider's model lock, calls DoDrag with the
 * previous and current window points while the triggers still match. OnActivate runs at the first
 * dragged move and OnDeActivate runs on mouse-up. Subclasses override DoDrag, OnActivate and
 * UpdateDragStartState, and the mouse handlers stop early while IsDragEntityOperatorActive reports
 * true.
 */
using HPS;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    class DragOperatorBase : CustomOperatorBase
    {
        static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("DragOperatorBase");
        /// <summary>
        /// Window point of the previous move event, and null before the first move.
        /// </summary>
        private Point? _startPoint;
        // Whether or not this KeyOperator will trigger
        private bool _enabled;

        /// <summary>
        /// Set on mouse-down and mouse-up from CheckTriggers. A drag step runs only while this and
        /// the current event's triggers both match.
        /// </summary>
        protected bool _wasTriggered;

        /// <summary>
        /// Camera and window point captured by OnActivate, which subclasses use to measure the
        /// whole drag.
        /// </summary>
        protected CameraKit _activationCamera;
        protected Point _activationPoint;

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public DragOperatorBase(HOOPSGraphicsProvider graphicsProvider, HPS.MouseButtons mouseTrigger, HPS.ModifierKeys modifierTrigger) : base(graphicsProvider, mouseTrigger, modifierTrigger)
        {
            Enabled = true;
        }

        public DragOperatorBase(
            HOOPSGraphicsProvider graphicsProvider,
            HPS.MouseButtons mouseTrigger
            )
            : base(graphicsProvider, mouseTrigger)
        {
            Enabled = true;
        }

        public DragOperatorBase(HOOPSGraphicsProvider graphicsProvider, HPS.MouseButtons mouseTrigger, System.Windows.Input.Key keyTrigger) : base(graphicsProvider, mouseTrigger, keyTrigger)
        {
            Enabled = true;
        }

        public override bool OnMouseDown(MouseState in_state)
        {
            if (IsDragEntityOperatorActive())
            {
                return false;
            }
            this._wasTriggered = this.CheckTriggers(in_state);
            return base.OnMouseDown(in_state);
        }

        public override bool OnMouseMove(MouseState in_state)
        {
            if (!Enabled)
            {
                return false;
            }
            if (IsDragEntityOperatorActive())
            {
                return false;
            }
            lock (_graphicsProvider.ModelLock)
            {
                // The first move only seeds _startPoint and the subclass start state, and no drag
                // runs until a second point exists.
                if (!_startPoint.HasValue)
                {
                    _startPoint = new Point((Point)in_state.GetLocation());
                    UpdateDragStartState();
                    return false;
                }
                Point endPoint = new Point((Point)in_state.GetLocation());

                // If the triggers stop matching mid-drag, IsActive drops to false. The next
                // matching move then calls OnActivate again with a fresh camera and point.
                if (_wasTriggered && CheckTriggers(in_state))
                {
                    KeyPath keyPath = new KeyPath(in_state.GetEventPath());
                    if (!IsActive)
                    {
                        OnActivate(endPoint, keyPath);
                    }
                    IsActive = true;
                    // startPoint is the previous move's location, so DoDrag receives one step.
                    DoDrag(keyPath, _startPoint.Value, endPoint);
                }
                else
                {
                    IsActive = false;
                }
                // Advanced whether or not a drag ran.
                _startPoint = endPoint;
                
                // Runs after every move, so overrides recapture their start state on each event.
                UpdateDragStartState();
                return false;
            }
        }

        public override bool OnMouseUp(MouseState in_state)
        {
            // The drag is finished before the check below, which can return early.
            if (IsActive)
            {
                OnDeActivate();
            }
            if (IsDragEntityOperatorActive())
            {
                return false;
            }
            this._wasTriggered = this.CheckTriggers(in_state);
            return base.OnMouseUp(in_state);
        }

        protected virtual void UpdateDragStartState()
        {
        }

        protected virtual void OnActivate(Point activationPoint, KeyPath activationKeyPath)
        {
            this._activationCamera = this._graphicsProvider.LastCameraState;
            this._activationPoint = new Point(activationPoint);
        }

        protected virtual bool DoDrag(KeyPath keyPath, Point startPoint, Point endPoint)
        {
            return false;
        }

        protected virtual void OnDeActivate()
        {
        }
    }
}
