/*
 * Keeps the main graphics pane's camera framed on the primary HUD instrument and its measurement
 * target while the instrument works. Update starts a one-shot timer; each tick runs UpdateCamera
 * under _lock and re-arms the timer while UpdateCamera returns true. UpdateCamera picks spheres,
 * view models and a view direction. ProposeViewpoint then moves the camera only when the direction
 * has drifted past the backoff angle or the framed content is off screen or too small. When
 * UpdateCamera returns false, Stop disposes the timer and animates back to the camera state
 * captured at Start. ForceUpdate runs a single framing pass, and only when no timer is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using GARSALIA.Data.Metrology;
using GARSALIA.Core;
using GARSALIA.GraphicsPanes;
using GARSALIA.Graphics;
using GARSALIA.Instruments;
using GARSALIA.Data.Framework;
using System.Timers;
using GARSALIA.Geometry;
using GARSALIA.Instruments.AddInFramework;
using GARSALIA.Instruments.HostView;
using GARSALIA.Logging;
using GARSALIA.Instruments.Interface;
using UI.Interfaces.Settings.Instruments;
using UI.Interfaces.InstrumentInterfaces;


namespace UI.BusinessLogic.Managers
{
    public class InstrumentCamera : IInstrumentCamera
    {
        /// <summary>
        /// With AutoReset off and the timer re-armed after each tick's work, the next tick comes
        /// 500 ms after the previous one ends, so ticks never overlap.
        /// </summary>
        private const double CameraUpdateIntervalInMilliseconds = 500; // 0.5 seconds
        /// <summary>
        /// Transition lengths for SetCameraState: the fast one is used for tracking moves, the slow
        /// one for forced updates and for the return to the initial view in Stop.
        /// </summary>
        private const double FastTransition = 1;
        private const double SlowTransition = 2;
        /// <summary>
        /// Used twice: as the drift threshold in IsAngleThresholdExceeded, and as the ± rotation
        /// about the camera Z axis in BackOffFromNormal.
        /// </summary>
        private const double NormalViewBackoffAngle = 35;
        private const double MinAngularDeltaForUpdateInDegrees = 35;

        private readonly IFacade _facade;

        /// <summary>
        /// Taken by the timer tick, Update, ForceUpdate and the Stop of Enabled, which run on
        /// different threads.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Non-null exactly while tracking runs. ForceUpdate does nothing while it is set.
        /// </summary>
        private Timer _updateTimer;
        /// <summary>
        /// Captured by Start before the first move and restored by Stop. ProposeViewpoint also uses
        /// its up vector as the fallback up, and AdjustViewDirectionForUpDirection uses its Z axis
        /// as the backup direction.
        /// </summary>
        private CameraState _initialCameraState;
        /// <summary>
        /// The last camera state pushed to the pane. While it is null, both
        /// IsAngleThresholdExceeded and IsAnythingOffscreenOrTooSmall return true, so the next
        /// proposal always moves the camera.
        /// </summary>
        private CameraState _destinationCameraState;
        /// <summary>
        /// Written without the lock. When set, the next unforced tick returns false, which stops
        /// tracking and restores the initial view.
        /// </summary>
        private bool _isIdle;
        private Instrument _activeInstrument;
        private IInstrumentToyViewModel _watchedInstrumentVm;
        /// <summary>
        /// Instrument pose at the last framing pass; ticks with less movement than the tolerances
        /// in UpdateCamera are skipped.
        /// </summary>
        private NScalingTransform _lastUpdatePosition;
        /// <summary>
        /// Starts disabled under unit tests, so Update never starts the timer there.
        /// </summary>
        private bool _enabled = !Globals.InUnitTest;

        public InstrumentCamera(IFacade facade)
        {
            _facade = facade;
        }
        public bool Enabled
        {
            get { return _enabled; }
            // Disabling stops tracking at once, under the lock. Enabling does not start anything;
            // the next Update call does.
            set
            {
                if (value == _enabled)
                {
                    return;
                }
                _enabled = value;
                if (!value)
                {
                    lock (_lock)
                    {
                        Stop();
                    }
                }
            }
        }

        private IGraphicsPane MainPane
        {
            get { return _facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane; }
        }

        #region IInstrumentCameraInterface
        /// <summary>
        /// Takes effect at the next tick, which then returns false and stops the timer.
        /// </summary>
        public void SetIdle()
        {
            _isIdle = true;
        }

        public void Update()
        {
            // Clears idle before taking the lock; the timer starts only if it is not already
            // running.
            _isIdle = false;
            lock (_lock)
            {
                if (Enabled && _updateTimer == null)
                {
                    Start();
                }
            }
        }

        /// <summary>
        /// Runs UpdateCamera(true) once on the caller's thread without starting the timer, and
        /// ignores its result.
        /// </summary>
        public void ForceUpdate()
        {
            lock (_lock)
            {
                if (_updateTimer != null || Globals.InUnitTest)
                {
                    return;
                }
                UpdateCamera(true);
            }
        }
        #endregion

        /// <summary>
        /// While the camera follows an instrument, a hidden instrument that is not of type Opt is
        /// shown as VisibleButLocked. The previously watched one goes back to Hidden only if it is
        /// still VisibleButLocked, so visibility the user changed meanwhile is left alone. Stop
        /// passes null to release the current one.
        /// </summary>
        private void SetWatchedInstrumentVm(IInstrumentToyViewModel instVm)
        {
            if (instVm == _watchedInstrumentVm)
            {
                return;
            }
            if (_watchedInstrumentVm?.VisibilityState == VisibilityState.VisibleButLocked)
            {
                _watchedInstrumentVm.VisibilityState = VisibilityState.Hidden;
            }
            // Reinstate instruments while the camera system has control over them
            if (instVm != null && instVm.VisibilityState == VisibilityState.Hidden && instVm.Type != InstType.Opt)
            {
                instVm.VisibilityState = VisibilityState.VisibleButLocked;
            }

            _watchedInstrumentVm = instVm;
        }

        /// <summary>
        /// Called with _lock held. The first framing pass runs synchronously; if it returns false,
        /// Stop is called at once and animates back to the state just captured.
        /// </summary>
        private void Start()
        {
            if (MainPane == null)
            {
                return;
            }

            // Clearing the destination makes the first proposal move the camera unconditionally.
            _destinationCameraState = null;
            _initialCameraState = MainPane.GetCameraState();

            _updateTimer = new Timer(CameraUpdateIntervalInMilliseconds) {AutoReset = false};
            _updateTimer.Elapsed += CameraTimerTick;

            if (UpdateCamera(false))
            {
                // Start runs under the lock and Stop, the only place that clears the timer, takes
                // it too, so the timer made above is still set here.
                _updateTimer?.Start();
            }
            else
            {
                Stop();
            }
        }

        /// <summary>
        /// Callers hold _lock. The timer is disposed before the view is restored, so no tick can
        /// re-arm it afterwards.
        /// </summary>
        private void Stop()
        {
            if (_updateTimer != null)
            {
                _updateTimer.Stop();
                _updateTimer.Dispose();
                _updateTimer = null;
            }

            if (_initialCameraState != null)
            {
                MainPane?.SetCameraState(_initialCameraState, SlowTransition, AnimationFunction.EaseInOutCubic, true);
            }
            _initialCameraState = null;
            _destinationCameraState = null;
            _lastUpdatePosition = null;

            SetWatchedInstrumentVm(null);
        }

        /// <summary>
        /// Runs on a timer thread. If Stop cleared the timer before this tick got the lock,
        /// _updateTimer?.Start() does nothing.
        /// </summary>
        private void CameraTimerTick(object sender, ElapsedEventArgs e)
        {
            lock (_lock)
            {
                if (UpdateCamera(false))
                {
                    _updateTimer?.Start();
                }
                else
                {
                    Stop();
                }
            }
        }

        /// <summary>
        /// Returns true to keep the timer going and false to stop tracking and restore the initial
        /// view. The checks run in order: disabled, idle, no live instrument, then measuring; all
        /// but the first are skipped on a forced call.
        /// </summary>
        private bool UpdateCamera(bool isForcedUpdate)
        {
            // Camera has been disabled
            if (!Enabled)
            {
                return false;
            }

            // Camera moves are idle and the update isn't forced
            if (_isIdle && !isForcedUpdate)
            {
                return false;
            }
            
            // Get instrument
            var instVm = _facade.InstManager.PrimaryHudModel;
            var activeInstrument = instVm?.LiveInstrument;

            // There is no live instrument
            if (activeInstrument == null)
            {
                return false;
            }

            // The instrument is measuring and the call isn't forced
            if (activeInstrument.CurrentState == InstrumentState.Measuring && !isForcedUpdate)
            {
                return false;
            }

            // The live instrument supplies state, mode and camera transforms; the toy supplies
            // poses, the scan line and alignment.
            _activeInstrument = (Instrument) instVm?.GetToy();
            
            NTransform positioningRobotTransform = _activeInstrument.LastFrameUpdate;

            // The instrument's world pose. A null result keeps polling without moving the camera.
            NScalingTransform instrumentMovementTransform = _activeInstrument.InstTrans * positioningRobotTransform;
            if (instrumentMovementTransform == null)
            {
                return true;
            }
            // An unforced pass whose translation and rotation are within 0.05 and 0.1 of the last
            // pose ends here and keeps the timer running.
            if (!isForcedUpdate
                && _lastUpdatePosition != null
                && instrumentMovementTransform.GetTranslation().IsEqualWithinTolerance(_lastUpdatePosition.GetTranslation(), 0.05)
                && instrumentMovementTransform.GetRotation().IsEqualWithinTolerance(_lastUpdatePosition.GetRotation(), 0.1))
            {
                return true;
            }
            // Stored before framing, so the next tick compares against this pose even if
            // ProposeViewpoint makes no move.
            _lastUpdatePosition = instrumentMovementTransform;

            List<Sphere> spheresToFrameWith = new List<Sphere>();
            NUnitVector desiredCameraViewDirection = null;

            // Instrument is scanning and the call isn't forced
            if (activeInstrument.MeasureMode == InstrumentMeasurementType.Scan && !isForcedUpdate)
            {
                // While scanning, the view comes from the scanning camera transform applied to the
                // instrument's Z axis, and the framing covers the ends of the last scan line.
                desiredCameraViewDirection = activeInstrument.ScanningCameraTransform.MultiplyRot(instrumentMovementTransform.GetZAxis()).ToUnitVector();
                var line = _activeInstrument.LastScanLine?.points;
                NVector startPosition;
                NVector endPosition;
                // With no scan points, both ends sit at the instrument position, so the spheres
                // collapse to one spot.
                if (line == null || line.Count < 1)
                {
                    startPosition = instrumentMovementTransform.GetTranslation();
                    endPosition = startPosition;
                }
                else
                {
                    startPosition = _activeInstrument.InstTrans * new NVector(line.First());
                    endPosition = _activeInstrument.InstTrans * new NVector(line.Last());
                }

                

                double radius;
                // Example: ends 3 apart give 9 < 16, so radius 2 keeps a short line from filling
                // the view. Ends 10 apart give 100, so radius 0.01 lets the two ends alone set the
                // framing.
                if (startPosition.SquaredDistance(endPosition) < 4 * 4)
                {
                    radius = 2;
                }
                else
                {
                    radius = .01;
                }

                spheresToFrameWith.Add(new Sphere(startPosition, radius));
                spheresToFrameWith.Add(new Sphere(endPosition, radius));
                ProposeViewpoint(0.30, 0.40, false, instVm, desiredCameraViewDirection, spheresToFrameWith);
                return true;
            }

            // The instrument has no measurement target.
            // Focus entirely on the machine position
            var target = (Toy) instVm?.MeasurementController.MeasurementTarget;
            if (target == null)
            {
                // ForceUpdate ignores this false, so a forced call with no target changes nothing.
                if (isForcedUpdate)
                { return false; }
                var cameraRotation = activeInstrument.ProbingCameraTransform;
                // The probing view is used only when the last position update reports a probing
                // direction. Otherwise the camera transform's X axis, which this class treats as
                // the view direction throughout, keeps the current heading.
                if (cameraRotation != null && _activeInstrument.LastPositionUpdate.GetProbingDirection() != null)
                {
                    desiredCameraViewDirection = cameraRotation.MultiplyRot(instrumentMovementTransform.GetZAxis()).ToUnitVector();
                }
                else
                {
                    desiredCameraViewDirection = MainPane.GetCameraState().GetCameraTransform().GetXAxis();
                }

                var machineLocationSphere = new Sphere(instrumentMovementTransform.GetTranslation(), 1);
                ProposeViewpoint(0.8, 0.1, false, instVm, desiredCameraViewDirection, machineLocationSphere.YieldList());
                return true;
            }

            // Handle input buckets
            if (target is InputBucket)
            {
                // An input bucket is framed through the toy that contains it.
                target = (Toy) target.GetParent();
            }

            // Determine if target is a construction
            List<IToyViewModel> toyViewModels = null;
            // Toys that are not constructions are framed by their point children (radius 0.1),
            // their cloud children's view models and the probe position (radius 3).
            if (!(target is Construction targetConstruction))
            {
                var cameraRotation = activeInstrument.ProbingCameraTransform;
                if (cameraRotation != null && _activeInstrument.LastPositionUpdate.GetProbingDirection() != null)
                {
                    desiredCameraViewDirection = cameraRotation.MultiplyRot(instrumentMovementTransform.GetZAxis()).ToUnitVector();
                }
                else
                {
                    desiredCameraViewDirection = MainPane.GetCameraState().GetCameraTransform().GetXAxis();
                }

                var probePosition = new Sphere(instrumentMovementTransform.GetTranslation(), 3);
                spheresToFrameWith.AddRange( target.GetSpecificChildToysAndDrillContainers<PointToy>().Select(t => new Sphere(t.GetPosition(), .1)));
                toyViewModels = target.GetSpecificChildToysAndDrillContainers<CloudToy>().Select(t => _facade.ViewModelForToy(t)).ToList();

                // The probe sphere is added after this check, so a forced call on a target with no
                // points or clouds returns false instead of framing only the probe.
                if (isForcedUpdate && !spheresToFrameWith.Any() && !toyViewModels.Any())
                {
                    return false;
                }

                spheresToFrameWith.Add(probePosition);
                ProposeViewpoint(0.1, 0.4, isForcedUpdate, instVm, desiredCameraViewDirection, spheresToFrameWith, toyViewModels);
                return true;
            }

            var useNominalUpdateIfAvailable = true;
            // Attempt to find an appropriate window for the target's nominal toy
            var targetNominalCandidate = targetConstruction.GetNominal();
            if (targetNominalCandidate == null || !targetNominalCandidate.Valid)
            {
                targetNominalCandidate = targetConstruction.GetComputedNominal();
                if (targetNominalCandidate == null || !targetNominalCandidate.Valid)
                {
                    useNominalUpdateIfAvailable = false;
                    targetNominalCandidate = targetConstruction.GetActualPhysicalToy();
                    if (!targetNominalCandidate.Valid)
                        targetNominalCandidate = null;
                }
            }
            
            // A point is framed with a sphere of radius 1. A normal, reversed so the camera looks
            // against it, is backed off by the backoff angle.
            if (targetNominalCandidate is PointToy point)
            {
                //  Zoom to the specific point, and use its normal if we have it
                spheresToFrameWith.Add(new Sphere(point.GetPosition(), 1));
                var pointNormal = point.Normal;
                if (pointNormal != null)
                {
                    desiredCameraViewDirection = BackOffFromNormal(pointNormal.GetReverse(), isForcedUpdate);
                }
            }
            else
            {
                //  Check if there is a visualization to target, focus entirely on the visualization if so, otherwise focus on individual points
                var nominalTargetViewModel = _facade.ViewModelForToy(targetNominalCandidate);
                // With no view model for the candidate, including when it is null, the
                // construction's measured points are framed individually at radius 0.1.
                if (nominalTargetViewModel == null)
                {
                    var measuredPoints = targetConstruction.GetMeasuredToys().OfType<PointToy>()
                        .Select(pt => new Sphere(pt.Point, .1));
                    spheresToFrameWith.AddRange(measuredPoints);
                }
                else
                {
                    toyViewModels = new List<IToyViewModel> {nominalTargetViewModel};
                }
            }

            // If it's not a force update, ensure we're focused on the instrument if appropriate
            if (!isForcedUpdate)
            {
                // The instrument joins the framing when the fallback reached the actual toy or
                // when the instrument is aligned.
                if (!useNominalUpdateIfAvailable
                    || _activeInstrument.HasBeenAligned)
                {
                    spheresToFrameWith.Add(new Sphere(instrumentMovementTransform.GetTranslation(), 1));
                }
            }

            // If we don't have any points or arbitrary objects to focus on, don't push a new viewpoint
            if (!spheresToFrameWith.Any() && toyViewModels == null)
            {
                // Nothing to frame keeps the timer running without a move.
                return true;
            }

            // Determine a new view direction based on the target's nominal toy direction
            if (targetNominalCandidate is IDirection directionToy && !(targetNominalCandidate is LineToy))
            {
                desiredCameraViewDirection = directionToy.GetDirection();
                desiredCameraViewDirection.Reverse();
                desiredCameraViewDirection = BackOffFromNormal(desiredCameraViewDirection, isForcedUpdate);
            }

            // Ensure a valid camera view
            if (desiredCameraViewDirection == null)
            {
                // Falls back to the current camera heading so ProposeViewpoint always gets a
                // direction.
                desiredCameraViewDirection = MainPane.GetCameraState().GetCameraTransform().GetXAxis();
            }

            ProposeViewpoint(0.80, 0.10, isForcedUpdate, instVm, desiredCameraViewDirection, spheresToFrameWith, toyViewModels);
            return true;
        }

        /// <summary>
        /// newDirection is the desired direction only when it has drifted past the backoff angle;
        /// otherwise it is the last destination's heading. A pass that moves only because content
        /// is off screen therefore reframes without turning. The up vector comes from CameraHelper,
        /// with the initial camera's up as the fallback. Only unforced moves change which
        /// instrument is watched.
        /// </summary>
        private void ProposeViewpoint(double windowPadding, double minSize, bool isForcedUpdate, IInstrumentToyViewModel activeInstrumentVm, NUnitVector desiredViewDirection, IReadOnlyList<Sphere> spheres, IReadOnlyCollection<IToyViewModel> viewModels = null)
            {
            var angleIsTooLarge = IsAngleThresholdExceeded(desiredViewDirection, out var newDirection);

            if (!isForcedUpdate && !angleIsTooLarge && !IsAnythingOffscreenOrTooSmall(minSize, spheres, viewModels))
            {
                return;
            }

            var desiredCameraUpDirection = CameraHelper.GetBestGuessForWorldUpDirection(_facade, _activeInstrument, _initialCameraState?.UpVector);

            AdjustViewDirectionForUpDirection(ref newDirection, desiredCameraUpDirection);

            var newCameraState = MainPane.GetAutoscaledCamera(newDirection, desiredCameraUpDirection, viewModels, spheres, windowPadding);
            MainPane.SetCameraState(newCameraState, isForcedUpdate ? SlowTransition : FastTransition, AnimationFunction.EaseInCubic, true);
            _destinationCameraState = newCameraState;

            if (!isForcedUpdate)
            {
                SetWatchedInstrumentVm(activeInstrumentVm);
            }
        }
        
        /// <summary>
        /// Example: a desired direction 20 from the last destination's X axis is under 35, so it
        /// returns false and newDirection becomes that old axis. At 50 it returns true and keeps
        /// the desired direction.
        /// </summary>
        private bool IsAngleThresholdExceeded(NUnitVector desiredViewDirection, out NUnitVector newDirection)
        {
            newDirection = desiredViewDirection;
            // If we don't have a final camera state, return true
            if (_destinationCameraState == null)
            {
                return true;
            }

            var finalVector = _destinationCameraState.GetCameraTransform().GetXAxis();

            // If the desiredViewDirection is within the backoff angle, the camera should stay put
            // If the desired view direction is larger than the backoff angle, then adjust the camera
            if (desiredViewDirection.AngleBetween(finalVector) > NormalViewBackoffAngle)
            {
                return true;
            }

            newDirection = finalVector;
            return false;
        }

        /// <summary>
        /// The extent is in the destination camera's normalized screen coordinates, where -1 and 1
        /// are the edges, so a rectangle touching an edge counts as off screen.
        /// </summary>
        private bool IsAnythingOffscreenOrTooSmall(double minSize, IReadOnlyCollection<Sphere> spheres, IReadOnlyCollection<IToyViewModel> vms)
        {
            // If we don't have any camera state, return true
            if (_destinationCameraState == null)
            {
                return true;
            }

            // If the window rectangle is null (i.e. we didn't specify any spheres or toy view models)
            // then return true for everything
            var extents = MainPane.ComputeExtent(vms, spheres, _destinationCameraState);
            if (extents == null)
            {
                return true;
            }
            var rect = extents.Value;

            // Check if all the bounding points are on screen
            if (rect.Left <= -1 || rect.Right >= 1 || rect.Bottom <= -1 || rect.Top >= 1)
            {
                return true;
            }

            // Check if the window rectangle is too small either vertically or horizontally
            float xSize = (rect.Right - rect.Left) / 2;
            float ySize = (rect.Top - rect.Bottom) / 2;
            if (xSize < minSize && ySize < minSize)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rotates the desired view by the backoff angle either way about the current camera Z axis
        /// and keeps the candidate nearer the current X axis; on a tie the negative rotation wins.
        /// A view within .025 of that axis, either sign, is returned unchanged.
        /// </summary>
        private NUnitVector BackOffFromNormal(NVector desiredView, bool isForcedUpdate)
        {
            var xAxis = MainPane.GetCameraState().GetCameraTransform().GetXAxis();
            var zAxis = MainPane.GetCameraState().GetCameraTransform().GetZAxis();

            if (desiredView.AngleBetweenIgnoreSign(zAxis) < .025)
            {
                return desiredView.ToUnitVector();
            }

            // Create possible vector candidates
            NTransform transform = new NTransform();
            transform.SetRotation(zAxis, NormalViewBackoffAngle);

            var option1 = transform.MultiplyRot(desiredView);

            // Reset transform and rotate a new candidate
            transform.SetRotation(zAxis, -NormalViewBackoffAngle);
            var option2 = transform.MultiplyRot(desiredView);

            //Check to see which one is closer to the camera's current XAxs
            double option1Angle = xAxis.AngleBetweenIgnoreSign(option1);
            double option2Angle = xAxis.AngleBetweenIgnoreSign(option2);

            return option1Angle >= option2Angle ? option2.ToUnitVector() : option1.ToUnitVector();
        }

        /// <summary>
        /// Tilts a view that lies within 0.05 of the up direction, either sign, about an axis
        /// perpendicular to it. The result is no longer parallel to up, so GetAutoscaledCamera gets
        /// two independent directions.
        /// </summary>
        private void AdjustViewDirectionForUpDirection(ref NUnitVector desiredViewDirection, NVector upDirection)
        {
            // Only change the view direction if it's close to the
            // up direction
            if (desiredViewDirection.AngleBetweenIgnoreSign(upDirection) > 0.05)
            {
                return;
            }

            // The "backup" view direction is the up direction of the camera picked on initialization.
            var backupViewDirection = _initialCameraState?.GetCameraTransform().GetZAxis() ?? MainPane.GetCameraState().GetCameraTransform().GetZAxis();
            // Redraws random directions until one is not parallel to the view, so the cross
            // product below is not a zero vector.
            while (backupViewDirection.AngleBetweenIgnoreSign(desiredViewDirection) < 0.05)
            {
                backupViewDirection = NVector.MakeRandom().ToUnitVector();
            }

            // Get a vector that's perpendicular to both the backup and the original view direction
            NUnitVector newOffAxis = new NUnitVector();
            newOffAxis.CrossProduct(desiredViewDirection, backupViewDirection);

            // Create a transform that rotates 0.5 radians (~30 degrees) on just that axis
            NTransform rotation = new NTransform();
            rotation.SetRotation(newOffAxis, .5);

            // Actually rotate the original view direction
            desiredViewDirection = rotation.MultiplyRot(desiredViewDirection).ToUnitVector();
        }
    }
}
