/*
 * Orbits the camera during a drag, pivoting on the on-screen entity closest to the window origin
 * when one exists. Activation copies the activation camera into an accumulation camera and dollies
 * it so its target sits on that centre. Each step maps the previous and current window points onto
 * a virtual sphere and turns their cross product into two orbit angles and a roll, applied to the
 * accumulation camera. A copy with the dolly reversed in its own axes is sent to the graphics
 * container, so rotation builds up across moves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HPS;
using GARSALIA.Core;

namespace GARSALIA.Graphics.HOOPSVisualize
{
    // Camera orbit operator.
    //===================
    class OrbitOperator : DragOperatorBase
    {
        static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("OrbitOperator");
        /// <summary>
        /// Chooses which coordinate is dropped before measuring an axis's tilt out of that plane.
        /// </summary>
        enum ProjectedPlane
        {
            Plane_XY,
            Plane_YZ,
            Plane_XZ
        };

        /// <summary>
        /// Carries the rotation of the whole drag, and is recreated from the activation camera at
        /// each activation.
        /// </summary>
        private HPS.CameraKit _accumulationCamera;
        /// <summary>
        /// Camera-space offset from the activation target to the picked centre, or null when no
        /// centre was found.
        /// </summary>
        private Vector? _dolly_delta;

        public OrbitOperator(HOOPSGraphicsProvider graphicsProvider, MouseButtons mouseTrigger, ModifierKeys modifierTrigger) : base(graphicsProvider, mouseTrigger, modifierTrigger)
        {

        }
        public OrbitOperator(
            HOOPSGraphicsProvider graphicsProvider,
            MouseButtons mouseTrigger
            )
            : base(graphicsProvider, mouseTrigger)
        {
        }

        public OrbitOperator(
            HOOPSGraphicsProvider graphicsProvider,
            MouseButtons mouseTrigger,
            System.Windows.Input.Key keyTrigger
            )
            : base(graphicsProvider, mouseTrigger, keyTrigger)
        {
        }

        /// <summary>
        /// Maps a window point onto a sphere of radius 6. Inside the radius, z is lifted onto the
        /// sphere, so (0.6, 0.8) of length 1 gets z = sqrt(35), about 5.92. Outside the radius, the
        /// point is scaled to unit length with z = 0.
        /// </summary>
        void ScreenToSphereMousePoint(Point in_pt, out Vector out_vec)
        {
            float radius = 6F;

            out_vec = new Vector(in_pt);

            float LengthFromScreenToCenter = out_vec.Length();

            // Check if we are on the "sphere".
            if (LengthFromScreenToCenter > radius)
            {
                out_vec = out_vec / LengthFromScreenToCenter;
                out_vec.z = 0;
            }
            else
            {
                out_vec.z = (float)Math.Sqrt(radius * radius - LengthFromScreenToCenter * LengthFromScreenToCenter);
            }
        }

        // We've created this utility internal function to make sure that the Math.Acos does
        // not blow up due to numeric precision problems.
        double internal_acos(double x)
        {
            if (x < -1)
                return Math.PI;
            else if (x > 1)
                return 0.0;
            else
                return Math.Acos(x);
        }

        /// <summary>
        /// Returns the acos, in radians, of the dot between the axis and its projection on the
        /// plane. For example, axis (1, 0, 0) lies in Plane_XY, so the dot is 1 and the angle is 0.
        /// </summary>
        float CalculateAngleOrbitOnPlane(Vector axis, ProjectedPlane plane)
        {
            float angle;

            Vector projected;

            switch (plane)
            {
                case ProjectedPlane.Plane_XY:
                    projected = new Vector(axis.x, axis.y, 0f);
                    break;
                case ProjectedPlane.Plane_YZ:
                    projected = new Vector(0F, axis.y, axis.z);
                    break;
                case ProjectedPlane.Plane_XZ:
                default:
                    projected = new Vector(axis.x, 0F, axis.z);
                    break;
            }

            Vector v = new Vector(axis);
            v.Normalize(false, 1e-20f);
            projected.Normalize(false, 1e-20f);

            float dot = v.Dot(projected);
            // A dot within 0.001 of plus or minus 1 counts as no tilt and gives 0, including -1.
            if (Math.Abs(dot) > 1.001f || Math.Abs(dot) < 0.999f)
            {
                angle = (float)internal_acos(dot);
            }
            else
            {
                angle = 0F;
            }

            return angle;
        }

        /// <summary>
        /// Considers visible entities with a negative UserIndex. Point entities use their position
        /// and other entities use their bounding box centre. Centres outside the -1..1 window
        /// square are skipped. Returns the remaining centre whose window-space vector, z included,
        /// is shortest, or null when none remain.
        /// </summary>
        private Point? PickOrbitCenter()
        {
            double? closestDistanceToCamera = null;
            Point? closestPoint = null;

            KeyPath mainPath = _graphicsProvider.GetBaseKeyPath();

            List<HOOPSGraphicsEntity> graphicsEntities = _graphicsProvider.GetAllEntities().ToList();

            foreach (var entity in graphicsEntities)
            {
                if (entity.Visible && entity.UserIndex < 0)
                {
                    List<NVector> visibleEntityCenterPoints = new List<NVector>();

                    if (entity is HOOPSGraphicsPoint)
                    {
                        HOOPSGraphicsPoint pointEntity = entity as HOOPSGraphicsPoint;
                        visibleEntityCenterPoints.Add(pointEntity.Frame.GetTranslation());
                    }
                    else
                    {
                        SimpleSphere ls;
                        SimpleCuboid lc;

                        entity.ComputeBoundingKit().ShowVolume(out ls, out lc);

                        Point[] cc = new Point[8];
                        lc.Generate_Cuboid_Points(cc);

                        List<NVector> points = new List<NVector>();
                        points.AddRange(cc.Select(p => p.GetNVector()));

                        // The mean of the eight box corners is the box centre.
                        NVector lcFlow = points.Avg();

                        visibleEntityCenterPoints.Add(lcFlow);
                    }

                    List<NVector> visiblePoints = new List<NVector>();
                    bool visible = false;
                    foreach (var point in visibleEntityCenterPoints)
                    {
                        mainPath.ConvertCoordinate(Coordinate.Space.World, point.GetHPSPoint(), Coordinate.Space.Window, out Point loc);
                        if (loc.x < -1 || loc.y < -1 || loc.x > 1 || loc.y > 1)
                        {
                            continue;
                        }
                        visiblePoints.Add(point);
                        Vector v = new Vector(loc);

                        double dist = v.Length();

                        // Only a strictly shorter distance replaces the best, so on ties the
                        // earlier entity wins.
                        if (closestDistanceToCamera.HasValue && dist >= closestDistanceToCamera.Value)
                        {
                            continue;
                        }

                        closestDistanceToCamera = dist;
                        visible = true;
                    }
                    if (visible)
                    {
                        // Each entity adds one point, so this average is that entity's centre.
                        closestPoint = visiblePoints.Avg().GetHPSPoint();
                    }
                }
            }
            return closestPoint;
        }

        protected override void OnActivate(Point activationPoint, KeyPath activationKeyPath)
        {
            base.OnActivate(activationPoint, activationKeyPath);

            _accumulationCamera = new HPS.CameraKit(_activationCamera);
            var centerPoint = PickOrbitCenter();
            if (centerPoint.HasValue)
            {
                _activationCamera.ShowTarget(out HPS.Point lookAt);
                activationKeyPath.ConvertCoordinate(Coordinate.Space.World, lookAt, Coordinate.Space.Camera, out Point lookAtCamera);
                activationKeyPath.ConvertCoordinate(Coordinate.Space.World, centerPoint.Value, Coordinate.Space.Camera, out Point centerCamera);

                // Dollying by this camera-space difference moves the target onto the picked
                // centre, so the orbits below pivot there.
                _dolly_delta = centerCamera - lookAtCamera;
                _accumulationCamera.Dolly(_dolly_delta.Value.x, _dolly_delta.Value.y, _dolly_delta.Value.z);
            }
            else
            {
                _dolly_delta = null;
            }
        }

        protected override bool DoDrag(KeyPath keyPath, Point startPoint, Point endPoint)
        {
            CameraKit lastCamera = null;

            Vector versor1;
            ScreenToSphereMousePoint(startPoint, out versor1);

            Vector versor2;
            ScreenToSphereMousePoint(endPoint, out versor2);

            Vector axis = versor1.Cross(versor2);

            // Window drag length is multiplied by 100 divided by the display scale factor. A 0.02
            // step gives 2 at scale 1 and 1 at scale 2.
            float dragScale = 100 / (float)_graphicsProvider.GetContainer().DisplayScaleFactor;
            Vector diff = endPoint - startPoint;

            float length = diff.Length() * dragScale;

            // A near-zero cross product means the two sphere points coincide, so nothing is
            // rotated or sent.
            if (Math.Abs(axis.x) > 0.00000000000001 || Math.Abs(axis.y) > 0.00000000000001 || Math.Abs(axis.z) > 0.00000000000001)
            {
                if (_graphicsProvider.LastHandedness == Drawing.Handedness.Right)
                {
                    axis.y *= -1;
                    axis.z *= -1;
                }
                axis.Normalize(false, 1e-20f);

                // Each angle is the axis's tilt out of one plane times the scaled length, signed
                // by the matching axis component. The three feed the first Orbit argument, the
                // second Orbit argument and Roll.
                float angle = CalculateAngleOrbitOnPlane(axis, ProjectedPlane.Plane_YZ);
                float secondAngle = axis.x < 0 ? -angle * length : angle * length;

                angle = CalculateAngleOrbitOnPlane(axis, ProjectedPlane.Plane_XZ);
                float firstAngle = axis.y < 0 ? angle * length : -angle * length;

                angle = CalculateAngleOrbitOnPlane(axis, ProjectedPlane.Plane_XY);
                float sceondFirstAngle = axis.z < 0 ? angle * length : -angle * length;

                this._accumulationCamera.Orbit(firstAngle, 0);
                this._accumulationCamera.Orbit(0, secondAngle);
                this._accumulationCamera.Roll(sceondFirstAngle);

                // Copied so the dolly reversal below leaves the accumulated camera pivoting on the
                // centre for the next step.
                lastCamera = new CameraKit(_accumulationCamera);
            }
            if (lastCamera != null)
            {
                if (_dolly_delta.HasValue)
                {
                    lastCamera.Dolly(-_dolly_delta.Value.x, -_dolly_delta.Value.y, -_dolly_delta.Value.z);
                }

                _graphicsProvider.GetContainer().OnNewCameraStateRequestedByProvider(new HOOPSCameraState(lastCamera), transitionTimeSecs: 0, stopInProgressAnimation: true);
            }
            // Returns true even when the step was too small to rotate.
            return true;
        }
    }
}
