using FennoVan.Backend.Common.Controller.LowLevel;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Measurements;
using LanreFen.FennoVan.Core.Data.Motion;
using LanreFen.FennoVan.Core.Framework;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.StatusObjects.ErrorObjects;
using System.Threading;
using System.Threading.Tasks;

namespace FennoVan.Backend.Common.Controller
{
    /// <summary>
    /// Defines the generic interface for all controllers that are able to control any type of machine.
    /// </summary>
    public interface IMachineController
    {
        /// <summary>
        /// The identifier of the controlled machine.
        /// </summary>
        BfKey Id { get; }

        /// <summary>
        /// Returns the estimated pose of the machine.
        /// Can be the actual, interpolated or extrapolated state.
        /// </summary>
        /// <param name="virtualState">Flag indicating if the interpolated/extrapolated or actual state should be given</param>
        /// <returns>The interpolated/extrapolated or actual pose</returns>
        Pose GetState(bool virtualState = false);

        /// <summary>
        /// Stops any and all ongoing motions or movements. This also includes maintaining the current position.
        /// </summary>
        void Stop(Error error = null);

        /// <summary>
        /// Connects to the specified low-level controller for communication with the real world.
        /// </summary>
        /// <param name="llControler">The low level controller</param>
        /// <param name="token">A cancellation token to assert to stop the connection process</param>
        /// <returns>A promise for the connection process result.</returns>
        Task<Success> ConnectAsync(ILowLevelMachineController llControler, CancellationToken token);

        /// <summary>
        /// Discconnects from the specified low-level controller.
        /// </summary>
        /// <param name="token">A cancellation token to assert to stop the disconnection process</param>
        /// <returns>A promise for the disconnection process result.</returns>
        Task<Success> DisconnectAsync(CancellationToken token);
    }

    /// <summary>
    /// Defines a controller that is able to control a machine via a "drag" type user input.
    /// Such as a 6D hand controller (in the tracker's case).
    /// </summary>
    /// <seealso cref="FennoVan.Backend.Common.Controller.IMachineController" />
    public interface IMachineDragController : IMachineController
    {
        /// <summary>
        /// Gets a value indicating whether this instance has a valid god-mode input.
        /// If the controller has a true godmode input that can be used instead of the simulated input, this is true.
        /// This should, in reality, be the physical hardware controller.
        /// </summary>
        bool IsGodModeValid { get; }

        /// <summary>
        /// Sets the god-like input.
        /// </summary>
        /// <param name="godLikeInput">The god like input.</param>
        void SetGodModeInput(JointSet godLikeInput);
    }

    /// <summary>
    /// Defines a controller that is able to calculate a motion preview.
    /// </summary>
    /// <seealso cref="FennoVan.Backend.Common.Controller.IMachineController" />
    public interface IPreviewCalculator : IMachineController
    {
        /// <summary>
        /// Computes the preview of a motion.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <param name="onPreviewComputed">The on preview computed.</param>
        /// <param name="token">The token.</param>
        /// <returns>A promise indicating the result of the operation.</returns>
        Task<Success> ComputePreviewAsync(IMotion target, System.Action<System.Collections.Generic.List<JointSet>> onPreviewComputed, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Computes the preview of a motion from an explicit starting configuration.
        /// </summary>
        /// <param name="start">The starting position.</param>
        /// <param name="target">The target.</param>
        /// <param name="onPreviewComputed">The on preview computed.</param>
        /// <param name="token">The token.</param>
        /// <returns>A promise indicating the result of the operation.</returns>
        Task<Success> ComputePreviewAsync(IMotion start, IMotion target, System.Action<System.Collections.Generic.List<JointSet>> onPreviewComputed, CancellationToken token = default(CancellationToken));
    }

    /// <summary>
    /// Defines the common high-level interface for any robot controller.
    /// </summary>
    /// <seealso cref="FennoVan.Backend.Common.Controller.IMachineDragController" />
    /// <seealso cref="FennoVan.Backend.Common.Controller.IMachineController" />
    public interface IRobotController : IMachineDragController, IMachineController
    {
        /// <summary>
        /// Type of the robot this controller was created for.
        /// </summary>
        RobotType Type { get; }

