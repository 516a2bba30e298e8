/*
 * Pans the camera so the scene follows the cursor during a drag. Each step measures from the point
 * and camera captured at activation and converts both window points into world space. It shifts
 * the activation camera's position and target by the opposite of their world offset, then sends
 * that camera to the graphics container.
 */
using HPS;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    class PanOperator : DragOperatorBase
    {
        public PanOperator(HOOPSGraphicsProvider graphicsProvider, MouseButtons mouseTrigger, ModifierKeys modifierTrigger) : base(graphicsProvider, mouseTrigger, modifierTrigger)
        {
        }

        public PanOperator(
            HOOPSGraphicsProvider graphicsProvider,
            MouseButtons mouseTrigger
            )
            : base(graphicsProvider, mouseTrigger)
        {
        }

        public PanOperator(
            HOOPSGraphicsProvider graphicsProvider,
            MouseButtons mouseTrigger,
            System.Windows.Input.Key keyTrigger
            )
            : base(graphicsProvider, mouseTrigger, keyTrigger)
        {
        }

        protected override bool DoDrag(KeyPath keyPath, Point startPoint, Point endPoint)
        {
            // No pan is sent while CheckMoveTol reports true for the activation point and the
            // current point.
            if (CheckMoveTol(new WindowPoint(_activationPoint), new WindowPoint(endPoint)))
            {
                return false;
            }

            keyPath.ConvertCoordinate(Coordinate.Space.Window, _activationPoint, Coordinate.Space.World, out Point previousLocale);
            keyPath.ConvertCoordinate(Coordinate.Space.Window, endPoint, Coordinate.Space.World, out Point currentLocale);

            // An offset of (2, 0, 0) moves both position and target by (-2, 0, 0), keeping view
            // direction and distance.
            Vector offset = currentLocale - previousLocale;

            CameraKit lastCamera = new CameraKit(_activationCamera);
            if (lastCamera != null)
            {
                lastCamera.ShowPosition(out Point pos);
                lastCamera.SetPosition(pos - offset);
                lastCamera.ShowTarget(out Point target);
                lastCamera.SetTarget(target - offset);

                _graphicsProvider.GetContainer().OnNewCameraStateRequestedByProvider(new HOOPSCameraState(lastCamera), transitionTimeSecs: 0, stopInProgressAnimation: true);
            }

            return false;
        }
    }
}
