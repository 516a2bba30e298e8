/*
 * Rolls the camera by the angle the cursor has swept since activation. Each step treats the
 * activation point and the current point as vectors from the window origin and signs their angle
 * from the returned axis. It applies the roll to a copy of the activation camera before sending it
 * to the graphics container.
 */
using HPS;
using GARSALIA.Core;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    class RotateOperator : DragOperatorBase
    {
        public RotateOperator(HOOPSGraphicsProvider graphicsProvider, MouseButtons mouseTrigger, ModifierKeys modifierTrigger) : base(graphicsProvider, mouseTrigger, modifierTrigger)
        {
        }

        public RotateOperator(
            HOOPSGraphicsProvider graphicsProvider,
            MouseButtons mouseTrigger
            )
            : base(graphicsProvider, mouseTrigger)
        {
        }

        public RotateOperator(
            HOOPSGraphicsProvider graphicsProvider,
            MouseButtons mouseTrigger,
            System.Windows.Input.Key keyTrigger
            )
            : base(graphicsProvider, mouseTrigger, keyTrigger)
        {
        }

        protected override bool DoDrag(KeyPath keyPath, Point startPoint, Point endPoint)
        {
            NVector startLocation = _activationPoint.GetNVector();
            NVector endLocation = endPoint.GetNVector();

            // Measured against the activation point and camera, so each event sets the drag's
            // total roll instead of adding a step.
            double angle = startLocation.AngleBetween(endLocation, out NVector axis);

            if (axis.z > 0)
            {
                angle = -angle;
            }

            CameraKit lastCamera = new CameraKit(_activationCamera);

            lastCamera.Roll((float)-angle);

            _graphicsProvider.GetContainer().OnNewCameraStateRequestedByProvider(new HOOPSCameraState(lastCamera), transitionTimeSecs: 0, stopInProgressAnimation: true);
            return true;
        }
    }
}
