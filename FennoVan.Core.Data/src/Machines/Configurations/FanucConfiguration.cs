using System;
using LanreFen.FennoVan.Core.Data.Motion;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Machines.Configurations
{
    /// <summary>
    /// Defines robot configurations for Fanuc robots.
    /// </summary>
    [Serializable]
    public class FanucConfiguration : Configuration
    {
        /// <summary>
        /// Turn counts are assumed to lie in -5..5. GetUniqueCode shifts them by this value before
        /// encoding.
        /// </summary>
        private const int MaximumTurnNumber = 5;

        /// <summary>
        ///     The type of robot this configuration is defining.
        /// </summary>
        public override RobotType Type => RobotType.FANUC;

        /// <summary>
        /// The flip/no-flip state of the robot.
        /// </summary>
        public bool FlipNoFlip { get; set; }
        /// <summary>
        /// The up/down state of the robot.
        /// </summary>
        public bool UpDown { get; set; }
        /// <summary>
        /// The front/back state of the robot.
        /// </summary>
        public bool FrontBack { get; set; }
        /// <summary>
        /// The turns of joint 1.
        /// </summary>
        public int TurnJt1 { get; set; }
        /// <summary>
        /// The turns of joint 4.
        /// </summary>
        public int TurnJt4 { get; set; }
        /// <summary>
        /// The turns of joint 6.
        /// </summary>
        public int TurnJt6 { get; set; }
        

        /// <summary>
        ///     Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        ///     A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Example output: "'F U T, 0, 1, -1'". The letters are chosen from the three flags,
            // followed by the turns of joints 1, 4 and 6.
            var flipNoFlip = FlipNoFlip ? "F" : "N";
            var upDown = UpDown ? "U" : "D";
            var frontBack = FrontBack ? "T" : "B";
            return $"'{flipNoFlip} {upDown} {frontBack}, {TurnJt1}, {TurnJt4}, {TurnJt6}'";
        }

        /// <summary>
        ///     Unique code that allows a robot configuration to be correctly identified.
        /// </summary>
        /// <returns>A unique code made up by the angles.</returns>
        public override int GetUniqueCode()
        {
            // A true flag is encoded as 0 and a false flag as 1. Flags occupy the three lowest
            // digits, and the shifted turns occupy the higher digits.
            return GetUniqueCode(
                new[] { FlipNoFlip ? 0 : 1, UpDown ? 0 : 1, FrontBack ? 0 : 1, TurnJt1, TurnJt4, TurnJt6 },
                new[] { 0, 0, 0, -MaximumTurnNumber, -MaximumTurnNumber, -MaximumTurnNumber },
                new[] { 1, 1, 1, MaximumTurnNumber, MaximumTurnNumber, MaximumTurnNumber });
        }

        /// <summary>
        ///     Compares the current <see cref="FanucConfiguration" /> with the given object an returns true if and only if both are equal.
        /// </summary>
        /// <param name="obj">The given value to compare this instance with.</param>
        /// <returns>True if and only if both instances are equal.</returns>
        public override bool Equals(object obj)
        {
            // For anything that is not a FanucConfiguration, including null, the call falls back
            // to object equality.
            var config = obj as FanucConfiguration;
            if (config == null)
            {
                return base.Equals(obj);
            }

            // Two instances count as equal when their unique codes match, not when their hash
            // codes match.
            return Equals(config);
        }

        /// <summary>
        ///     Checks of two Fanuc configurations are equal.
        /// </summary>
        /// <param name="other">The <see cref="FanucConfiguration" /> to compare this instance with.</param>
        /// <returns>True if and only if both are equal.</returns>
        protected bool Equals(FanucConfiguration other)
        {
            // other is non-null here because the public Equals has already filtered null.
            return GetUniqueCode() == other.GetUniqueCode();
        }

        /// <summary>
        ///     Returns a hash code for this <see cref="FanucConfiguration" />
        /// </summary>
        /// <returns>A hash code</returns>
        public override int GetHashCode()
        {
            // unchecked lets the multiply-xor chain wrap around on overflow instead of throwing in
            // checked builds.
            unchecked
            {
                // The hash uses the same six fields as the unique code, so configurations with
                // equal fields also hash alike.
                var hashCode = FlipNoFlip.GetHashCode();
                hashCode = (hashCode * 397) ^ UpDown.GetHashCode();
                hashCode = (hashCode * 397) ^ FrontBack.GetHashCode();
                hashCode = (hashCode * 397) ^ TurnJt1;
                hashCode = (hashCode * 397) ^ TurnJt4;
                hashCode = (hashCode * 397) ^ TurnJt6;
                return hashCode;
            }
        }
    }
}
