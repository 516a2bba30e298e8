using FennoVan.Backend.Common.Controller.States;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Motion;
using LanreFen.FennoVan.Core.Framework;
using LanreFen.FennoVan.Core.Math;
using System.Threading;
using System.Threading.Tasks;

namespace FennoVan.Backend.Common.Controller.LowLevel
{
    /// <summary>
    /// Defines the common low-level interface for any robot controller.
    /// </summary>
    /// <seealso cref="FennoVan.Backend.Common.Controller.LowLevel.ILowLevelMachineController" />
    public interface ILowLevelRobotController : ILowLevelMachineController
    {
        /// <summary>
        /// Type of the robot this controller was created for.
        /// </summary>
        RobotType Type { get; }

        /// <summary>
        /// Gives the driver the shared state it should read and update; call before connecting.
        /// </summary>
        void Initialize(IRobotState state);

        /// <summary>
        /// Instructs the robot to move towards a specific target.
        /// </summary>
        /// <param name="target">Object that describes the target to reach (e.g. <see cref="Linear"/>, <see cref="Circular"/>, <see cref="Joint"/>, <see cref="Spline"/>).</param>
        /// <param name="isFineMotion">A flag indicating if the motion is a joint motion or not.</param>
        /// <param name="token">A cancellation token to assert to stop the movement.</param>
        /// <returns>A promise for the movement process.</returns>
        Task<Success> MoveAsync(IMotion target, bool isFineMotion, CancellationToken token);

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
}
