using System;
using LanreFen.FennoVan.Core.Data.Motion;

namespace FennoVan.Core.Data.Machines.Configurations
{
    /// <summary>
    ///     Defines robot configurations for closed loop robots.
    /// </summary>
    [Serializable]
    public class PlanningConfiguration : Configuration
    {
        /// <summary>
        ///     The type of robot this configuration is defining.
        /// </summary>
        public override RobotType Type => RobotType.ClosedKinematicPlanning;

        /// <summary>
        ///     Unique code that allows a robot configuration to be correctly identified.
        /// </summary>
        public override int GetUniqueCode() => GetHashCode();
    }
}
