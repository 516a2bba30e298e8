/*
 * Zooms the camera to a dragged rectangle. After the base class accepts a release and the
 * rectangle is valid, ZoomCommon clips it to the full window scope and rejects slivers. It then
 * picks a target through ComputeReasonableTarget: a point selection at the centre first, otherwise
 * an area selection whose hit positions set the target's depth. With a target, ComputeNewField
 * measures the rectangle in world units at that depth, and the camera moves back along its old
 * view direction by 2.5 times the field diagonal. Without one, the target is the rectangle centre
 * in world space and the field is the world width of the top edge. The new camera state goes to
 * the container, followed by a redraw request.
 */
using System;
using System.Linq;
using GARSALIA.Logging;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    internal class ZoomBoxOperator : ConstructRectangleOperator
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ZoomBoxOperator");

        /// <summary>
        /// Compared with the smaller of the computed world width and height. A smaller field leaves
        /// the camera where it was.
        /// </summary>
        private const float MAX_ZOOM_LEVEL = 0.001f;                                    //Prevent us from zooming into the same point over and over
        /// <summary>
        /// Applied to the clipped rectangle's width and height in window coordinates. A drag 0.005
        /// wide is rejected, for example.
        /// </summary>
        private const float MINIMUM_FIELD_SIZE = 0.01f;                                 //Prevent us from shrinking camera to zero width/height from a small click

        /// <summary>
        /// Moves inOutPos to the depth of pointInPlane. Both points are converted to clip space,
        /// the clip z of pointInPlane replaces that of inOutPos, and the result is converted back
        /// to world space. Clip x and y are kept, so the point stays under the same screen
        /// position.
        /// </summary>
        private void AdjustPositionToPlane(HPS.KeyPath keyPath, HPS.Point pointInPlane, ref HPS.Point inOutPos)
        {
            HPS.Point adjustPosInWC;
            HPS.Point pointInPlaneInWC;

            keyPath.ConvertCoordinate(HPS.Coordinate.Space.World, inOutPos, HPS.Coordinate.Space.Clip, out adjustPosInWC);
            keyPath.ConvertCoordinate(HPS.Coordinate.Space.World, pointInPlane, HPS.Coordinate.Space.Clip, out pointInPlaneInWC);

            adjustPosInWC.z = pointInPlaneInWC.z;

            keyPath.ConvertCoordinate(HPS.Coordinate.Space.Clip, adjustPosInWC, HPS.Coordinate.Space.World, out inOutPos);
        }

        /// <summary>
        /// Measures the rectangle in world units at the depth of newTar. The midpoints of its four
        /// edges go from window to world space and are moved onto the target's depth. The
        /// right-to-left and up-to-down distances become the field width and height.
        /// </summary>
        private void ComputeNewField(
            HPS.KeyPath keyPath,
            HPS.Point min,
            HPS.Point max,
            HPS.Point newTar,
            out float outWidth,
            out float outHeight)
        {
            // min and max are window-space corners with z 0. For example, corners (-0.2,0.4) and
            // (0.6,-0.2) give the centre (0.2,0.1).
            HPS.Point midPoint = min + (max - min) * 0.5f;
            // Only the distances between opposite edge midpoints are used, so it does not matter
            // whether min.y or max.y is the upper edge.
            HPS.Point outRight = new HPS.Point(max.x, midPoint.y, midPoint.z);
            HPS.Point outUp = new HPS.Point(midPoint.x, max.y, midPoint.z);
            HPS.Point outLeft = new HPS.Point(min.x, midPoint.y, midPoint.z);
            HPS.Point outDown = new HPS.Point(midPoint.x, min.y, midPoint.z);

            keyPath.ConvertCoordinate(HPS.Coordinate.Space.Window, outRight, HPS.Coordinate.Space.World, out outRight);
            keyPath.ConvertCoordinate(HPS.Coordinate.Space.Window, outUp, HPS.Coordinate.Space.World, out outUp);
            keyPath.ConvertCoordinate(HPS.Coordinate.Space.Window, outLeft, HPS.Coordinate.Space.World, out outLeft);
            keyPath.ConvertCoordinate(HPS.Coordinate.Space.Window, outDown, HPS.Coordinate.Space.World, out outDown);

            AdjustPositionToPlane(keyPath, newTar, ref outRight);
            AdjustPositionToPlane(keyPath, newTar, ref outUp);
            AdjustPositionToPlane(keyPath, newTar, ref outLeft);
            AdjustPositionToPlane(keyPath, newTar, ref outDown);

            HPS.Vector vec1 = outRight - outLeft;
            HPS.Vector vec2 = outUp - outDown;

            outWidth = vec1.Length();
            outHeight = vec2.Length();
        }

        /// <summary>
        /// Finds a world-space zoom target and returns whether it came from selected geometry. An
        /// entity-level point selection at the centre uses the first hit's position. Otherwise an
        /// area selection is tried: with no hits the method returns false and outTarget stays at
        /// the origin. With hits, the centre is converted to world space and moved to the depth of
        /// their average position, returning true.
        /// </summary>
        private bool ComputeReasonableTarget(HPS.WindowKey windowKey, HPS.KeyPath keyPath, HPS.Point min, HPS.Point max, HPS.Point origTar, out HPS.Point outTarget)
        {
            HPS.WorldPoint selPos;
            bool hasValidTarget = false;

            HPS.Point selPointFromPath;
            HPS.Point midPoint = min + (max - min) * 0.5f;
            HPS.SelectionResults selResults;
            HPS.SelectionOptionsKit selOptions = new HPS.SelectionOptionsKit();
            selOptions.SetLevel(HPS.Selection.Level.Entity);
            outTarget = new HPS.Point(0, 0, 0);
            // SelectByPoint returns the number of hits, and only the first item's selection
            // position is read.
            if (windowKey.GetSelectionControl().SelectByPoint(midPoint, selOptions, out selResults) > 0)
            {
                selResults.GetIterator().GetItem().ShowSelectionPosition(out selPos);
                selPointFromPath = (HPS.Point)selPos;
                hasValidTarget = true;
            }
            else
            {
                // Orders the corners so left is less than right and bottom less than top, whatever
                // the drag direction. For example, min (0.6,-0.2) and max (-0.2,0.4) give left
                // -0.2, right 0.6, bottom -0.2, top 0.4.
                HPS.Rectangle boxToTestWithin = new HPS.Rectangle(min.x < max.x ? min.x : max.x, min.x > max.x ? min.x : max.x,
                    min.y < max.y ? min.y : max.y, min.y > max.y ? min.y : max.y);
                // Unlike the point selection above, no options kit is passed here.
                if (windowKey.GetSelectionControl().SelectByArea(boxToTestWithin, ref selResults) == 0)
                {
                    return false;
                }

                int numPoints = 0;
                HPS.Point sumSelPoints = new HPS.Point(0, 0, 0);
                HPS.SelectionResultsIterator selResultsIter = selResults.GetIterator();
                while (selResultsIter.IsValid())
                {
                    selResultsIter.GetItem().ShowSelectionPosition(out selPos);
                    selPointFromPath = (HPS.Point)selPos;
                    sumSelPoints.x += selPointFromPath.x;
                    sumSelPoints.y += selPointFromPath.y;
                    sumSelPoints.z += selPointFromPath.z;
                    numPoints++;
                    selResultsIter.Next();
                }

                // The target starts again from the rectangle centre, so the hits decide only its
                // depth through the plane adjustment.
                selPointFromPath = min + (max - min) * 0.5f;
                keyPath.ConvertCoordinate(HPS.Coordinate.Space.Window, selPointFromPath, HPS.Coordinate.Space.World, out selPointFromPath);
                if (numPoints > 0)
                {
                    // Dividing the summed positions by the count gives their average. numPoints is
                    // positive on this branch, so the division is never by zero.
                    AdjustPositionToPlane(keyPath, sumSelPoints / (float)(numPoints), ref selPointFromPath);
                    hasValidTarget = true;
                }
                else
                {
                    // No positions were read, so the old target's depth is used and the method
                    // reports false.
                    AdjustPositionToPlane(keyPath, origTar, ref selPointFromPath);
                }
            }

            outTarget = selPointFromPath;

            return hasValidTarget;
        }

        public ZoomBoxOperator(HOOPSGraphicsProvider graphicsProvider, HPS.MouseButtons mouseTrigger, HPS.ModifierKeys modifierTrigger) :
            base(graphicsProvider, mouseTrigger, modifierTrigger)
        {
            _useSelectTriggerCheck = false;
        }

        public ZoomBoxOperator(HOOPSGraphicsProvider graphicsProvider, HPS.MouseButtons mouseTrigger) :
            base(graphicsProvider, mouseTrigger)
        {
            _useSelectTriggerCheck = false;
        }

        public ZoomBoxOperator(HOOPSGraphicsProvider graphicsProvider, HPS.MouseButtons mouseTrigger, System.Windows.Input.Key keyTrigger) :
            base(graphicsProvider, mouseTrigger, keyTrigger)
        {
            _useSelectTriggerCheck = false;
        }

        public override bool OnMouseUp(HPS.MouseState in_state)
        {
            lock (_graphicsProvider.ModelLock)
            {
                if (base.OnMouseUp(in_state) == false)
                {
                    return false;
                }

                if (!IsRectangleValid())
                {
                    return true;
                }

                // The event path is the key path used for every coordinate conversion in
                // ZoomCommon.
                return ZoomCommon(in_state.GetEventSource(), new HPS.KeyPath(in_state.GetEventPath()));
            }
        }

        private bool ZoomCommon(HPS.WindowKey in_window, HPS.KeyPath in_event_path)
        {
            HPS.Rectangle fullScope = HPS.Rectangle.full_scope();
            // Intersecting with the full scope keeps the rectangle inside the window before it is
            // measured.
            HPS.Rectangle selectScope = GetRectangle().Intersect(fullScope);

            float width = Math.Abs((float)(selectScope.right - selectScope.left));
            float height = Math.Abs((float)(selectScope.top - selectScope.bottom));

            // A sliver ends the zoom with only a redraw request. True is still returned, so the
            // event counts as handled.
            if (width < MINIMUM_FIELD_SIZE || height < MINIMUM_FIELD_SIZE)
            {
                _graphicsProvider.GetContainer().OnUpdateRequestedByProvider();
                return true;
            }

            // min takes the left-top corner and max the right-bottom one. ComputeReasonableTarget
            // orders them itself before the area selection.
            HPS.Point min = new HPS.Point(selectScope.left, selectScope.top, 0.0f);
            HPS.Point max = new HPS.Point(selectScope.right, selectScope.bottom, 0.0f);

            HPS.CameraKit origCamera = _graphicsProvider.LastCameraState;
            // newCamera starts from the last camera state. The request sent to the container is
            // built from CameraState, using the up vector read back from newCamera.
            HPS.CameraKit newCamera = new HPS.CameraKit(origCamera);

            HPS.Point oldTargetPoint;
            origCamera.ShowTarget(out oldTargetPoint);
            HPS.Point newTargetPoint;

            if (ComputeReasonableTarget(in_window, in_event_path, min, max, oldTargetPoint, out newTargetPoint))
            {
                float newWidth;
                float newHeight;
                ComputeNewField(in_event_path, min, max, newTargetPoint, out newWidth, out newHeight);

                // The camera distance follows the field diagonal. For example, width 3 and height
                // 4 give 5, so the camera sits 12.5 world units from the target.
                float distToMove = (float)Math.Sqrt((double)((newWidth * newWidth) + (newHeight * newHeight)));
                HPS.Point origCamPos;
                origCamera.ShowPosition(out origCamPos);
                // The unit direction from the old target to the old camera keeps the viewing angle
                // while the target moves.
                HPS.Vector normCamDir = origCamPos - oldTargetPoint;
                normCamDir.Normalize(false, 1e-20f);
                HPS.Point newCameraPos = newTargetPoint + normCamDir * 2.5f * distToMove;

                float newCameraFieldMinSize = MAX_ZOOM_LEVEL;
                // If the smaller side does not exceed MAX_ZOOM_LEVEL, nothing changes apart from
                // the final redraw request.
                if (Math.Min(newWidth, newHeight) > newCameraFieldMinSize)
                {
                    newCamera.SetPosition(newCameraPos);
                    newCamera.SetTarget(newTargetPoint);
                    newCamera.SetField(newWidth, newHeight);

                    HPS.Vector upVectorInput;
                    newCamera.ShowUpVector(out upVectorInput);

                    // The request uses the new target, the unit direction from camera to target,
                    // the up vector and the smaller field side, for example 3 for a 3 by 4 field.
                    var cs = CameraState.GetTargetedCamera(newTargetPoint.GetNVector(), new GARSALIA.Core.NUnitVector(newTargetPoint.GetNVector() - newCameraPos.GetNVector()),
                                                           upVectorInput.GetNUnitVector(), Math.Min(newWidth, newHeight));
                    _graphicsProvider.GetContainer().OnNewCameraStateRequestedByProvider(cs, 0, null, true, false);
                }

            }
            else
            {
                // No target came from geometry, so the rectangle's centre in window coordinates
                // becomes the new target once converted to world space.
                HPS.Point2D minXBoundPt = new HPS.Point2D(selectScope.left + ((selectScope.right - selectScope.left) * 0.5f),
                    selectScope.bottom + ((selectScope.top - selectScope.bottom) * 0.5f));

                HPS.Point minXBoundPtIn3D = new HPS.Point((float)minXBoundPt.x, (float)minXBoundPt.y, 0.0f);
                // The top-left and top-right corners give the rectangle's width in world space,
                // which becomes a square field.
                HPS.Point selLeft = new HPS.Point(selectScope.left, selectScope.top, 0);
                HPS.Point selRight = new HPS.Point(selectScope.right, selectScope.top, 0);

                HPS.Point midPointPtIn3D;
                HPS.Point leftWindow;
                HPS.Point rightWindow;
                in_event_path.ConvertCoordinate(HPS.Coordinate.Space.Window, minXBoundPtIn3D, HPS.Coordinate.Space.World, out midPointPtIn3D);
                in_event_path.ConvertCoordinate(HPS.Coordinate.Space.Window, selLeft, HPS.Coordinate.Space.World, out leftWindow);
                in_event_path.ConvertCoordinate(HPS.Coordinate.Space.Window, selRight, HPS.Coordinate.Space.World, out rightWindow);
                float distX = (leftWindow.x - rightWindow.x);
                float distY = (leftWindow.y - rightWindow.y);
                float distZ = (leftWindow.z - rightWindow.z);

                float horizontalDistance = (float)Math.Sqrt(distX * distX + distY * distY + distZ * distZ);

                HPS.Point origCamPos;
                origCamera.ShowPosition(out origCamPos);
                HPS.Point origCamTar;
                origCamera.ShowTarget(out origCamTar);
                HPS.Vector dirToCamFromTar = new HPS.Vector(origCamPos.x - origCamTar.x, origCamPos.y - origCamTar.y, origCamPos.z - origCamTar.z);
                dirToCamFromTar.Normalize(false, 1e-20f);

                // Unlike the targeted branch, the distance uses the width alone. For example,
                // width 4 puts the camera 10 units from the centre.
                float distToMove = 2.5f * horizontalDistance;
                // Scaling by a vector with three equal components multiplies the unit direction by
                // distToMove.
                HPS.Point newCamPos = midPointPtIn3D + (dirToCamFromTar.Scale(new HPS.Vector(distToMove, distToMove, distToMove)));

                newCamera.SetTarget(midPointPtIn3D).SetPosition(newCamPos).SetField(horizontalDistance, horizontalDistance);

                HPS.Vector upVectorInput;
                newCamera.ShowUpVector(out upVectorInput);

                var newCS = CameraState.GetTargetedCamera(midPointPtIn3D.GetNVector(), new GARSALIA.Core.NUnitVector(midPointPtIn3D.GetNVector() - newCamPos.GetNVector()),
                                                          upVectorInput.GetNUnitVector(), horizontalDistance);
                _graphicsProvider.GetContainer().OnNewCameraStateRequestedByProvider(newCS, 0, null, true, false);
            }

            // Sent on both branches, including when the field was too small to move the camera.
            _graphicsProvider.GetContainer().OnUpdateRequestedByProvider();

            return true;
        }
    }
}
