using FennoVan.Backend.Common.Controller;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Motion;
using LanreFen.FennoVan.Core.Framework;
using LanreFen.FennoVan.Core.Math;
using LanreFen.FennoVan.Core.StatusObjects.ErrorObjects;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace FennoVan.Backend.Common.Validation
{
    /// <summary>
    /// Simulated robot controller that checks motions instead of driving hardware.
    /// </summary>
    public interface IRobotValidationController : IMachineController
    {
        /// <summary>
        /// Instructs the robot to move towards a specific target.
        /// </summary>
        /// <param name="target">Object that describes the target to reach (e.g. <see cref="Linear"/>, <see cref="Circular"/>, <see cref="Joint"/>, <see cref="Spline"/>).</param>
        /// <param name="token">Token to cancel operation in case the movment should occur</param>
        /// <returns>An promise about the result of the movement facility.</returns>
        Task<List<Error>> MoveAsync(IMotion target, CancellationToken token);

        /// <summary>
        /// Changes the tool of the robot.
        /// </summary>
        /// <param name="tool">The tool identifier.</param>
        /// <returns>A promise for the result of the tool change.</returns>
        Success ChangeTool(BfKey tool);

        /// <summary>
        /// Determines whether a target motion is valid.
        /// </summary>
        /// <param name="target">The target to validate.</param>
        Success IsMotionValid(IMotion target);

        /// <summary>
        /// Gets the motion preview.
        /// </summary>
        /// <returns></returns>
        List<PreviewSet> GetMotionPreview();
    }
}
