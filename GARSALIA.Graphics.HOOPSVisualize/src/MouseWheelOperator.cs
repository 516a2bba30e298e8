/*
 * Zooms the camera one step per mouse-wheel event and sends the result to the graphics container.
 * Each event starts from the provider's last camera state and chooses a new target. The accurate
 * path uses a pick under the cursor; the fast path moves along the look direction. It then scales
 * the field, shifts the target toward the cursor and places the camera behind it at a multiple of
 * the field diagonal. A zoom limit from the scene bounds, refreshed when a model attaches, blocks
 * zooming in once the field is too small. Overlarge or abnormal fields are rejected, and all of
 * this runs under the model lock.
 */
using System;
using HPS;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    class MouseWheelOperator : CustomOperatorBase
    {
        /// <summary>
        /// Camera field width and height, with uniform scaling and the diagonal that the zoom
        /// limits test.
        /// </summary>
        private struct Field
        {
            public float width;
            public float height;

            public Field(Field rhs)
            {
                width = rhs.width;
                height = rhs.height;
            }

            /// <summary>
            /// Scales both sides by one factor. For example, a 4 by 3 field times 0.75 becomes 3 by
            /// 2.25, with diagonal 3.75.
            /// </summary>
            public static Field operator *(Field lhs, double rhs)
            {
                Field copy = new Field(lhs);
                copy.width *= (float)rhs;
                copy.height *= (float)rhs;
                return copy;
            }

            public double DiagonalLength()
            {
                return Math.Sqrt((double)(width * width + height * height));
            }

            /// <summary>
            /// True when HPS Float.IsAbnormal flags either side, and OnMouseWheel then applies no
            /// camera.
            /// </summary>
            public bool IsAbnormal()
            {
                return Float.IsAbnormal(width) || Float.IsAbnormal(height);
            }
        }
        /// <summary>
        /// Path used without the modifier; holding _zoomModifier switches to the other one.
        /// </summary>
        public enum ZoomType
        {
            Fast,
            Accurate
        };

        private ZoomType _zoomType;
        private ModifierKeys _zoomModifier;
        private float _zoomLimit;

        public MouseWheelOperator(HOOPSGraphicsProvider graphicsProvider, ZoomType zoomType, ModifierKeys zoomModifier) : base(graphicsProvider)
        {
            _zoomType = zoomType;
            _zoomModifier = zoomModifier;
            _zoomLimit = 0;
        }

        /// <summary>
        /// The limit is 2e-4 of the scene bounding box diagonal, so a 1000-unit diagonal gives 0.2.
        /// When ShowVolume returns false, the limit falls back to 1e-9.
        /// </summary>
        private void UpdateZoomLimit()
        {
            if (_graphicsProvider.LastSceneBounds.ShowVolume(out SimpleSphere ls, out SimpleCuboid lc))
            {
                Vector size = lc.max - lc.min;
                _zoomLimit = size.Length() * 2e-4f;
            }
            else
            {
                _zoomLimit = 1e-9f;
            }
        }

        /// <summary>
        /// Moves position along camera-space z onto the constant-depth plane through pointInPlane.
        /// Its camera-space x and y are kept.
        /// </summary>
        private void AdjustPositionToPlane(KeyPath keyPath, ref Point position, Point pointInPlane)
        {
            // find on which plane
            // currently we are using the z of the world point
            keyPath.ConvertCoordinate(Coordinate.Space.World, position, Coordinate.Space.Camera, out position);
            keyPath.ConvertCoordinate(Coordinate.Space.World, pointInPlane, Coordinate.Space.Camera, out pointInPlane);
            position.z = pointInPlane.z;
            // change back to world
            keyPath.ConvertCoordinate(Coordinate.Space.Camera, position, Coordinate.Space.World, out Point outPosition);
            position = outPosition;
        }

        /// <summary>
        /// Returns tarOrig when the pick under the cursor hits nothing. Otherwise the old target
        /// keeps its camera-space x and y but takes the depth of the first sorted hit.
        /// </summary>
        private Point ComputeReasonableTarget(WindowKey key, KeyPath keyPath, Point mouseWin, Point tarOrig)
        {
            SelectionOptionsKit optionKit = new SelectionOptionsKit();
            optionKit.SetInternalLimit(0);
            optionKit.SetRelatedLimit(0);
            optionKit.SetLevel(Selection.Level.SegmentTree);
            optionKit.SetAlgorithm(Selection.Algorithm.Analytic);
            optionKit.SetSorting(true);

            if (key.GetSelectionControl().SelectByPoint(mouseWin, optionKit, out SelectionResults ret) == 0)
            {
                return tarOrig;
            }
            ret.GetIterator().GetItem().ShowSelectionPosition(out WorldPoint position);
            Point newTarget = new Point(tarOrig);
            AdjustPositionToPlane(keyPath, ref newTarget, (Point)position);
            return newTarget;
        }

        /// <summary>
        /// Scales the old field by how far the new target is from the camera compared with the old
        /// target. A target moving from 10 units away to 5 units away halves the field.
        /// </summary>
        private Field ComputeNewField(Point newTarget, CameraKit oldCamera)
        {
            // compute zoom factor
            oldCamera.ShowTarget(out Point oldTarget);
            oldCamera.ShowPosition(out Point oldPos);
            Field newField = default(Field);
            oldCamera.ShowField(out newField.width, out newField.height);
            Vector orig = oldTarget - oldPos;
            Vector dest = new Vector(newTarget) - new Vector(oldPos);
            double zoomFactor = dest.Length() / orig.Length();
            // Apply zoom factor
            newField *= zoomFactor;
            return newField;
        }

        /// <summary>
        /// Recomputes the zoom limit from the new scene bounds.
        /// </summary>
        public override void OnModelAttached()
        {
            lock (_graphicsProvider.ModelLock)
            {
                UpdateZoomLimit();
            }
        }

        public override bool OnMouseWheel(MouseState in_state)
        {
            lock (_graphicsProvider.ModelLock)
            {
                // Get the active event.
                MouseEvent mouse_event = in_state.GetActiveEvent();
                // get the current wheel direction
                int directionSign = 1;
                // WheelDelta is divided by 480 in total and the sign is then flipped. One notch of
                // 120 gives 0.25, which becomes -0.25, so the field shrinks to 0.75.
                float zoomDelta = mouse_event.WheelDelta / 0.5f / 120 / 8;
                if (directionSign != 0)
                {
                    zoomDelta *= -1;
                }
                // Get the camera
                CameraKit pNewCameraKit;
                CameraKit lastCamera = this._graphicsProvider.LastCameraState;
                pNewCameraKit = new CameraKit(lastCamera);

                // Get the information of the old camera state.
                lastCamera.ShowPosition(out Point vOldCameraPos);
                lastCamera.ShowTarget(out Point vOldCameraTarget);
                Field oldField = default(Field);
                lastCamera.ShowField(out oldField.width, out oldField.height);

                // Default target and field.
                Point newTarget = new Point(vOldCameraTarget);

                // copy
                Point newPosition = new Point(vOldCameraPos);
                Field newField = new Field(oldField);
                KeyPath path = new KeyPath(in_state.GetEventPath());


                // Takes the accurate path when the mode is Accurate and the modifier is not held,
                // or when the mode is Fast and it is held.
                if ((this._zoomType == ZoomType.Accurate && !((InputEvent)mouse_event).GetModifierKeys().Equals(this._zoomModifier)) || (this._zoomType == ZoomType.Fast && ((InputEvent)mouse_event).GetModifierKeys().Equals(this._zoomModifier)))
                {
                    WindowKey key = in_state.GetEventSource();
                    newTarget = this.ComputeReasonableTarget(key, path, (Point)in_state.GetLocation(), vOldCameraTarget);
                    // compute the new field
                    lastCamera.ShowProjection(out Camera.Projection projection);
                    // Only orthographic cameras rescale the field by the target distance.
                    if (projection == Camera.Projection.Orthographic)
                    {
                        newField = this.ComputeNewField(newTarget, lastCamera);
                    }

                    // The absolute value keeps the scale positive even for a delta below -1. For
                    // example, -1.5 gives 0.5.
                    newField *= Math.Abs((1 + zoomDelta));
                }
                else
                {
                    // With zoomDelta -0.25, the target is pushed to 1.25 times the old look vector
                    // from the camera. The field changes only for perspective cameras.
                    Vector lookDirection = vOldCameraTarget - vOldCameraPos;
                    newTarget = vOldCameraPos + lookDirection * (1 - zoomDelta);
                    // check pesdo field for perspective projection
                    lastCamera.ShowProjection(out Camera.Projection projection);
                    if (projection == Camera.Projection.Perspective)
                    {
                        newField *= Math.Abs((1 + zoomDelta));
                    }
                }

                // This diagonal is checked against both limits and also sets the camera distance
                // below.
                float zoomCurrentField = (float)newField.DiagonalLength();
                // now check field
                if (zoomCurrentField < this._zoomLimit)
                {
                    // zoom in is restricted, just zoom out.
                    if (zoomDelta < 0)
                    {
                        return false;
                    }
                    // Below the limit only zooming out passes, and it restarts from the old field
                    // and target, dropping the target chosen above.
                    newField = oldField;
                    newField *= Math.Abs((1 + zoomDelta));
                    newTarget = vOldCameraTarget;
                    zoomCurrentField = (float)newField.DiagonalLength();
                }
                // Zoom-outs whose field diagonal would exceed 1e15 are ignored.
                if (zoomCurrentField > Math.Abs(1E+15F))
                {
                    return false;
                }

                // Compute the new camera's positions.
                path.ConvertCoordinate(Coordinate.Space.Window, (Point)in_state.GetLocation(), Coordinate.Space.World, out Point vPos);
                // The cursor's world point is moved onto the target's depth plane, so the shift
                // below stays in that plane.
                this.AdjustPositionToPlane(path, ref vPos, newTarget);
                // With zoomDelta -0.25, the target moves a quarter of the way toward the cursor
                // point. A positive delta moves it away by the same fraction.
                Vector dPos = (newTarget - vPos) * zoomDelta;
                newTarget = new Point(new Vector(newTarget) + dPos);
                Vector vLook = vOldCameraPos - vOldCameraTarget;
                vLook = vLook.Normalize(false, 1e-20f);
                // The camera sits behind the new target along the old viewing direction, at 2.5
                // times the field diagonal.
                newPosition = newTarget + vLook * 2.5f * (float)zoomCurrentField;
                // A camera that would land on the target, or an abnormal field, leaves the camera
                // unchanged and returns false.
                if (!newField.IsAbnormal() && newPosition != newTarget)
                {
                    // camera setting: position, field and target need to be set together!
                    pNewCameraKit.SetPosition(newPosition);
                    pNewCameraKit.SetField(newField.width, newField.height);
                    pNewCameraKit.SetTarget(newTarget);

                    // apply new camera settings
                    this._graphicsProvider.GetContainer().OnNewCameraStateRequestedByProvider(new HOOPSCameraState(pNewCameraKit), transitionTimeSecs: 0, stopInProgressAnimation: true);
                    return true;
                }

                return false;
            }


        }
    }
}
