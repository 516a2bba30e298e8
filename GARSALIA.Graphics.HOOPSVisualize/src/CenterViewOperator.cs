/*
 * Recenters the view on a clicked point. A press that passes the trigger check arms the operator
 * and records its window location. A move that fails the move-tolerance check disarms it. A
 * release while armed shifts the camera toward that point. All three mouse handlers hold the
 * provider's ModelLock and return false.
 */
using HPS;
using GARSALIA.CAD;
using System.Windows.Input;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    class CenterViewOperator : CustomOperatorBase
    {
        public CenterViewOperator(HOOPSGraphicsProvider graphicsProvider, HPS.MouseButtons mouseTrigger, HPS.ModifierKeys modifierTrigger)
            : base(graphicsProvider, mouseTrigger, modifierTrigger)
        {
        }

        public CenterViewOperator(HOOPSGraphicsProvider graphicsProvider, HPS.MouseButtons mouseTrigger)
            : base(graphicsProvider, mouseTrigger)
        {
        }

        public CenterViewOperator(HOOPSGraphicsProvider graphicsProvider, HPS.MouseButtons mouseTrigger, System.Windows.Input.Key keyTrigger)
            : base(graphicsProvider, mouseTrigger, keyTrigger)
        {
        }
        public override bool OnMouseDown(HPS.MouseState in_state)
        {
            lock (_graphicsProvider.ModelLock)
            {
                if (CheckTriggers(in_state))
                {
                    _isActive = true;
                    _startPoint = new HPS.Point(in_state.GetLocation());
                    return false;
                }

                // Any press that fails the trigger check clears the armed state, so a stale press
                // cannot recenter on a later release.
                _isActive = false;
                return false;
            }
        }

        public override bool OnMouseUp(HPS.MouseState in_state)
        {
            lock (_graphicsProvider.ModelLock)
            {
                if (_isActive)
                {
                    // The release event's key path is only used for coordinate conversion; the
                    // point that gets centred is the one recorded on press.
                    HPS.KeyPath keyPath = new HPS.KeyPath(in_state.GetEventPath());
                    CenterViewCommon(keyPath, _startPoint);
                    _isActive = false;
                    return false;
                }

                return false;
            }
        }

        public override bool OnMouseMove(HPS.MouseState in_state)
        {
            lock (_graphicsProvider.ModelLock)
            {
                if (_isActive)
                {
                    // When CheckMoveTol fails between the press point and the current point, the
                    // gesture is dropped, so a drag never recenters.
                    if (!CheckMoveTol(new HPS.WindowPoint(_startPoint), in_state.GetLocation()))
                        _isActive = false;
                }
                return false;
            }
        }

        private bool _isActive = false;
        private HPS.Point _startPoint;

        /// <summary>
        /// Both points go from window space to the local space of the event path: the window origin
        /// (0,0,0), which is the centre of HPS window space, and the clicked point. Their
        /// difference is the shift applied to both camera position and target, so view direction
        /// and distance are kept. For example, if the origin maps to (0,0,0) and the click maps to
        /// (3,1,0), both move by (3,1,0).
        /// </summary>
        private bool CenterViewCommon(HPS.KeyPath keyPath, HPS.Point endPoint)
        {
            HPS.Point startWorld;
            keyPath.ConvertCoordinate(HPS.Coordinate.Space.Window, new HPS.Point(0, 0, 0), HPS.Coordinate.Space.Local, out startWorld);
            HPS.Point endWorld;
            keyPath.ConvertCoordinate(HPS.Coordinate.Space.Window, endPoint, HPS.Coordinate.Space.Local, out endWorld);

            HPS.Vector vec = endWorld - startWorld;

            var cam = _graphicsProvider.LastCameraState;

            HPS.Point pos;
            cam.ShowPosition(out pos);
            cam.SetPosition(pos + vec);
            HPS.Point tgt;
            cam.ShowTarget(out tgt);
            cam.SetTarget(tgt + vec);

            // The new camera is not set on the view here; it is handed to the container as a
            // requested camera state.
            _graphicsProvider.GetContainer().OnNewCameraStateRequestedByProvider(new HOOPSCameraState(cam));


            return true;
        }
    }
}
