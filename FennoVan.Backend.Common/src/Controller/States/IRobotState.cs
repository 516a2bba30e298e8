using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Machines;
using LanreFen.FennoVan.Core.Data.Motion;
using LanreFen.FennoVan.Core.Interfaces;
using LanreFen.FennoVan.Core.Math;
using System;

namespace FennoVan.Backend.Common.Controller.States
{
    /// <summary>
    /// Undefined means the input has not been read yet, kept apart from Off.
    /// </summary>
    public enum IOStatus
    {
        Undefined = -1,
        Off = 0,
        On = 1
    }

    /// <summary>
    /// Defines the common interface for the state of any robot controller.
    /// </summary>
    /// <seealso cref="IMachineState" />
    /// <seealso cref="IState" />
    public interface IRobotState : IMachineState, IState
    {
        /// <summary>
        /// The joint state of the robot.
        /// </summary>
        JointSet JointState { get; }

        /// <summary>
        /// The position of the robot in Cartesian space.
        /// </summary>
        Transform PosState { get; }

        /// <summary>
        /// Gets the machine motion state.
        /// </summary>
        MachineMotionState MachineMotionState { get; }

        /// <summary>
        /// Gets or sets the program override.
        /// </summary>
        /// <value>
        /// The program override.
        /// </value>
        double ProgramOverride { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this robot is currently in step-through mode.
        /// </summary>
        bool InStepThroughMode { get; set; }

        /// <summary>
        /// One entry per input, index matching ReadInput's index.
        /// </summary>
        IOStatus[] Inputs { get; set; }

        /// <summary>
        /// One entry per output, index matching WriteOutput's index.
        /// </summary>
        bool[] Outputs { get; set; }

        /// <summary>
        /// Gets or sets the operation mode.
        /// </summary>
        OperationMode OperationMode { get; set; }

        /// <summary>
        /// Network port of the controller, used with IpAddress.
        /// </summary>
        int Port { get; }

        /// <summary>
        /// Same conversion as ISolverCommon.Convert, merging internal and external axes into a
        /// readable set.
        /// </summary>
        JointSet Convert(JointSet internalValues, JointSet externalValues, IUnitSystem units);

        /// <summary>
        /// Gets the controller-side identifier for the specified tool (if any).
        /// </summary>
        /// <param name="tool">The tool identifier.</param>
        /// <returns></returns>
        int GetToolControllerId(BfKey tool);
    }
}
