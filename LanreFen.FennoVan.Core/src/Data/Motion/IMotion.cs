using LanreFen.FennoVan.Core.Interfaces;
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Data.Motion
{
    /// <summary>
    /// Only one of JointTarget and TransformInWorld applies, depending on the kind of motion.
    /// </summary>
    public interface IMotion
    {
        /// <summary>
        /// The id of the motion
        /// </summary>
        BfKey Id { get; }

        /// <summary>
        /// Target joint (if the motion is a JOINT motion)
        /// </summary>
        JointSet JointTarget { get; }

        /// <summary>
        /// The target transform (if the motion is a LINEAR motion)
        /// </summary>
        Transform TransformInWorld { get; }

        /// <summary>
        /// TCP Id
        /// </summary>
        BfKey ToolId { get; }
        
        /// <summary>
        /// Machine Id
        /// </summary>
        BfKey MachineId { get; }

        /// <summary>
        /// Name of the target
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The configuration depends on the robot type, so the same motion can report a different
        /// configuration for each brand.
        /// </summary>
        IConfiguration GetConfiguration(RobotType type);
        /// <summary>
        /// Joint values are returned in the given unit system.
        /// </summary>
        IJointUnitTarget GetJointTarget(IUnitSystem unitSystem);
    }
}