        /// <summary>
        /// Instructs the robot to move towards a specific target.
        /// </summary>
        /// <param name="target">Object that describes the target to reach (e.g. <see cref="Linear"/>, <see cref="Circular"/>, <see cref="Joint"/>, <see cref="Spline"/>).</param>
        /// <param name="shouldAwait">In the case your awaiting the motion (for UI/movement purpose), set this to true, otherwise false</param>
        /// <param name="token">A cancellation token to asset to cancel the move</param>
        /// <returns>An promise about the result of the movement facility.</returns>
        Task<Success> MoveAsync(IMotion target, bool shouldAwait, CancellationToken token);

        /// <summary>
        /// Determines whether a target motion is valid.
        /// </summary>
        /// <param name="target">The target to validate.</param>
        Success IsMotionValid(IMotion target);

        /// <summary>
        /// Changes the tool of the robot.
        /// </summary>
        /// <param name="toolId">The tool identifier.</param>
        /// <param name="token">A cancellation token to assert to stop the tool change.</param>
        /// <returns>A promise for the result of the tool change.</returns>
        Task<Success> ChangeTool(BfKey toolId, CancellationToken token);

        /// <summary>
        /// Sets the program override of the robot.
        /// </summary>
        /// <param name="overrideValue">Between 0.0 and 1.0.</param>
        /// <param name="token">A cancellation token to assert to stop the operation.</param>
        /// <returns></returns>
        Task<Success> SetProgramOverride(double overrideValue, CancellationToken token);

        /// <summary>
        /// Writes the digital/logical output for given index and value.
        /// </summary>
        /// <param name="index">The index to write to.</param>
        /// <param name="value">The value to write to the index.</param>
        Task<Success> WriteOutput(int index, bool value, CancellationToken token);

        /// <summary>
        /// Reads the digital/logical input for given index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="value">The value.</param>
        Success ReadInput(int index, out bool value, CancellationToken token);
    }

    /// <summary>
    /// Defines the common high-level interface for any security sensor controller (such as Safety Field Sensor).
    /// </summary>
    /// <seealso cref="FennoVan.Backend.Common.Controller.IMachineController" />
    public interface ISecurityController : IMachineController
    {
        /// <summary>
        /// Both lists are outputs: objects the sensor should ignore and the corners of the guarded
        /// area.
        /// </summary>
        void Calibrate(out System.Collections.Generic.List<BfKey> objectsToIgnore, out System.Collections.Generic.List<Point> polygonAreaPoints);

        /// <summary>
        /// Returns whether the given machine may run under the current sensor state.
        /// </summary>
        bool CanExecute(BfKey machineId);
    }

    /// <summary>
    /// Defines the common high-level interface for any sensor controller.
    /// </summary>
    /// <seealso cref="FennoVan.Backend.Common.Controller.IMachineController" />
    public interface ISensorController : IMachineController
    {
        /// <summary>
        /// Checked before TryStartMeasuring; the Success result says why measuring is not possible.
        /// </summary>
        Success CanMeasure();

        /// <summary>
        /// Uses the Try pattern: failure comes back in Success rather than as an exception.
        /// </summary>
        Success TryStartMeasuring(IMeasurementSettings settings);

        Success TryStopMeasuring();
    }

    /// <summary>
    /// Defines a tool, that is able to initialize the state of a machine after the initial connection.
    /// </summary>
    /// <seealso cref="FennoVan.Backend.Common.Controller.IMachineController" />
    public interface IStateInitializer : IMachineController
    {
        /// <summary>
        /// Initializes the state of the controller.
        /// </summary>
        void InitializeState();

        /// <summary>
        /// Initializes the state of the controller with an actual known state.
        /// </summary>
        void InitializeState(JointSet initialState, BfKey toolId);
    }

    /// <summary>
    /// Tracker controller that both measures and can be steered by drag input.
    /// </summary>
    public interface ITrackerController : ISensorController, IMachineController, IMachineDragController
    {
        /// <summary>
        /// Prepares the tracker hardware before lock or point commands.
        /// </summary>
        Success InitializeTracker();

        /// <summary>
        /// Locks the beam onto the target given by key.
        /// </summary>
        Success LockOnTarget(BfKey target);

        /// <summary>
        /// Points the beam at a point; this interface does not say which frame the point is in.
        /// </summary>
        Success PointAt(Point point);

        Success GoHome();

        /// <summary>
        /// Asks for new status; the result arrives asynchronously, not as a return value.
        /// </summary>
        void RequestStatusUpdate();

        /// <summary>
        /// Moves the beam toward a point as continuous drag input.
        /// </summary>
        void Drag(Point point);

        bool IsLocked { get; }

        void OpenOvc();
    }
}
