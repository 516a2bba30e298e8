/*
 * Dolly-zooms a perspective camera or rescales an orthographic field during a drag. After every
 * move, UpdateDragStartState recaptures the zoom limit and the camera's target, field, unit look
 * direction and target distance. DoDrag then applies the previous move's window delta to that
 * captured state and sends the result to the graphics container.
 */
using System;
using HPS;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    class ZoomOperator : DragOperatorBase
    {
        /// <summary>
        /// Zooming in stops at this size, 2e-3 of the scene box diagonal; a 1000-unit diagonal
        /// gives 2.
        /// </summary>
        private float _zoomLimit;
        private Point _zoomStartCameraTarget;

        private float _zoomStartFieldHeight;
        private float _zoomStartFieldWidth;

        private Point _zoomStartCameraLook;
        /// <summary>
        /// Distance from camera to target at the last capture.
        /// </summary>
        private float _focalLength;

        public ZoomOperator(HOOPSGraphicsProvider graphicsProvider, MouseButtons mouseTrigger, ModifierKeys modifierTrigger) : base(graphicsProvider, mouseTrigger, modifierTrigger)
        {
        }

        public ZoomOperator(
            HOOPSGraphicsProvider graphicsProvider,
            MouseButtons mouseTrigger
            )
            : base(graphicsProvider, mouseTrigger)
        {
        }

        public ZoomOperator(
            HOOPSGraphicsProvider graphicsProvider,
            MouseButtons mouseTrigger,
            System.Windows.Input.Key keyTrigger
            )
            : base(graphicsProvider, mouseTrigger, keyTrigger)
        {
        }

        protected override void UpdateDragStartState()
        {
            base.UpdateDragStartState();
            UpdateZoomLimit();
            ZoomStart();
        }

        private void UpdateZoomLimit()
        {
            _graphicsProvider.LastSceneBounds.ShowVolume(out SimpleSphere ls, out SimpleCuboid lc);
            Vector size = lc.max - lc.min;
            _zoomLimit = (float)(size.Length() * 2e-3);
        }

        private void ZoomStart()
        {
            CameraKit lastCamera = _graphicsProvider.LastCameraState;
            lastCamera.ShowPosition(out Point position);
            lastCamera.ShowTarget(out _zoomStartCameraTarget);
            lastCamera.ShowHeight(out _zoomStartFieldHeight);
            lastCamera.ShowWidth(out _zoomStartFieldWidth);
            Vector look = _zoomStartCameraTarget - position;
            _focalLength = look.Length();
            look.Normalize(false, 1e-20f);
            _zoomStartCameraLook = new Point(look);
        }

        protected override bool DoDrag(KeyPath keyPath, Point startPoint, Point endPoint)
        {
            bool returnValue = false;

            Vector diff = endPoint - startPoint;


            // Dragging right or up makes dot positive and zooms in; dragging left or down zooms
            // out.
            float dot = diff.x + diff.y;

            CameraKit lastCamera = _graphicsProvider.LastCameraState;

            lastCamera.ShowTarget(out Point target);

            lastCamera.ShowField(out float zoomCurrentFieldHeight, out float zoomCurrentFieldWidth);

            lastCamera.ShowProjection(out HPS.Camera.Projection currentProjection);

            lastCamera.ShowUpVector(out Vector lastUp);

            // Zooming in goes on while either field value exceeds the limit. Once both are at or
            // below it, only steps with dot < 0 pass.
            if (zoomCurrentFieldHeight > _zoomLimit || zoomCurrentFieldWidth > _zoomLimit || dot < 0)
            {
                // Skips steps with dot of 0.99 or more, which keeps 1 - dot above 0.01 so the
                // camera stays in front of the target.
                if (dot < 0.99f)
                {
                    // HPS Sign convention: negative dolly values moves along the look direction.
                    Vector reverseDolly = new Vector(this._zoomStartCameraLook) * (this._focalLength * (1 - dot));
                    // The camera sits on the captured look line at focal length times (1 - dot)
                    // from the captured target. With length 10, dot 0.1 gives 9 and dot -0.1 gives
                    // 11.
                    Point newCameraPosition = new Point(_zoomStartCameraTarget - new Point(reverseDolly));

                    // Keeps looking at the current target with the current up vector and the first
                    // field value from ShowField. Nothing is sent when the new position equals the
                    // target.
                    if (currentProjection == HPS.Camera.Projection.Perspective && !newCameraPosition.Equals(target))
                    {
                        _graphicsProvider.GetContainer().OnNewCameraStateRequestedByProvider(CameraState.GetFreeLookCamera(
                            (newCameraPosition).GetNVector(),
                            (target - newCameraPosition).GetNUnitVector(),
                            lastUp.GetNUnitVector(),
                            zoomCurrentFieldHeight),
                            transitionTimeSecs: 0, stopInProgressAnimation: true);
                        returnValue = true;
                    }
                    if (currentProjection != HPS.Camera.Projection.Perspective)
                    {
                        // Width and height are each scaled by (1 - dot) from their captured
                        // values, so dot 0.1 shrinks both to 90%.
                        zoomCurrentFieldHeight = this._zoomStartFieldWidth * (1 - dot);
                        zoomCurrentFieldWidth = this._zoomStartFieldHeight * (1 - dot);
                        lastCamera.SetField(zoomCurrentFieldHeight, zoomCurrentFieldWidth);
                        _graphicsProvider.GetContainer().OnNewCameraStateRequestedByProvider(new HOOPSCameraState(lastCamera), transitionTimeSecs: 0, stopInProgressAnimation: true);
                        returnValue = true;
                    }
                }
            }

            return returnValue;
        }
    }
}
