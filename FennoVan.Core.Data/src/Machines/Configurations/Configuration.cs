using System;
using LanreFen.FennoVan.Core.Data.Motion;
using LanreFen.FennoVan.Core.Math;

namespace FennoVan.Core.Data.Machines.Configurations
{
    // ReSharper disable InvalidXmlDocComment
    /// <summary>
    ///     Defines a robot configuration.
    ///     Configurations describe which assembly mode the robot is in.
    ///     This is needed for the robot to have knowledge of the physical layout of the robot's joints.
    /// </summary>
    [Serializable]
    public abstract class Configuration : IConfiguration
    {
        // ReSharper restore InvalidXmlDocComment
        /// <summary>
        /// Gets the unique code for the configuration instance.
        /// </summary>
        /// <remarks>This value can be useful for distinguishing instances or for use in collections that
        /// require unique identifiers. Ensure that the unique code is generated appropriately for your use
        /// case.</remarks>
        /// <returns>A hash code that uniquely represents this configuration instance.</returns>
        public abstract int GetUniqueCode();

        /// <summary>
        /// Calculates a unique code by applying positional weights to each value in the provided arrays, based on the
        /// specified value bounds.
        /// </summary>
        /// <remarks>The method uses a base-10 positional encoding scheme to combine multiple integer
        /// values into a single unique code, with each value assigned a digit according to its valid range. This is
        /// useful for generating compact identifiers that encode the state of several parameters.</remarks>
        /// <param name="values">An array of integer values whose elements represent individual position codes. Each value is positioned
        /// according to its corresponding bounds in maxValues.</param>
        /// <param name="minValues">An array of integer values representing the minimum allowed value for each corresponding position in the
        /// values array. If an element is negative, values are normalized to ensure positive codes.</param>
        /// <param name="maxValues">An array of integer values representing the maximum allowed value for each corresponding position in the
        /// values array. Used to determine the positional weighting for unique code generation.</param>
        /// <returns>An integer unique code composed of the input values, where each value is encoded using its positional
        /// weight as determined by the maximum allowed value at its index.</returns>
        public int GetUniqueCode(int[] values, int[] minValues, int[] maxValues)
        {
            // An empty values array returns 0. minValues and maxValues must be at least as long as
            // values, or indexing throws.
            var number = 0;
            var positionalWeight = 0;

            for (var index = 0; index < values.Length; index++)
            {
                var maxValue = maxValues[index];

                var value = values[index];

                // Adjust the current value and maximum value by the minimum before running the positive adjustment.
                if (minValues[index] < 0)
                {
                    // Shifting by a negative minimum makes every digit group non-negative. For
                    // example, with min -5 a turn value of -5 becomes 0 and 5 becomes 10.
                    value -= minValues[index];
                    maxValue -= minValues[index];
                }

                // Each value is placed at the current decimal offset, so the earliest array
                // entries occupy the lowest digits.
                number += (int)BfMath.Pow(10, positionalWeight) * value;

                // Calculate how many digits it takes to represent the largest value.
                // Base=10, hence the base-10 log function call.
                positionalWeight += (int)System.Math.Log10(BfMath.Max(1, maxValue)) + 1;
            }

            // Example for Fanuc with flags 0, 0, 0 and turns 0, 0, 0: the shifted turns 5, 5, 5
            // sit at offsets 3, 5 and 7, giving 50505000.
            return number;
        }

        /// <summary>
        ///     The type of robot this configuration is defining.
        /// </summary>
        public virtual RobotType Type { get; } = RobotType.OTHER;
    }
}
